using System;
using UnityEngine;
using Random = UnityEngine.Random;

//Unused class for spinning an object
public class RandomRotation : MonoBehaviour
{
    /// <summary>
    /// Start and Update are empty, so this component has no effect.
    /// </summary>
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
