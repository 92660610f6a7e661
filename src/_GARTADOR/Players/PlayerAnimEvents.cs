/*
 * Receives animation events on the player's model and forwards them: dig sounds plus the parent
 * Player's TryDig, footsteps with alternating pitch, freezing movement and showing the shovel.
 * String arguments come from animation event parameters. Player, PlayerLocomotion and AudioSource
 * are found on parent objects in Awake, so they must exist above this object.
 */
using DG.Tweening;
using UnityEngine;

namespace _GARTADOR.Players
{
    public class PlayerAnimEvents : MonoBehaviour
    {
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

        private Player player;
        private PlayerLocomotion playerLocomotion;

        public GameObject shovel;
        
        private void Awake()
        {
            player = GetComponentInParent<Player>();
            playerLocomotion = GetComponentInParent<PlayerLocomotion>();
            audiosource = GetComponentInParent<AudioSource>();
        }

        public void AnimOnDig()
        {
            // Pitch is reset because footsteps may have left it changed.
            audiosource.pitch = 1;
            audiosource.PlayOneShot(audioDig[Random.Range(0, audioDig.Length)]);
            player.TryDig();
        }

        public void AnimDigHit()
        {
            audiosource.pitch = 1;
            audiosource.PlayOneShot(audioDigHit);
        }

        public void AnimOnStep()
        {
            // Stops the previous step so the new one starts cleanly.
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

            // Flips the flag so the next step uses the other pitch.
            audioFootstepPitched = !audioFootstepPitched;

            audiosource.clip = audioFootstep;
            audiosource.Play();
        }

        public void WhyDontTHeyJustFreezeHim(string freeze)
        {
            // Only the exact text "true" freezes movement; any other value, including "True" or
            // null, lets the player move.
            if (freeze == "true")
            {
                playerLocomotion.canMove = false;
                return;
            }

            playerLocomotion.canMove = true;
            return;
        }

        public void Shovel(string show)
        {
            // Same rule as the freeze event: only "true" shows the shovel, and any other value
            // hides it.
            if (show == "true")
            {
                shovel.SetActive(true);
                return;
            }

            shovel.SetActive(false);
            return;
        }
    }
}
