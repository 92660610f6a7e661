/*
 * Handles digging, the ground indicator and upgrades for one player. Each LateUpdate it turns the
 * interaction point's world position into a grid cell and moves the indicator there; TryDig then
 * asks that cell's slot to dig. OnAction only starts the dig animation, and animation events call
 * AnimOnDig to play a sound and dig. The "speed" upgrade swaps PlayerLocomotion's walk speed, and
 * ResetUpgrade restores it.
 */
using _GARTADOR.Grids;
using DG.Tweening;
using UnityEngine;

namespace _GARTADOR.Players
{
    public class Player : MonoBehaviour
    {
        public CharacterController characterController;
        [SerializeField]
        private LayerMask pickupLayer;
        private Animator animator;
        [SerializeField]
        public Transform interactionPosition;
        public PlayerLocomotion playerLocomotion;
        public Transform rotator;

        
        [Space]
        [Header("Audio")]
        private AudioSource audiosource;
        [SerializeField]
        private AudioClip audioFootstep;
        private bool audioFootstepPitched;
        [SerializeField]
        private float audioFootstepPitch;
        [SerializeField]
        private AudioClip[] audioDig;
        [SerializeField]
        private AudioClip audioDigHit;

        [Space]
        [Header("Upgrades")]
        public string upgrade = "";
        [SerializeField]
        private float walkSpeedBase = 10;
        [SerializeField]
        private float walkSpeedUpgrade = 15;

        public Material outfitMaterial;
        public Renderer outfitRenderer;
        public Renderer rimRenderer;
        public GameObject indicator;

        private Vector3 originalInteractionPositionLocalPosition;
        
        // Start is called before the first frame update
        void Start()
        {
            animator = GetComponentInChildren<Animator>();
            playerLocomotion = GetComponent<PlayerLocomotion>();
            audiosource = GetComponent<AudioSource>();
            // Remembers the inspector offset so LateUpdate can restore it once the player moves
            // again.
            originalInteractionPositionLocalPosition = interactionPosition.localPosition;
        }

        private Vector2Int nearest = Vector2Int.zero;
        
        void LateUpdate()
        {
            // While standing still, the interaction point collapses onto the player, so the
            // selected cell is the one underneath rather than the one ahead.
            if (characterController.velocity.magnitude < 0.1f)
            {
                interactionPosition.localPosition = Vector3.zero;
            }
            else
            {
                interactionPosition.localPosition = originalInteractionPositionLocalPosition;
            }

            // Flooring world X and Z picks the cell: a point at (3.7, 0, -0.2) selects (3,-1).
            nearest = new Vector2Int(Mathf.FloorToInt(interactionPosition.position.x),
                Mathf.FloorToInt(interactionPosition.position.z));

            indicator.transform.position = new Vector3(nearest.x, 0, nearest.y);
        }

        public void OnAction()
        {
            animator.SetBool("GoDig", true);
        }

        public void TryDig()
        {
            // Digs the cell chosen in the most recent LateUpdate.
            BasicGrid.Instance.SlotAtLocation(nearest).TryDig(this);
        }

        public void OnLift()
        {
        }

        public void GainUpgrade(string newUpgrade)
        {
            // Any current upgrade is undone first, so speed changes never stack.
            if (upgrade != "")
            {
                ResetUpgrade();
            }

            upgrade = newUpgrade;
            switch (upgrade)
            {
                // "strength" is recorded in upgrade but changes nothing in this class.
                case "strength":
                    break;
                case "speed":
                    playerLocomotion.walkSpeed = walkSpeedUpgrade;
                    break;
            }
        }

        public void ResetUpgrade()
        {
            switch (upgrade)
            {
                case "strength":
                    break;
                case "speed":
                    playerLocomotion.walkSpeed = walkSpeedBase;
                    break;
            }

            upgrade = "";
        }

        public void AnimOnDig()
        {
            audiosource.pitch = 1;
            // The integer Random.Range excludes its upper bound, so the index runs from 0 to
            // Length-1 and every dig clip can play.
            audiosource.PlayOneShot(audioDig[Random.Range(0, audioDig.Length)]);
            TryDig();
        }

        public void AnimDigHit()
        {
            audiosource.pitch = 1;
            audiosource.PlayOneShot(audioDigHit);
        }

        public void AnimOnStep()
        {
            // Stops the previous step sound so steps never overlap.
            if (audiosource.isPlaying)
            {
                audiosource.Stop();
            }

            if (audioFootstepPitched)
            {
                audiosource.pitch = audioFootstepPitch;
            }
            else
            {
                audiosource.pitch = 1;
            }

            // Flipping the flag makes consecutive steps alternate between audioFootstepPitch and
            // normal pitch.
            audioFootstepPitched = !audioFootstepPitched;

            audiosource.clip = audioFootstep;
            audiosource.Play();
        }
    }
}
