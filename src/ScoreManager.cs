/*
 * Tracks the score and remaining lives. It shows the score as an animated counter on two text
 * components and draws one life icon per life. AddScore and SetScore run the HUD counter over
 * lerpTime seconds, while the end-screen counter jumps straight to the new value. ChangeLiveCount
 * darkens icons and fires DoOnLost when lives reach zero. Reset restores lives and whitens the
 * existing icons without rebuilding them.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using Cinemachine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ScoreManager : MonoBehaviour
{
    static private ScoreManager instance;
    /// <summary>
    /// Finds the scene's ScoreManager on first access and caches it; Unity's overloaded bool check
    /// makes a destroyed instance be looked up again.
    /// </summary>
    static public ScoreManager Instance => instance ? instance : instance = FindObjectOfType<ScoreManager>();

    public int currentScore; // the current score
    public int currentLives; // the current lives

    public float lerpTime = 3f;
    public string startText = "0";
    public TextMeshProUGUI scoreTextComp;
    public TextMeshProUGUI endScreenScoreComp;

    public int maxLives = 3;

    public CinemachineImpulseSource ShakeImpulseSource;

    private List<Image> lifeIcons = new();
    public GameObject lifeIconPrefab;
    public Transform lifeIconContainer;
    public UnityEvent DoOnLost;

  
    void Start()
    {
        scoreTextComp.text = startText; // update score (start with 0)
        currentLives = maxLives; // lives start at the max
        // SetIcons reads currentLives, so lives must be set before it runs.
        SetIcons();
    }   
    
    /// <summary>
    /// Destroys any existing icons, then spawns one per current life under lifeIconContainer; with
    /// maxLives 3 that gives three icons, indices 0 to 2.
    /// </summary>
    private void SetIcons()
    {
        foreach (Image item in lifeIcons) {
            Destroy(item.gameObject);
        }
        lifeIcons.Clear();

        for (int i = 0; i < currentLives; i++)
        {
            GameObject go = Instantiate(lifeIconPrefab, lifeIconContainer, false);
            // A zero-duration tween sets the colour at once, the same lit state that Reset
            // restores.
            go.GetComponent<Image>().DOColor(Color.white, 0);
            lifeIcons.Add(go.GetComponent<Image>());
        }
    }

    public void AddScore(int scoreToAdd)
    {
        int oldScore = currentScore;

        currentScore += scoreToAdd;

        // Tests the amount added, not the total, so only a single gain of 1000 or more shakes;
        // with lerpTime 3 the shake sustains for 9 seconds.
        if (scoreToAdd >= 1000)
        {
            ShakeCurrentCamera(1, lerpTime * 3);
        }

        scoreTextComp.DOCounter(oldScore, currentScore, lerpTime).SetEase(Ease.OutCubic);
        // Duration 0 makes the end-screen text show the final value immediately.
        endScreenScoreComp.DOCounter(oldScore, currentScore, 0).SetEase(Ease.OutCubic);
    }

    void ShakeCurrentCamera(float amplitudeGain = 1, float duration = 0.5f)
    {
        // No shake happens when no impulse source is assigned.
        if (ShakeImpulseSource != null)
        {         
            ShakeImpulseSource.m_ImpulseDefinition.m_AmplitudeGain = amplitudeGain;
            ShakeImpulseSource.m_ImpulseDefinition.m_TimeEnvelope.m_SustainTime = duration;
            ShakeImpulseSource.GenerateImpulse();
        }
    }

    public void ChangeLiveCount(int amount)
    {
        // Further changes are ignored once lives reach zero, so DoOnLost fires only once until
        // Reset restores lives.
        if (currentLives <= 0) {
            return;
        }

        int oldLives = currentLives;
        currentLives = currentLives + amount;
        
        // Darkens the icon of the last life held before the change: going from 3 lives with -1
        // turns icon index 2 black over 0.25 seconds.
        lifeIcons[oldLives-1].DOColor(Color.black, 0.25f);
        

        if (currentLives <= 0)
        {
            Debug.Log("Je hebt verloren!");
            DoOnLost?.Invoke();
        }
    }

    public void SetScore(int newScore)
    {
        int oldScore = currentScore;

        currentScore = newScore;

        scoreTextComp.DOCounter(oldScore, currentScore, lerpTime).SetEase(Ease.OutCubic);
        endScreenScoreComp.DOCounter(oldScore, currentScore, 0).SetEase(Ease.OutCubic);
    }

    public void Reset() {
        currentLives = maxLives;
        foreach (Image item in lifeIcons)
        {
            item.DOColor(Color.white, 0);
        }
    }

    void Update()
    {
        // Editor-only shortcut that removes a life when Q is pressed.
        if (Application.isEditor && Input.GetKeyDown(KeyCode.Q)) {
            ChangeLiveCount(-1);
        }
    }
}
