/*
 * Builds a grid of Slot instances at Awake, size.x by size.y, placed one unit apart in local X and
 * Z, then puts a boulder on a random empty slot. Other classes find slots by grid coordinate
 * through SlotAtLocation or draw random ones. Reset removes all bulbs and vines, invokes every
 * slot's onTimeout and spawns a fresh bulb on the centre slot.
 */
using System.Linq;
using UnityEngine;

namespace _GARTADOR.Grids
{
    public class BasicGrid : MonoBehaviour
    {
        static private BasicGrid instance;
        static public BasicGrid Instance => instance ? instance : instance = FindObjectOfType<BasicGrid>();

        public Slot slotPrefab;
        public Bulb bulbPrefab;
        public GameObject boulderPrefab;

        public Vector2Int size = new Vector2Int(24, 24);

        [HideInInspector]
        public System.Collections.Generic.List<Slot> slots = new System.Collections.Generic.List<Slot>();

        private void Awake()
        { 
            // Slots are added x-major, so with 24 by 24 the slot at (2,5) sits at list index
            // 2*24+5 = 53.
            for (int x = 0; x < size.x; x++)
            {
                for (int z = 0; z < size.y; z++)
                {
                    var slot = Instantiate(slotPrefab, transform, false);
                    slot.transform.localPosition = new Vector3(x, 0, z);
                    slot.name = $"{slotPrefab.name} ({x},{z})";
                    // Each slot keeps its grid so it can look up its neighbours by location.
                    slot.grid = this;
                    slots.Add(slot);
                }
            }

            Instantiate(boulderPrefab, RandomSlot(true).transform);
        }

        void Start()
        {
            
        }

        public void Reset() {
            foreach (var item in GetComponentsInChildren<Bulb>())
            {
                Destroy(item.gameObject);
            }

            foreach (var item in GetComponentsInChildren<RootNetworks.RootVine>())
            {
                Destroy(item.gameObject);
            }

            foreach (var item in slots) {
                item.onTimeout.Invoke();
            }

            // The centre cell comes from flooring half of each size: 24 by 24 gives (12,12), and 5
            // by 5 gives (2,2).
            Instantiate(bulbPrefab, SlotAtLocation(new Vector2Int(Mathf.FloorToInt(size.x * 0.5f), Mathf.FloorToInt(size.y * 0.5f))).transform);
        }
        
        /// <summary>
        /// Searches the list linearly, comparing each slot's rounded local position. It returns
        /// null for coordinates off the grid, which the neighbour lookups treat as no neighbour.
        /// </summary>
        public Slot SlotAtLocation(Vector2Int location) => slots.FirstOrDefault(o => o.Location == location);

        /// <summary>
        /// Without empty, any slot may be returned. With empty, it samples up to 9999 random slots
        /// looking for one that is not Occupied and returns null if none turns up.
        /// </summary>
        public Slot RandomSlot(bool empty = false)
        {
            if (!empty)
                return slots[Random.Range(0, slots.Count)];
            var limit = 9999;
            while (limit-- > 0)
            {
                var slot = slots[Random.Range(0, slots.Count)];
                if (!slot.Occupied)
                {
                    return slot;
                }
            }

            return null;
        }

        void OnDrawGizmos()
        {
            // Draws an outline centred half the size away from the grid origin, covering the slot
            // area in the editor.
            Gizmos.DrawWireCube(transform.position + new Vector3(size.x/2f, 0f, size.y/2f), new Vector3(size.x, 0, size.y));
        }
    }
}
