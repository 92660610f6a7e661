/*
 * Game-over panel reached through a lazily found singleton. UpdateScoreText copies ScoreManager's
 * current score into its text when a caller invokes it.
 */
using TMPro;
using UnityEngine;

namespace _GARTADOR.Scripts.UI
{
    public class GameOver : MonoBehaviour
    {
        static private GameOver instance;
        static public GameOver Instance => instance ? instance : instance = FindObjectOfType<GameOver>();

        public TMP_Text scoreText;

        public void UpdateScoreText() {
            scoreText.text = ScoreManager.Instance.currentScore.ToString();
        }
    }
}
