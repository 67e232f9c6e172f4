/*
 * Keeps a bird's state among idle, hunting and exited, and looks up the scene's Fish at Start.
 */
using UnityEngine;

public class Bird : MonoBehaviour
{
    private Rigidbody rigidbody;
    private Fish fish;
    private BirdState currentState;
    private enum BirdState
    {
        Idle,
        HuntingFish,
        Exited
    }
    void Start()
    {
        fish = GameObject.FindObjectOfType<Fish>();
    }
}
