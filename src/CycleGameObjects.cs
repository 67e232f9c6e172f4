using UnityEngine;

//Cycles through an array of game objects, toggling them on and off based on an interval
//Useful for animations made up of multiple sprites
public class CycleGameObjects : MonoBehaviour
{
    public GameObject[] gameObjects;
    public float cycleInterval;

    private float cycleTimer;
    private float cycleIndex;

    private void Update()
    {
        cycleTimer += Time.deltaTime;
        if (cycleTimer >= cycleInterval)
        {
            // Subtracting keeps leftover time, so the cycle does not drift.
            cycleTimer -= cycleInterval;

            cycleIndex++;
            // Wraps after the last object. The first switch shows index 1, not 0.
            if (cycleIndex == gameObjects.Length) cycleIndex = 0;
            for (int index = 0; index < gameObjects.Length; index++)
            {
                // Exactly one object is active after each switch.
                gameObjects[index].SetActive(index == cycleIndex);
            }
        }
    }
}
