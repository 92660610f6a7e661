/*
 * A dig removes the boulder only when the digging player's upgrade is "strength", and that upgrade
 * is used up by it.
 */
using UnityEngine;

public class Boulder : MonoBehaviour
{
    public void OnDig(_GARTADOR.Players.Player player)
    {
        if (player.upgrade == "strength")
        {
            player.ResetUpgrade();
            Destroy(gameObject);
        }
    }
}
