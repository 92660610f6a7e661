/*
 * Handles PlayerInputManager joins and leaves. Each joining player is added to the camera target
 * group, moved to the spawn point and coloured by the lowest free index. The start screen fades
 * out and doOnEnoughPlayers fires when the first player joins. The screen fades back in and
 * doOnNotEnoughPlayers fires at start and when the last player leaves. startScreenActive keeps
 * each event from firing twice in a row.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

namespace _GARTADOR.Players
{
    public class PlayerManager : MonoBehaviour
    {
        private static PlayerManager instance;

        /// <summary>
        /// Lazily finds and caches the scene's PlayerManager.
        /// </summary>
        public static PlayerManager Instance => instance ? instance : instance = FindObjectOfType<PlayerManager>();

        public bool joinOnStart;

        public List<Player> players;
        public CinemachineTargetGroup cinemachineTargetGroup;
        public Transform playerSpawn;

        private PlayerColorManager playerColorManager;
        private readonly Dictionary<Player, int> playerIndices = new Dictionary<Player, int>();

        public CanvasGroup startScreenCanvasGroup;
        private bool startScreenActive = false;

        public UnityEvent doOnEnoughPlayers;
        public UnityEvent doOnNotEnoughPlayers;

        private void Awake()
        {
            playerColorManager = GetComponent<PlayerColorManager>();
        }

        private void Start()
        {
            startScreenCanvasGroup.DOFade(1, 0.8f);
            startScreenActive = true;
            doOnNotEnoughPlayers?.Invoke();

            if (joinOnStart)
            {
                // The joined player goes through the same OnPlayerJoined path as any other join.
                PlayerInputManager.instance.JoinPlayer();
            }
        }

        public void OnPlayerJoined(PlayerInput playerInput)
        {
            var player = playerInput.GetComponent<Player>();
            cinemachineTargetGroup.AddMember(player.transform, 1, 0);
            // An enabled CharacterController overrides direct transform changes, so it is turned
            // off for the teleport and back on after.
            player.characterController.enabled = false;
            player.transform.position = playerSpawn.position;
            player.transform.rotation = playerSpawn.rotation;
            player.characterController.enabled = true;
            
            players.Add(player);
            // Each player takes the lowest index that no other player holds, so colours follow the
            // join order and two players share a colour only past the palette's length.
            var playerIndex = Enumerable.Range(0, players.Count).First(i => !playerIndices.ContainsValue(i));
            playerIndices[player] = playerIndex;
            playerColorManager.SetColor(player, playerIndex);

            // With a threshold of one, the first join starts play; later joins only get colours
            // and spawn positions.
            if (players.Count >= 1 && startScreenActive)
            {
                startScreenActive = false;
                startScreenCanvasGroup.DOFade(0, 0.8f);
                doOnEnoughPlayers?.Invoke();
            }
        }

        public void OnPlayerLeft(PlayerInput playerInput)
        {
            var player = playerInput.GetComponent<Player>();
            cinemachineTargetGroup.RemoveMember(player.transform);
            players.Remove(player);
            // Freeing the index lets a later joiner reuse the colour: with players at 0, 1 and 2,
            // if 1 leaves, the next joiner gets 1.
            playerIndices.Remove(player);

            if (players.Count < 1 && !startScreenActive)
            {
                startScreenActive = true;
                startScreenCanvasGroup.DOFade(1, 0.8f);
                doOnNotEnoughPlayers?.Invoke();
                Debug.Log("Not enough players");
            }
        }
    }
}
