using UnityEngine;

/// <summary>
/// Holds a footprint prefab reference and does nothing with it on its own.
/// </summary>
public class FootprintsPuntWaf : MonoBehaviour
{
    public GameObject footprintObj;
    float yes;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
