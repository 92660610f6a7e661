/*
 * Keeps at most one bonus bulb alive. Each event spawns a bulb on a random grid slot, but only
 * after the previous bulb has been destroyed.
 */
using UnityEngine;
using _GARTADOR.Grids;

public class EventBonus : MonoBehaviour
{
    public GameObject bonusBulb;
    private GameObject currentBulb;

    public void OnEvent()
    {
        if (!currentBulb)
        {
            var randomSpot = BasicGrid.Instance.RandomSlot(true);

            // When no slot comes back, this event is skipped and the next event tries again.
            if (randomSpot)
            {
                currentBulb = Instantiate(bonusBulb, randomSpot.transform );
            }
        }
    }
}
