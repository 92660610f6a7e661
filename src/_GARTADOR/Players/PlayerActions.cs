/*
 * Input callbacks for a player. OnJoinGame destroys the parent Player object. OnLeaveGameOver,
 * only while the game-over panel is active, hides it and invokes PlayerManager's
 * doOnEnoughPlayers.
 */
using UnityEngine;

namespace _GARTADOR.Players
{
    public class PlayerActions : MonoBehaviour
    {
        public void OnJoinGame()
        {
            Destroy(GetComponentInParent<Player>().gameObject);
        }

        public void OnLeaveGameOver()
        {
            if (!Scripts.UI.GameOver.Instance.gameObject.activeSelf) {
                return;
            }

            Scripts.UI.GameOver.Instance.gameObject.SetActive(false);
            PlayerManager.Instance.doOnEnoughPlayers.Invoke();
        }
    }
}
