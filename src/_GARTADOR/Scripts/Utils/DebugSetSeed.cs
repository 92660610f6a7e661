/*
 * Seeds Unity's random generator in Awake and logs the seed so a run can be repeated. A field
 * value of 0 picks a random seed from 0 up to, but not including, int.MaxValue.
 */
using UnityEngine;

namespace _GARTADOR.Scripts.Utils
{
    public class DebugSetSeed : MonoBehaviour
    {
        public int seed;

        private void Awake()
        {
            if (seed == 0)
                seed = Random.Range(0, int.MaxValue);
            Random.seed = seed;
            Debug.Log("Using seed: " + seed);
        }

    }
}
