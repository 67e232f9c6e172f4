using UnityEngine;

// Tracks whether the object has collided with a floor
public class FloorObjectTracker : MonoBehaviour
{
    public PhysicsTrigger physicsTrigger;
    public bool hasHitFloor;

    private void OnCollisionEnter(Collision collision)
    {
        // Check if collision is with a floor
        if (!hasHitFloor && collision.gameObject.layer == Layers.FLOOR_INT)
        {
            hasHitFloor = true;
            if (physicsTrigger != null && physicsTrigger.lastEnteredBody != null) 
            {   
                // Credit goes to the cat whose body last entered the trigger, if any.
                Cat cat = physicsTrigger.lastEnteredBody.GetComponentInParent<Cat>();
                if (cat != null) 
                {
                cat.localPlayer.playerStats.numItemsKnockedOnFloor++;
                }
            }
        }
    }
}
