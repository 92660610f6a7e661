using UnityEngine;
using _GARTADOR.Grids;

/// <summary>
/// Test helper: tick gravenKreng in the inspector to dig at interactionPosition once.
/// </summary>
public class MolScript : MonoBehaviour
{

    [SerializeField]
    public Transform interactionPosition;
    Vector2Int nearest = Vector2Int.zero;
    public bool gravenKreng;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (gravenKreng)
        {
            TryDig();
            gravenKreng = false;
        }
    }
    private void TryDig()
    {
       // Rounds world x and z to whole numbers, so the grid must use one unit per slot at integer
       // coordinates.
       nearest = new Vector2Int(
           Mathf.RoundToInt(interactionPosition.position.x), 
           Mathf.RoundToInt(interactionPosition.position.z));
       
       // Passes no player to TryDig.
       BasicGrid.Instance.SlotAtLocation(nearest).TryDig(null);
    }
}
