/*
 * Pushes any cat this rigidbody collides with, using this body's own velocity scaled by
 * velocityMultiplier plus an upward boost, and draws the push as a debug ray for three seconds.
 */
using UnityEngine;

public class PushCatOnCollision : MonoBehaviour
{
    public float velocityMultiplier = 1f;
    public float extraUpwardsForce;


    private Rigidbody rigidbody;


    private void Awake()
    {
        rigidbody = GetComponent<Rigidbody>();
    }

    private void OnCollisionEnter(Collision collision)
	{
        // GetComponentInParent finds the cat from any of its child colliders.
        Cat cat = collision.collider.GetComponentInParent<Cat>();
        if(cat != null)
        {
            Vector3 pushForce = rigidbody.velocity * velocityMultiplier;
            pushForce += Vector3.up * extraUpwardsForce;
            cat.Push(pushForce);
            Debug.DrawRay(collision.contacts[0].point, pushForce, Color.magenta, 3f);
        }
    }
}
