/*
 * Chooses which of four vine meshes (straight, corner, T or cross) a vine shows, and its rotation.
 * The choice depends on which of its four grid neighbours holds a vine linked to it as prev or
 * next. UpdateModel hides all four meshes, counts the linked neighbours, enables one mesh and
 * records its ModelType. Vines flagged toDestroy keep their current look. Straight pieces get a
 * random roll around their long axis.
 */
using System.Linq;
using UnityEngine;

namespace _GARTADOR.Scripts.RootNetworks
{
    public class RootVineModelUpdater : MonoBehaviour
    {
        public ModelType currentType;
        public GameObject vineStraight;
        public GameObject vineCorner;
        public GameObject vineT;
        public GameObject vineCross;
        [HideInInspector] public _GARTADOR.Grids.Slot slot;
        [HideInInspector] public _GARTADOR.RootNetworks.RootVine rootVine;

        private void Awake()
        {
            slot = gameObject.GetComponentInParent<_GARTADOR.Grids.Slot>();
            rootVine = gameObject.GetComponent<_GARTADOR.RootNetworks.RootVine>();
        }

        public void UpdateModel()
        {
            // Vines being torn down keep their current mesh for the rest of the destroy sequence.
            if (rootVine.toDestroy)
                return;

            vineStraight.SetActive(false);
            vineCorner.SetActive(false);
            vineT.SetActive(false);
            vineCross.SetActive(false);
            // Flag order is North, East, South, West, matching Slot.GetNeighboursNESW: grid up,
            // right, down and left.
            bool[] ownNeighboursNESW = GetOwnNeighboursNESW();

            var North = ownNeighboursNESW[0];
            var East = ownNeighboursNESW[1];
            var South = ownNeighboursNESW[2];
            var West = ownNeighboursNESW[3];

            var neighbourAmount = ownNeighboursNESW.Count(o => o);

            //Cross
            if (neighbourAmount == 0 || neighbourAmount == 4)
            {
                // An isolated vine with no links and a full four-way junction both show the cross.
                vineCross.SetActive(true);
                currentType = ModelType.Cross;
            }

            //Straight
            if (neighbourAmount == 1)
            {
                // One link gives a straight piece along that link's axis; a 90 degree yaw turns it
                // east-west.
                if (North || South)
                {
                    vineStraight.SetActive(true);
                    // The random roll about Z varies the look without changing the direction.
                    vineStraight.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));
                    currentType = ModelType.Straight;
                }
                else if (East || West)
                {
                    vineStraight.SetActive(true);
                    vineStraight.transform.localRotation = Quaternion.Euler(0, 90, Random.Range(0f, 360f));
                    currentType = ModelType.Straight;
                }
            }

            if (neighbourAmount == 2)
            {
                // Two opposite links give a straight piece; any two adjacent links fall to the
                // corner branch.
                if (North && South)
                {
                    vineStraight.SetActive(true);
                    vineStraight.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));
                    currentType = ModelType.Straight;
                }
                else if (East && West)
                {
                    vineStraight.SetActive(true);
                    vineStraight.transform.localRotation = Quaternion.Euler(0, 90, Random.Range(0f, 360f));
                    currentType = ModelType.Straight;
                }
                else
                {
                    vineCorner.SetActive(true);
                    currentType = ModelType.Corner;
                    // Resets to the base rotation, which West with South also uses; the pair
                    // checks below then set the right yaw.
                    vineCorner.transform.localRotation = Quaternion.Euler(0, 0, 0);

                    // Exactly two flags are true here, so only one pair check matches: North with
                    // East gives a 180 degree yaw, and South with East gives 270.
                    if (South && East)
                    {
                        vineCorner.transform.localRotation = Quaternion.Euler(0, 270, 0);
                    }

                    if (West && South)
                    {
                        vineCorner.transform.localRotation = Quaternion.Euler(0, 0, 0);
                    }

                    if (East && North)
                    {
                        vineCorner.transform.localRotation = Quaternion.Euler(0, 180, 0);
                    }

                    if (North && West)
                    {
                        vineCorner.transform.localRotation = Quaternion.Euler(0, 90, 0);
                    }
                }
            }

            if (neighbourAmount == 3)
            {
                // Three links give a T rotated by the missing side: missing East gives 90, North
                // gives 0, West gives 270 and South gives 180. Only one side is missing, so only
                // one check fires.
                vineT.SetActive(true);
                currentType = ModelType.TSplit;

                if (!East)
                {
                    vineT.transform.localRotation = Quaternion.Euler(0, 90, 0);
                }

                if (!North)
                {
                    vineT.transform.localRotation = Quaternion.Euler(0, 0, 0);
                }

                if (!West)
                {
                    vineT.transform.localRotation = Quaternion.Euler(0, 270, 0);
                }

                if (!South)
                {
                    vineT.transform.localRotation = Quaternion.Euler(0, 180, 0);
                }
            }
        }

        public ModelType GetModelType()
        {
            return currentType;
        }
        
        private bool[] GetOwnNeighboursNESW()
        {
            // A neighbour counts only if it is on the grid, holds a RootVine, and that vine is
            // this vine's prev or one of its next. Vines from other branches lying side by side
            // therefore do not join visually.
            return slot.GetNeighboursNESW().Select(o =>
            {
                if(o == null)
                    return false;
                // Only the first RootVine under the neighbour slot is checked.
                var rootVine = o.GetComponentInChildren<_GARTADOR.RootNetworks.RootVine>();
                if (!rootVine)
                {
                    return false;
                }

                return this.rootVine.ConnectedVines.Contains(rootVine);
            }).ToArray();
        }
    }
}
