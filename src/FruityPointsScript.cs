/*
 * A collectible that runs a chain of scored pickups. Each player touch moves it to a random slot,
 * pays the next puntenLijst entry after a spinning beet visual, and raises its sound's pitch. Once
 * chainAMount steps are done, the next touch plays the completion clips through the ticker's audio
 * and destroys it. Separately, it counts MyTicker beats and destroys itself after beatsUntilDie
 * beats without a step.
 */
using System.Collections.Generic;
using UnityEngine;
using _GARTADOR.Grids;
using _GARTADOR.Players;
using DG.Tweening;

public class FruityPointsScript : MonoBehaviour
{
    public enum FruityType
    {
        single,
        chain,
        timerGet,
    }

    public FruityType fType;
    public bool testBehaviour;
    public int chainAMount;
    public int chainTracker;
    
    [Space]
    [SerializeField]
    private int beatsAlive;
    public int beatsUntilDie;

    public float pitchUp;
    BasicGrid grid;

    public GameObject visualBeetPrefab;
    public AudioClip completeClip;
    
    public List<int> puntenLijst = new List<int>();
    // Start is called before the first frame update
    void Start()
    {
        grid = BasicGrid.Instance;
    }

    private void OnEnable()
    {
        // Paired with OnDisable, so the static event stops calling this object once it is disabled
        // or destroyed.
        MyTicker.OnBeat += Beat;
    }

    private void OnDisable()
    {
        MyTicker.OnBeat -= Beat;
    }

    // Update is called once per frame
    void Update()
    {
        if(testBehaviour)
        {
            // Cleared at once, so ticking this in the inspector runs a single chain step.
            testBehaviour = false;

            switch (fType)
            {
                case FruityType.single: break;
                case FruityType.chain: TurnOnNext(chainTracker); break;
                case FruityType.timerGet: break;
                default:
                    break;
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
       if(other.gameObject.GetComponent<Player>())
        {
            Debug.Log("Help");
            // The argument is not used; progress lives in chainTracker.
            TurnOnNext(0);
        }
    }

    public void TurnOnNext(int i)
    {
        
        // Taken before the move, so the beet visual appears at the old spot, offset half a unit in
        // X and Z.
        Vector3 offsetForVisual = transform.position + new Vector3(0.5f, 0, 0.5f);
        Slot randomSlot = grid.RandomSlot(true);

        if (chainTracker < chainAMount)
        {
            if (randomSlot)
            {
                gameObject.SetActive(true);
                transform.parent = randomSlot.transform;
                transform.position = randomSlot.transform.position;
            }

            chainTracker++;
            // chainTracker was just incremented, so step 1 pays puntenLijst[0]. The list needs at
            // least chainAMount entries.
            var punten = puntenLijst[chainTracker-1];
            
            var visualBeet = Instantiate(visualBeetPrefab, offsetForVisual, Quaternion.identity);
            visualBeet.transform.DORotate(new Vector3(0,1800,0), 0.8f, RotateMode.WorldAxisAdd);
            Sequence visualDmg = DOTween.Sequence();
            visualDmg.Append(visualBeet.transform.DOLocalMoveY(2,0.6f));
            visualDmg.Append(visualBeet.transform.DOScale(Vector3.one * 1.5f, 0.3f));
            visualDmg.OnComplete(() =>
            {
                // Pays this step's score, taken when the step starts.
                ScoreManager.Instance.AddScore(punten);
                Destroy(visualBeet);
            });
            visualDmg.Play();
            
            // A step restarts the lifetime, so beatsUntilDie counts beats since the last touch.
            beatsAlive = 0;
            // Pitch climbs on every step and is not reset here. For example, starting at 1 with
            // pitchUp 0.1, the third step reaches 1.3.
            GetComponent<AudioSource>().pitch += pitchUp;
            GetComponent<AudioSource>().Play();
        }
        else
        {
            // The completion sounds go through the ticker's AudioSource, so they keep playing
            // after this object is destroyed.
            var ticker = FindObjectOfType<MyTicker>();
            var audio = ticker.GetComponent<AudioSource>();
            
            audio.PlayOneShot(completeClip);
            audio.PlayOneShot(GetComponent<AudioSource>().clip);
            
            gameObject.SetActive(false);
            
            Destroy(gameObject);
        }
    }

    void Beat()
    {
        beatsAlive++;
        // With beatsUntilDie 8, the eighth beat without a step destroys it.
        if(beatsAlive >= beatsUntilDie)
        {
            Destroy(gameObject);
        }
    }
}
