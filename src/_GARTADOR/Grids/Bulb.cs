/*
 * Grows a network of root vines outward from the bulb's grid slot, driven by MyTicker ticks. On
 * each growth tick every live head vine extends into one neighbouring slot, usually the one
 * straight ahead, or branches into all free side slots when queued for a split. A head that picks
 * a null or occupied slot stops growing, and its run back to the first cross shrinks and is
 * destroyed one vine at a time, costing a life when that run is long enough. Every vine is created
 * through AddRootVine so the bulb's list tracks it, and Start seeds that list with the first vine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _GARTADOR.RootNetworks;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

namespace _GARTADOR.Grids
{
    public class Bulb : MonoBehaviour
    {
        public RootVine rootVinePrefab;
        /// <summary>
        /// Probability from 0 to 1 of aiming straight ahead; at 0.75 about three growth steps in
        /// four aim ahead.
        /// </summary>
        public float straightAheadChance = 0.75f;
        /// <summary>
        /// Every vine this bulb created and has not removed; Tick reads head vines from it and Die
        /// destroys from it.
        /// </summary>
        private List<RootVine> rootVines = new List<RootVine>();
        
        /// <summary>
        /// Minimum length of a blocked run, as counted by GetVinesToFirstCross, that costs a life;
        /// with 0 every blocked head costs one.
        /// </summary>
        public int rootLengthThatCostsALife;
        /// <summary>
        /// Moved to the blocked vine so the loss sound plays from there; it needs an AudioSource
        /// component.
        /// </summary>
        public Transform loseLifeSource;
        public AudioClip audioLoseLife;
        
        public AnimationCurve chanceCurve;
        
        [Space]
        [SerializeField] private int tickCount;
        /// <summary>
        /// Growth period in ticks: with 3, ticks one and two return early and the third grows and
        /// resets tickCount.
        /// </summary>
        [SerializeField] private int ticksToGrow;
        [SerializeField] private int tickAge;
        
        [Space]
        [SerializeField] private float minRoots;
        
        private Slot slot;

        private void Start()
        {
            var pos = GetComponentInParent<Slot>().Location;
            // Vines attach to the slot the grid returns for the parent slot's location.
            slot = BasicGrid.Instance.SlotAtLocation(pos);

            var v = AddRootVine(slot, null);
            
            v.modelUpdater.UpdateModel();
        }

        private void OnEnable()
        {
            // Subscribing here and unsubscribing in OnDisable stops a disabled or destroyed bulb
            // from receiving ticks.
            MyTicker.OnTick += Tick;
            MyTicker.OnBeat += Beat;
        }
        
        private void OnDisable()
        {
            MyTicker.OnTick -= Tick;
            MyTicker.OnBeat -= Beat;
        }

        public void Tick()
        {
            tickAge++;
            tickCount++;

            // Grows once every ticksToGrow ticks.
            if (tickCount < ticksToGrow) return;
            tickCount = 0;

            //Build away
            var vines = new List<RootVine>();

            // Heads are copied to a separate list because AddRootVine appends to rootVines, and
            // changing it during this enumeration would throw; vines created in this tick first
            // grow on the next growth tick.
            foreach (var rootVine in rootVines.Where(o => !o.toDestroy))
            {
                if (rootVine.isHead)
                {
                    vines.Add(rootVine);
                }
            }

            //Go Trough 'em 
            for (var i = 0; i < vines.Count; i++)
            {
                var rootVine = vines[i];
                var neighbours = rootVine.slot.GetFreeNeighbours();

                BuildNewVine(neighbours, rootVine);
            }
        }

        private void BuildNewVine(Slot[] freeNeighbours, RootVine sourceRootVine)
        {
            if (freeNeighbours.Length == 0) return;
            
            //Pick a free neighbour randomly
            var neighbour = freeNeighbours[Random.Range(0, freeNeighbours.Length)];

            Slot aheadSlot;
                
            //Can't go to the previous tile
            if (!sourceRootVine.prev)
            {
                // The first vine has no prev, so its first free neighbour counts as ahead.
                aheadSlot = sourceRootVine.slot.GetFreeNeighbours()[0];
            }
            else
            {
                // Ahead repeats the last step: prev at (2,3) and this vine at (2,4) give delta
                // (0,1) and target (2,5).
                var delta = sourceRootVine.slot.Location - sourceRootVine.prev.slot.Location;
                var targetPos = sourceRootVine.slot.Location + delta;
                aheadSlot = sourceRootVine.slot.grid.SlotAtLocation(targetPos);
            }

            //Do this if the vine is splitting
            if (sourceRootVine.queuedForSplit)
            {
                //Go on a wild life adventure in all directions except where we came from
                for (var i = 0; i < freeNeighbours.Length; i++)
                {
                    // With three free neighbours, one of them ahead, two branches grow; if the
                    // only free one is ahead, none grow and the vine stays a queued head.
                    if (freeNeighbours[i] == aheadSlot) continue;
                    
                    var newRoot = AddRootVine(freeNeighbours[i], sourceRootVine);
                    sourceRootVine.next.Add(newRoot);
                    
                    newRoot.distanceFromBulb = sourceRootVine.distanceFromBulb + 1;
                    sourceRootVine.modelUpdater.UpdateModel();
                    newRoot.modelUpdater.UpdateModel();
                    
                    sourceRootVine.isHead = false;
                }

                return;
            }
            
            //Generate change if straight ahead
            if (Random.Range(0f, 1f) < straightAheadChance)
            {
                // The ahead slot is taken even when occupied or null; the check below then stops
                // the vine.
                neighbour = aheadSlot;
            }
            //Else change is random
            else
            {
                //Find all free slots that are not ahead
                var newFreeSlots = freeNeighbours.Where(o => o != aheadSlot).ToArray();

                //There must be any free indeed
                if (newFreeSlots.Length != 0)
                {
                    // When no side slot is free, neighbour keeps the earlier random pick, which
                    // can then only be the ahead slot.
                    neighbour = newFreeSlots[Random.Range(0, newFreeSlots.Length)];
                }
            }

            //Check if freedom is absolute
            //This checks if the neighbour doesn't exist or is occupied
            if (neighbour == null || neighbour.Occupied)
            {
                //Check for root vine deletion
                sourceRootVine.isHead = false;
                sourceRootVine.queuedForSplit = false;
                var cantGoFurther = sourceRootVine.GetVinesToFirstCross(sourceRootVine);
                
                // The run includes this vine, so a dead end right after a cross gives a short
                // count.
                if (cantGoFurther.Count >= rootLengthThatCostsALife)
                {
                    ScoreManager.Instance.ChangeLiveCount(-1);
                    loseLifeSource.position = sourceRootVine.transform.position;
                    loseLifeSource.GetComponent<AudioSource>().PlayOneShot(audioLoseLife);
                }
                
                DestroyInSequence(cantGoFurther);

                return;
            }
            
            //OK! Go ahead then
            var newRootVine = AddRootVine(neighbour, sourceRootVine);
            // The link is kept both ways: prev on the new vine, next on the source.
            sourceRootVine.next.Add(newRootVine);
            
            newRootVine.distanceFromBulb = sourceRootVine.distanceFromBulb + 1;
            sourceRootVine.modelUpdater.UpdateModel();
            newRootVine.modelUpdater.UpdateModel();
            
            sourceRootVine.isHead = false;
        }

        private void Beat()
        {
            
        }

        //PRIVATE ROOT VINES
        private RootVine AddRootVine(Slot slot, RootVine prev)
        {
            // Each vine becomes a child of its slot and is registered in rootVines; callers link
            // next and set distanceFromBulb.
            var rootVine = Instantiate(rootVinePrefab, slot.transform);

            rootVine.bulb = this;
            rootVine.prev = prev;
            
            rootVines.Add(rootVine);
            return rootVine;
        }

        /// <summary>
        /// Destroys every listed vine not flagged toDestroy, then the bulb's own game object.
        /// </summary>
        private void Die()
        {
            foreach (var rootVine in rootVines)
            {
                if(!rootVine.toDestroy)
                    Destroy(rootVine.gameObject);
            }
            
            Destroy(gameObject);
        }

        public void RemoveVine(RootVine rootVine)
        {
            // Once removed, a vine is no longer scanned by Tick for growth.
            rootVines.Remove(rootVine);
        }

        public void DestroyInSequence(List<RootVine> vinesToDestroy, Action doAfter = null)
        {
            // Each vine adds a 0.1 second shrink of its ViezeBamiSchijf child to zero, then its
            // destruction, so five vines vanish in order over 0.5 seconds.
            var s = DOTween.Sequence();

            foreach (var root in vinesToDestroy)
            {
                var rootModel = root.GetComponentInChildren<ViezeBamiSchijf>().transform;

                s.Append(rootModel.DOScale(Vector3.zero, .1f));
                s.AppendCallback(delegate
                {
                    Destroy(root.gameObject);
                });
            }
            
            s.Play();
        }
    }
}
