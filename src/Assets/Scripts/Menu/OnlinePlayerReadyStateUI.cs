/*
 * Holds a player name label and a ready marker, and hides the marker on Start.
 */
using TMPro;
using UnityEngine;

public class OnlinePlayerReadyStateUI : MonoBehaviour
{
    public TextMeshPro playerNameText;
    public GameObject ready;


    void Start()
    {
        ready.SetActive(false);
    }
}
