/*
 * A RootVine is one cell of a bulb's root network, linked as a tree through prev toward the bulb
 * and next for branches. Digging a vine detaches it from its parent, which becomes a head queued
 * for a split. The whole subtree is collected depth first, removed from the bulb, flagged
 * toDestroy and passed to the bulb for destruction in sequence. Die and MaakStuk instead destroy a
 * subtree immediately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _GARTADOR.Players;
using UnityEngine;

namespace _GARTADOR.RootNetworks
{
    public class RootVine : SlotContent
    {
        [HideInInspector] public _GARTADOR.Grids.Slot slot;
        [HideInInspector] public _GARTADOR.Grids.Bulb bulb;
        [SerializeField] public List<RootVine> next = new List<RootVine>();
        [SerializeField] public RootVine prev = null;
        [HideInInspector] public int distanceFromBulb = 0;
        [SerializeField] public bool isHead = true; // bool to tell if this is one of the trail heads
        public bool queuedForSplit;

        [HideInInspector]
        public _GARTADOR.Scripts.RootNetworks.RootVineModelUpdater modelUpdater = null;

        /// <summary>
        /// Includes prev even when it is null; callers only test membership with Contains, so a
        /// null entry matches no real vine.
        /// </summary>
        public RootVine[] ConnectedVines => next.Append(prev).ToArray();
        [NonSerialized] 
        public bool toDestroy = false;

        private void Awake()
        {
            slot = gameObject.GetComponentInParent<_GARTADOR.Grids.Slot>();
            
            // A new vine collects any FallingLeaveAnimated already in its slot.
            if (slot.GetComponentInChildren<FallingLeaveAnimated>()) {
                slot.GetComponentInChildren<FallingLeaveAnimated>().Collect();
            }
            
            modelUpdater = gameObject.GetComponent<_GARTADOR.Scripts.RootNetworks.RootVineModelUpdater>();
        }

        public void OnDig(Player player)
        {
            // A null prev means this vine has no parent to turn into a head.
            if (prev)
            {
                prev.isHead = true;
                prev.queuedForSplit = true;
                prev.next.Remove(this);
            }

            DestroyRestOfVineWithAnimation();
        }

        public void DestroyRestOfVineWithAnimation()
        {
            if (prev)
            {
                prev.next.Remove(this);
            }
            List<RootVine> destroyedVines = new List<RootVine>();
            Stack<RootVine> stapel = new Stack<RootVine>();
            stapel.Push(this);
            while (stapel.Count > 0)
            {
                RootVine o = stapel.Pop();
                // Unity's bool check skips next entries that are null or already destroyed.
                foreach (var nextVine in o.next.Where(nextVine => nextVine))
                {
                    stapel.Push(nextVine);
                }
                // destroyedVines ends up in stack pop order, starting with this vine, and
                // DestroyInSequence receives that order.
                destroyedVines.Add(o);

                bulb.RemoveVine(o);
                o.toDestroy = true;

            }
            
            bulb.DestroyInSequence(destroyedVines);
        }

        public List<RootVine> GetVinesToFirstCross(RootVine startVine)
        {
            List<RootVine> vinesToDestroy = new List<RootVine>();
            vinesToDestroy.Add(startVine);
            
            RootVine vineToCheck = startVine;

            // Walks toward the bulb through parents with a single child, stopping before the vine
            // nearest the root. Trace for the chain R-A-B-C with start C: C is added, then B, then
            // A, and R becomes the head because R.prev is null.
            while (vineToCheck.prev.prev != null && vineToCheck.prev.next.Count == 1)
            {
                vinesToDestroy.Add(vineToCheck.prev);
                vineToCheck = vineToCheck.prev;
            }
            
            // The parent of the last collected vine becomes a head, and its model is refreshed to
            // match.
            RootVine newHead = vineToCheck.prev;
            newHead.isHead = true;
            newHead.modelUpdater.UpdateModel();
            
            return vinesToDestroy;
        }
        
        public override void IsDug(Player player)
        {
            base.IsDug(player);
            Die();
        }
        
        public void Die()
        {
            // Children die first, so the whole subtree below is removed before this vine.
            if (next != null && next.Count > 0)
            {
                for (int i = 0; i < next.Count; i++)
                {
                    next[i].Die();
                }
            }
            
            MaakStuk();
        }

        public void MaakStuk()
        {
            toDestroy = true;
            // Setting the flag first stops model updates on this vine before it is removed from
            // the bulb and destroyed.
            bulb.RemoveVine(this);
            Destroy(gameObject);
        }
    }
}
