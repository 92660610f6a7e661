using _GARTADOR.Players;
using UnityEngine;

/// <summary>
/// Child trigger that forwards player contact to the FruityPointsScript on its parent, so the
/// parent must have one.
/// </summary>
public class VertelVaderDatIkBenAangeraakt : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.GetComponent<Player>())
        {
            Debug.Log("Help");
            transform.parent.GetComponent<FruityPointsScript>().TurnOnNext(0);
        }
    }


    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
