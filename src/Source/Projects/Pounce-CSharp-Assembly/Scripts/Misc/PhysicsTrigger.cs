/*
 * Pushes the parent Rigidbody along with the bodies inside this trigger. On entry it applies one
 * impulse scaled by enterForceMultiplier, which defaults to 0 and so adds nothing. Each physics
 * step it adds a force of each tracked body's velocity times stayForceMultiplier, applied at that
 * body's position, then caps its own speed. Tracked bodies live in a list that the trigger enter
 * and exit callbacks fill and drain.
 */
using System.Collections.Generic;
using UnityEngine;

public class PhysicsTrigger : MonoBehaviour
{
    public float enterForceMultiplier = 0;
    public float stayForceMultiplier = 2;
    public float maxVelocity = 5;

    public Rigidbody lastEnteredBody = null;

    Rigidbody rigidbody;
    List<Rigidbody> otherBodies;

    void Awake()
    {
        rigidbody = GetComponentInParent<Rigidbody>();
        otherBodies = new List<Rigidbody>();
    }

    void FixedUpdate()
    {
        // Clear out any empty spaces....
        for (int i = otherBodies.Count - 1; i >= 0 ; i--)
        {
            if (otherBodies[i] == null)
            {
                otherBodies.RemoveAt(i);
            }
        }

        for (int i = 0; i < otherBodies.Count; i++)
        {
            rigidbody.AddForceAtPosition(otherBodies[i].velocity * stayForceMultiplier, otherBodies[i].position);
        }

        // Caps the speed while keeping its direction: with maxVelocity 5, a velocity of length 8
        // becomes length 5.
        rigidbody.velocity = Vector3.ClampMagnitude(rigidbody.velocity, maxVelocity);
    }

    void OnTriggerEnter(Collider other)
    {
        Rigidbody otherRB = other.GetComponentInParent<Rigidbody>();
        if (otherRB != null)
        {
            // Don't track the player player torso.....
            if (otherRB.gameObject.layer != Layers.FOREGROUND_DOODAD_INT)
            {
                // Guards against adding a body twice when several of its colliders enter one after
                // another; only a first entry gets the impulse and becomes lastEnteredBody.
                if (otherBodies.Contains(otherRB) == false)
                {
                    otherBodies.Add(otherRB);

                    rigidbody.AddForceAtPosition(otherRB.velocity * enterForceMultiplier, otherRB.position, ForceMode.Impulse);

                    lastEnteredBody = otherRB;
                }
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        // A body is dropped as soon as any one of its colliders leaves.
        Rigidbody otherRB = other.GetComponentInParent<Rigidbody>();
        if (otherRB != null)
        {
            if (otherBodies.Contains(otherRB))
            {
                otherBodies.Remove(otherRB);
            }
        }
    }
}
