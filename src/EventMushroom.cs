/*
 * Each event start places three mushroom instances, each parented to a slot picked by
 * RandomSlot(true).
 */
using UnityEngine;
using _GARTADOR.Grids;

public class EventMushroom : MonoBehaviour
{
    public GameObject mushroom;

    public void StartEvent()
    {
        for (int i = 0; i < 3; i++)
        {
            var slot = BasicGrid.Instance.RandomSlot(true);
            Instantiate(mushroom, slot.transform);

        }
    }
}
