/*
 * Speeds up the ticker on level-ups once a startSkips countdown runs out.
 */
using UnityEngine;

public class EventLevelUp : MonoBehaviour
{
    public MyTicker ticker;
    public float speedStep;
    public int startSkips;

    public void LevelUp()
    {
        // With startSkips 2, the first call is skipped and every later call adds speedStep.
        if (--startSkips <= 0)
        {
            ticker.AddBPM(speedStep);
        }
    }

}
