/*
 * Upgrade hooks for the player object. SetNewSpeed writes walkSpeed on the PlayerLocomotion of
 * this same GameObject, and the shovel hooks only log.
 */
using UnityEngine;
using _GARTADOR.Grids;
using _GARTADOR.Players;


public class HetGroteUpgradeScript : MonoBehaviour
{
    public void SetNewSpeed(float f)
    {
        gameObject.GetComponent<PlayerLocomotion>().walkSpeed = f;
    }

    public void SetShovelPlus()
    {
        Debug.Log("im now a super shovelman");
    }

    public void SetShovelMegaPlus()
    {
        Debug.Log("i have become shovel");
    }
}
