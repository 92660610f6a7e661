using System.Linq;
using _GARTADOR.Players;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace _GARTADOR.Grids
{
    public class Slot : MonoBehaviour 
    {
        public UnityEvent onDig;

        public UnityEvent onTimeout;
        
        [HideInInspector]
        public bool isDug;

        public int dugBeats;

        private int dugBeatCounter;

        [HideInInspector]
        public BasicGrid grid;

        /// <summary>
        /// Grid coordinates come from the local x and z position, floored, so a slot at local (2.7,
        /// 0, 3.2) sits at location (2, 3).
        /// </summary>
        public Vector2Int Location => new Vector2Int(Mathf.FloorToInt(transform.localPosition.x), Mathf.FloorToInt(transform.localPosition.z));

        /// <summary>
        /// Any Occupier anywhere under this slot, including a root vine's child, counts as
        /// occupying it.
        /// </summary>
        public bool Occupied => GetComponentInChildren<Occupier>();

        //FINDS ALL POSSIBLE NEIGHBOURS
        public Slot[] GetNeighbours() => grid.slots
            .Where(o => o.Location == Location + new Vector2Int(0, 1) || o.Location == Location + new Vector2Int(1, 0) ||
                        o.Location == Location + new Vector2Int(0, -1) || o.Location == Location + new Vector2Int(-1, 0)).ToArray();

        //FINDS ALL POSSIBLE NEIGHBOURS IN NESW (missing neighbours are null)
        public Slot[] GetNeighboursNESW() => new Slot[]
        {
            grid.slots.FirstOrDefault(o => o.Location == Location + new Vector2Int(0, 1)),
            grid.slots.FirstOrDefault(o => o.Location == Location + new Vector2Int(1, 0)),
            grid.slots.FirstOrDefault(o => o.Location == Location + new Vector2Int(0, -1)),
            grid.slots.FirstOrDefault(o => o.Location == Location + new Vector2Int(-1, 0)),
        };
        
        //FINDS ALL POSSIBLE UNOCCUPIED NEIGHBOURS
        public Slot[] GetFreeNeighbours() => GetNeighbours().Where(o => !o.GetComponentInChildren<Occupier>()).ToArray();

        public void TryDig(Player player)
        {
            if (isDug) return;
            // The "strength" upgrade is the only way past an Undiggable child; without it such a
            // slot is never dug.
            if(player.upgrade != "strength" && GetComponentInChildren<Undiggable>()) return;
            
            // Subscribed once per dig; the isDug guard above keeps a second subscription from
            // being added while the first is still running.
            MyTicker.OnBeat += Beat;
            // With dugBeats 3, the slot stays dug for three beats and times out on the third.
            dugBeatCounter = dugBeats;
            
            onDig.Invoke();
            isDug = true;
            
            var MonoBehaviours = GetComponentsInChildren<MonoBehaviour>();

            foreach (var monoBehaviour in MonoBehaviours)
            {
                // Each child behaviour gets OnDig with the digging player; children without that
                // method are skipped.
                monoBehaviour.SendMessage("OnDig", player, SendMessageOptions.DontRequireReceiver);
            }
        }

        private void Beat()
        {
            dugBeatCounter--;
            // A dugBeats of zero or less ends the dig on the very first beat.
            isDug = dugBeatCounter > 0;

            if (!isDug)
            {
                onTimeout.Invoke();
                // Unsubscribing here is what allows a later TryDig to subscribe again.
                MyTicker.OnBeat -= Beat;
            }
        }
    }
}
