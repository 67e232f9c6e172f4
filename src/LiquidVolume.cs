/*
 * While a dynamic body that uses gravity is inside this trigger, its drag is replaced with
 * dragAmount and its gravity is turned off. Leaving the trigger restores the saved drag and turns
 * gravity back on.
 */
using System.Collections.Generic;
using UnityEngine;

//Class for applying drag with a trigger - used for objects in a liqiud
public class LiquidVolume : MonoBehaviour
{
    public float dragAmount;

    private Dictionary<Rigidbody, float> rigidbodyDragLookup;

    private void Awake()
    {
        rigidbodyDragLookup = new Dictionary<Rigidbody, float>();
    }

    private void OnTriggerEnter(Collider other)
    {
        Rigidbody entranceRigidbody = other.GetComponent<Rigidbody>();
        // ContainsKey skips a body that is already inside, so a second collider entering can't
        // overwrite the saved original drag.
        if (entranceRigidbody != null && !entranceRigidbody.isKinematic && entranceRigidbody.useGravity && !rigidbodyDragLookup.ContainsKey(entranceRigidbody))
        {
            rigidbodyDragLookup.Add(entranceRigidbody, entranceRigidbody.drag);
            entranceRigidbody.drag = dragAmount;
            entranceRigidbody.useGravity = false;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        Rigidbody entranceRigidbody = other.GetComponent<Rigidbody>();
        if (entranceRigidbody != null && rigidbodyDragLookup.ContainsKey(entranceRigidbody))
        {
            entranceRigidbody.drag = rigidbodyDragLookup[entranceRigidbody];
            // Setting this to true restores the original value, because only bodies that had
            // gravity on were admitted.
            entranceRigidbody.useGravity = true;
            rigidbodyDragLookup.Remove(entranceRigidbody);
        }
    }
}
