using System.Linq;
using _GARTADOR.Players;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace _GARTADOR.Grids
{
    public partial class Slot : MonoBehaviour 
    {
        [HideInInspector]
        public bool isDug;

        public int dugBeats;

        private int dugBeatCounter;

        /// <summary>
        /// Any Occupier anywhere under this slot, including a root vine's child, counts as
        /// occupying it.
        /// </summary>
        public bool Occupied => GetComponentInChildren<Occupier>();

        //FINDS ALL POSSIBLE NEIGHBOURS
        public Slot[] GetNeighbours() => grid.slots
            .Where(o => o.Location == Location + new Vector2Int(0, 1) || o.Location == Location + new Vector2Int(1, 0) ||
                        o.Location == Location + new Vector2Int(0, -1) || o.Location == Location + new Vector2Int(-1, 0)).ToArray();

        //FINDS ALL POSSIBLE UNOCCUPIED NEIGHBOURS
        public Slot[] GetFreeNeighbours() => GetNeighbours().Where(o => !o.GetComponentInChildren<Occupier>()).ToArray();

        public void TryDig(Player player)
        {
            // Try to destroy something on this slot
            Debug.Log(name + " TryDig()");
            if (isDug) return;
            // The "strength" upgrade is the only way past an Undiggable child; without it such a
            // slot is never dug. A dig with no player goes ahead on any other slot.
            if(GetComponentInChildren<Undiggable>() && player?.upgrade != "strength") return;
            
            // Subscribed once per dig; the isDug guard above keeps a second subscription from
            // being added while the first is still running.
            MyTicker.OnBeat += Beat;
            // With dugBeats 3, the slot stays dug for three beats and times out on the third.
            dugBeatCounter = dugBeats;
            
            onDig.Invoke(player);
            isDug = true;
            
            foreach (var monoBehaviour in GetComponentsInChildren<MonoBehaviour>())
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

        private void OnDestroy()
        {
            MyTicker.OnBeat -= Beat;
        }
    }
}
