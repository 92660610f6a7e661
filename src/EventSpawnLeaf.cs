/*
 * Tops up falling leaves. Each event drops destroyed leaves from the tracked list. If fewer than
 * minLeafCount remain, it spawns a random batch on random slots and starts each leaf falling.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using _GARTADOR.Grids;
using _GARTADOR.Players;

public class EventSpawnLeaf : MonoBehaviour
{
    public GameObject leafPrefab;
    List<GameObject> leaves = new List<GameObject>();
    public int minLeafCount;
    public int leavesPerSpawn;
    BasicGrid grid;

    void Awake()
    {
        grid = BasicGrid.Instance;
    }

    public void OnEvent()
    {
        // Unity's bool conversion is false for destroyed objects, so collected leaves leave the
        // count.
        leaves = leaves.Where(o => o).ToList();

        if (leaves.Count < minLeafCount)
        {
            // Integer Random.Range excludes its max, so +1 yields 1 to leavesPerSpawn leaves.
            int randomAmount = Random.Range(1, leavesPerSpawn + 1);
            
            for (int i = 0; i < randomAmount; i++)
            {
                var slot = grid.RandomSlot(true);
                if (slot)
                {
                    var spawn = Instantiate(leafPrefab, slot.transform);
                    leaves.Add(spawn);
                    spawn.GetComponent<FallingLeaveAnimated>().LetsGo();
                }
            }
        }
    }
}
