/*
 * Drives the rhythm clock. Until started, Update plays the intro clip once, then switches to the
 * music clip and starts ticking. Beats fire every 60/bpm seconds, counted from the intro's length.
 * Each beat raises static and inspector events, every beatsPerTick beats form a tick, and ticks
 * fire special events scheduled at random tick numbers. BPM changes rescale this object's
 * AudioSource pitch and the animator speeds, and ResetTicker restores the start state and replays
 * the intro.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MyTicker : MonoBehaviour
{
    public delegate void TickEvent();

    public static event TickEvent OnFirstTick;
    public static event TickEvent OnTick;
    public static event TickEvent OnFirstBeat;
    public static event TickEvent OnBeat;

    [SerializeField]
    private float bpm = 135f;
    [SerializeField]
    private int beatsPerTick = 4;
    [SerializeField]
    private float beatInterval = 1f;
    [SerializeField]
    private bool autoStartOnAwake = true;

    [Space]
    [SerializeField]
    private AudioSource musicSource;
    [SerializeField]
    private AudioClip musicIntro;
    [SerializeField]
    private AudioClip music;
    float introLength;
    bool startedIntro;

    public TickSpecialEvent[] specialTickEvents;

    [SerializeField]
    public UnityEvent OnTickEditor;
    [SerializeField]
    public UnityEvent OnBeatEditor;

    float nextBeatTime;

    public int timesTicked;
    public int timesBeat;

    bool started;
    bool inGame;
    float runningTime;

    float startInterval;
    float startBPM;

    AudioSource audioSource;
    
    public List<Animator> bouncyBois;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();

        // This overwrites the serialized interval; for example, 135 BPM gives 60/135 ≈ 0.444 s.
        // The start values are kept for pitch scaling and reset.
        beatInterval = (60 / bpm);
        startBPM = bpm;
        startInterval = beatInterval;

        // When started here, the intro clip is not played, yet beats still wait until runningTime
        // passes the intro's length.
        if (autoStartOnAwake)
        {
            StartTicker();
        }

        InitializeTicker();
    }

    void InitializeTicker()
    {
        startedIntro = false;
        
        inGame = true;
        // Beat timing is offset by this length, so musicIntro must be assigned.
        introLength = musicIntro.length;

        SetupSpecialTickEvents();
    }

    void SetupSpecialTickEvents()
    {
        foreach (var tickSpecialEvent in specialTickEvents)
        {
            tickSpecialEvent.timesTriggered = 0;
            // Integer Random.Range excludes y, so the first trigger tick lies in [x, y).
            tickSpecialEvent.pickedRandom = UnityEngine.Random.Range(tickSpecialEvent.betweenMinAndMax.x, tickSpecialEvent.betweenMinAndMax.y);
        }
    }

    public void StartTicker()
    {
        started = true;
    }

    void Update()
    {
        if (inGame)
        {
            runningTime += Time.deltaTime;

            if (!started)
            {
                if (!startedIntro)
                {
                    musicSource.PlayOneShot(musicIntro);
                    startedIntro = true;
                }
                else if (runningTime >= introLength - Time.deltaTime)
                {
                    musicSource.clip = music;
                    musicSource.Play();
                    StartTicker();
                }
                return;

            }
        }
        
        // At most one beat fires per frame. Once inGame is false, runningTime stops growing, so
        // beats stop.
        if ((runningTime - introLength) >= nextBeatTime)
        {
            nextBeatTime += beatInterval;
            Beat();
        }
    }

    void Beat()
    {
        timesBeat++;

        if (timesBeat == 1)
        {
            OnFirstBeat?.Invoke();
        }
        
        // Fires once, on the beat that completes the first tick.
        if (timesBeat == beatsPerTick)
        {
            OnFirstTick?.Invoke();
        }

        OnBeatEditor?.Invoke();
        OnBeat?.Invoke();
        Debug.Log("Beat " + timesBeat);

        // With beatsPerTick 4, beats 4, 8 and 12 make ticks 1, 2 and 3.
        if ((timesBeat % beatsPerTick) == 0)
        {
            timesTicked++;

            OnTickEditor?.Invoke();
            OnTick?.Invoke();

            TryDoSpecialTickEvents(timesTicked);
        }
    }

    void TryDoSpecialTickEvents(int timesTicked)
    {
        foreach (var tickSpecialEvent in specialTickEvents)
        {
            // A repeatXTimes of -1 means no limit.
            if (tickSpecialEvent.repeatXTimes == -1 ||
                tickSpecialEvent.timesTriggered < tickSpecialEvent.repeatXTimes)
            {
                // An exact match is required, so the event fires only on the tick equal to
                // pickedRandom.
                if (timesTicked == tickSpecialEvent.pickedRandom)
                {
                    tickSpecialEvent.TriggerEvent();
                }
            }
        }
    }
    
    public void SetBPM(float newBpm)
    {
        bpm = newBpm;
        beatInterval = (60 / bpm);
        // Pitch is the speed relative to the start; going from 135 to 150 BPM gives 0.444/0.4 ≈
        // 1.11.
        var pitchNew = startInterval / beatInterval;
        audioSource.pitch = pitchNew;

        foreach (var animator in bouncyBois)
        {
            animator.speed = pitchNew;
        }
    }

    public void AddBPM(float speedStep)
    {
        bpm += speedStep;
        beatInterval = (60 / bpm);
        var pitchNew = startInterval / beatInterval;
        audioSource.pitch = pitchNew;
        foreach (var animator in bouncyBois)
        {
            animator.speed = pitchNew;
        }
    }

    public void StopTicker()
    {
        Debug.Log("STOOOOOP");
        started = false;
        inGame = false;
    }

    public void ResetTicker()
    {
        StopTicker();
        SetBPM(startBPM);
        // Zeroed timing restarts beats from the intro's end. InitializeTicker then replays the
        // intro, since started is false.
        nextBeatTime = 0f;
        timesTicked = 0;
        timesBeat = 0;
        runningTime = 0f;
        audioSource.Stop();
        audioSource.pitch = 1;
        Debug.Log($"timesBeat is now {timesBeat}");
        InitializeTicker();
    }

    [System.Serializable]
    public class TickSpecialEvent
    {
        public Vector2Int betweenMinAndMax;
        /// <summary>
        /// The tick number of the next trigger, rescheduled on setup and after each trigger.
        /// </summary>
        public int pickedRandom = -1;
        public int timesTriggered = 0;
        public int repeatXTimes = 1;

        public UnityEvent doOnEvent;

        public void TriggerEvent()
        {
            Debug.Log("Trigger " + pickedRandom);
            timesTriggered++;
            doOnEvent?.Invoke();
            
            if (repeatXTimes == -1 || timesTriggered < repeatXTimes)
            {
                // For example, a trigger at 5 with a range of (2, 4) reschedules to 7 or 8.
                pickedRandom += UnityEngine.Random.Range(betweenMinAndMax.x, betweenMinAndMax.y);
            }
        }
    }
}
