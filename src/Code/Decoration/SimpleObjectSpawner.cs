/*
 * Instantiates a prefab at this transform after an initial delay and then every spawnInterval
 * seconds, stopping after numSpawns spawns, or never when numSpawns is 0.
 */
using UnityEngine;

public class SimpleObjectSpawner : MonoBehaviour
{
    public GameObject prefab;
    public float initalDelay;
    public float spawnInterval;
    public int numSpawns;

    private float spawnTimer;
    private int numSpawnsRemaining;
    private bool infiniteSpawns;


    private void Awake()
    {
        numSpawnsRemaining = numSpawns;
        infiniteSpawns = numSpawns == 0;
    }

    private void Start()
	{
        // A negative start makes the first spawn wait initalDelay seconds.
        spawnTimer = -initalDelay;
	}

    private void Update()
    {
        spawnTimer += Time.deltaTime;
        if(spawnTimer >= 0)
        {
            // Subtracting keeps leftover time; e.g. delay 2, interval 1: spawn when the timer
            // reaches 0, then it drops to about -1 and the next spawn comes a second later. At
            // most one spawn happens per frame.
            spawnTimer -= spawnInterval;
            Instantiate(prefab, transform.position, transform.rotation);

            if(!infiniteSpawns)
            {
                numSpawnsRemaining--;
                if(numSpawnsRemaining == 0)
                {
                    enabled = false;
                }
            }
        }
    }
}
