/*
 * Tells the physics engine to skip collisions between this object's colliders and those of
 * gameObjectToIgnore, by default once in Start. Two flags choose whether child colliders on each
 * side are included.
 */
using UnityEngine;

public class IgnoreCollider : MonoBehaviour
{
    public bool ignoreOnStart = true;

    public bool inlcudeOwnChildColliders = true;
    public bool ignoreChildColliders = true;

    public GameObject gameObjectToIgnore;

    void Start()
    {
        if (ignoreOnStart)
        {
            Ignore();
        }
    }

    public void Ignore()
    {
        Collider[] localColliders = inlcudeOwnChildColliders ? GetComponentsInChildren<Collider>() : GetComponents<Collider>();
        // gameObjectToIgnore is dereferenced here, so it must be assigned before Ignore runs.
        Collider[] colliderToIgnore = ignoreChildColliders ? gameObjectToIgnore.GetComponentsInChildren<Collider>() : gameObjectToIgnore.GetComponents<Collider>();

        // Every local collider is paired with every target collider, so 3 local and 2 target
        // colliders give 6 ignored pairs.
        for (int i = 0; i < localColliders.Length; i++)
        {
            for (int j = 0; j < colliderToIgnore.Length; j++)
            {
                Physics.IgnoreCollision(localColliders[i], colliderToIgnore[j]);
            }
        }
    }
}
