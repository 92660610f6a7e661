using _GARTADOR.Players;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace _GARTADOR.Grids
{
	public partial class Slot : MonoBehaviour
	{
		public BasicGrid grid; // The grid we are in

		public ParticleSystem DigParticle;
		public ParticleSystem PickUpParticle;

		public bool isRecentlyDug = false;

		[SerializeField]
		public UnityEvent<Players.Player> onLift; // Event when a player wants to remove others on this slot
		[SerializeField]
		public UnityEvent<Players.Player> onDig; // Event to remove whatevers on this slot, (Only removes if the next slots are dug)
		[SerializeField]
		public UnityEvent onClear; // Clears grown plants

		public UnityEvent onTimeout;

		/// <summary>
		/// Rounds the local position so float drift cannot shift a slot into the wrong cell.
		/// </summary>
		public Vector2Int Location => new Vector2Int(Mathf.RoundToInt(transform.localPosition.x), Mathf.RoundToInt(transform.localPosition.z));


		public void OnColorChange(string color) // to change grass color when on certain types of soil
		{
		}

		public void Distort()
		{
		}

		public void Evil()
		{
		}

		/// <summary>
		/// The order is fixed at north, east, south, west, which RootVineModelUpdater relies on;
		/// cells outside the grid are null.
		/// </summary>
		public Slot[] GetNeighboursNESW()
		{
			return new Slot[]
			{
				grid.SlotAtLocation(Location + Vector2Int.up),
				grid.SlotAtLocation(Location + Vector2Int.right),
				grid.SlotAtLocation(Location + Vector2Int.down),
				grid.SlotAtLocation(Location + Vector2Int.left)
			};
		}

		/// <summary>
		/// Goes clockwise from north-west; cells outside the grid are null.
		/// </summary>
		public Slot[] GetNeighboursNESWAndDiagonal()
		{
			return new Slot[]
			{
				grid.SlotAtLocation(Location + Vector2Int.up + Vector2Int.left),
				grid.SlotAtLocation(Location + Vector2Int.up),
				grid.SlotAtLocation(Location + Vector2Int.up + Vector2Int.right),
				grid.SlotAtLocation(Location + Vector2Int.right),
				grid.SlotAtLocation(Location + Vector2Int.down + Vector2Int.right),
				grid.SlotAtLocation(Location + Vector2Int.down),
				grid.SlotAtLocation(Location + Vector2Int.down + Vector2Int.left),
				grid.SlotAtLocation(Location + Vector2Int.left)
			};
		}
	}
}
