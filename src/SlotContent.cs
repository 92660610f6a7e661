/*
 * Base for slot contents: subclasses override IsDug to react to a player digging.
 */
using _GARTADOR.Players;
using UnityEngine;

public class SlotContent : MonoBehaviour
{
    public virtual void IsDug(Player playerWhoIsDigging)
    {
        
    }
}
