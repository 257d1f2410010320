/*
 * Spawns spikes from a reusable pool and chooses the lane of each next one. Partway through its
 * fade-in, each spike copies nextSpikePosition into spikePosition and calls DetermineNextSpike.
 * That picks another lane and spawns there, so spikes chain one after another until the game ends.
 * SetUp resets the lane state to the middle.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;


public class SpikeController : MonoBehaviour
{
    public GameObject spike;
    private GameObject go;
    public static SpikeController Instance { get; set; }
    List<GameObject> spikeList = new List<GameObject>();

    public int spikePosition, nextSpikePosition, prevSpikePosition;
    private int spikeNext;
    public float spikeUpSpeed;
    public float waitTime;
    public float disappearanceTime;
    public float appearanceTime;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        SetUp();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SpawnSpike(int nextSpikePosition)
    {
        if (GameController.Instance.isGameOver == false && GameController.Instance.isGameStart == true)
        {
            // Reuses the first inactive pooled spike; a new one is created as a child only when
            // all are in use.
            go = spikeList.Find(a => a.activeSelf == false);
            if (go == null)
            {
                go = Instantiate(spike, transform);
                spikeList.Add(go);
            }

            // A zero-length tween clears any rotation on a reused object.
            go.transform.DORotate(new Vector3(0, 0, 0), 0f);

            go.SetActive(true);
            if (nextSpikePosition == 1)
                go.transform.position = new Vector3(-1.5f,-1f,1f);
            else if(nextSpikePosition == 2)
                go.transform.position = new Vector3(0f, -1f, 1f);
            else if(nextSpikePosition == 3)
                go.transform.position = new Vector3(1.5f, -1f, 1f);

            // The score counts spawns, and only spawns that pass the start and game-over check.
            ScoreManager.Instance.AddScore();
        }
    }

    // 1 - left
    // 2 - middle
    // 3 - right

    public void DetermineNextSpike()
    {
        // Never picks the current lane. Random.Range(1, 5) gives 1 to 4. A 4, one chance in four,
        // selects the lane the chain came from, and 1 to 3 selects the other. Example: a spike in
        // lane 1 after lane 2 goes back to 2 on a 4 and on to 3 otherwise. Right after SetUp both
        // fields are 2, so lane 1 is the likely pick.
        if (spikePosition == 1)
        {
            if (prevSpikePosition == 2)
            {
                nextSpikePosition = UnityEngine.Random.Range(1,5);
                if (nextSpikePosition >= 4)
                    nextSpikePosition = 2;
                else
                    nextSpikePosition = 3;
            }
            else
            {
                nextSpikePosition = UnityEngine.Random.Range(1,5);
                if (nextSpikePosition >= 4)
                    nextSpikePosition = 3;
                else
                    nextSpikePosition = 2;
            }

            // Recorded before spawning so the next decision knows where this spike was.
            prevSpikePosition = 1;
            SpawnSpike(nextSpikePosition);
        }
        else if (spikePosition == 2)
        {
            if (prevSpikePosition == 1)
            {
                nextSpikePosition = UnityEngine.Random.Range(1, 5);
                if (nextSpikePosition >= 4)
                    nextSpikePosition = 1;
                else
                    nextSpikePosition = 3;
            }
            else
            {
                nextSpikePosition = UnityEngine.Random.Range(1, 5);
                if (nextSpikePosition >= 4)
                    nextSpikePosition = 3;
                else
                    nextSpikePosition = 1;
            }

            prevSpikePosition = 2;
            SpawnSpike(nextSpikePosition);
        }
        else if (spikePosition == 3)
        {
            if (prevSpikePosition == 1)
            {
                nextSpikePosition = UnityEngine.Random.Range(1, 5);
                if (nextSpikePosition >= 4)
                    nextSpikePosition = 1;
                else
                    nextSpikePosition = 2;
            }
            else
            {
                nextSpikePosition = UnityEngine.Random.Range(1, 5);
                if (nextSpikePosition >= 4)
                    nextSpikePosition = 2;
                else
                    nextSpikePosition = 1;
            }

            prevSpikePosition = 3;
            SpawnSpike(nextSpikePosition);
        }
    }

    public void SetUp()
    {
        
        nextSpikePosition = 2;
        spikePosition = nextSpikePosition;
        prevSpikePosition = nextSpikePosition;
    }

}
