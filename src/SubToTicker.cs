/*
 * Relays MyTicker's static beat and tick events to UnityEvents set in the inspector, only while
 * this component is enabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class SubToTicker : MonoBehaviour
{
    public UnityEvent OnBeat;
    public UnityEvent OnTick;

    private void OnEnable()
    {
        MyTicker.OnBeat += MyTickerOnOnBeat;
        MyTicker.OnTick += MyTickerOnOnTick;
    }

    private void OnDisable()
    {
        MyTicker.OnBeat -= MyTickerOnOnBeat;
        MyTicker.OnTick -= MyTickerOnOnTick;
    }

    void MyTickerOnOnBeat()
    {
        OnBeat?.Invoke();
    }

    void MyTickerOnOnTick()
    {
        OnTick?.Invoke();
    }
}
