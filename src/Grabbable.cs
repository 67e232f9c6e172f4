using UnityEngine;
using Photon.Pun;

//Base class for grabbable items, tracking grab / release state and ejecting players
public class Grabbable : MonoBehaviour
{
    public Rigidbody grabbableBody; 
    public Collider[] colliders; // The attached colliders

    public Transform graphic; // Optional property if this is an item that is independent of the body (useful for editing animation state machines)

    public float grabEjectTimer; // Thid is the amount of times that the object has been grabbed. If this value if greater than 1 & the player isn't pulling the grab button, then they will get ejected from this item.
    public float ejectCooldownTimer; // This ensures that the player that got ejected doesn't immediately get eject again upon landing

    private PhotonView photonView; // Non-serializable private photon view
    public PhotonView PhotonView => photonView;

    private int defaultOwnerId;
    public int DefaultOwnerId => defaultOwnerId;

    protected bool hasBeenGrabbed; // Whether or not this item has been initiated by a player
    public bool HasBeenGrabbed => hasBeenGrabbed;

    protected bool isGrabbed; // Whether or not this item is currently being held by a player
    public bool IsGrabbed => isGrabbed;

    protected double grabbedTime; // Time the item was grabbed
    public double GrabbedTime => grabbedTime;

    protected double releasedTime; // Time the item was released

    // Keeps track of our last valid position, to prevent our object from going out of bounds
    private Vector3 lastSafePosition;

    protected virtual void Awake()
    {
        photonView = GetComponent<PhotonView>();
    }

    protected virtual void Start()
    {
        // This runs after Awake has found the PhotonView. A Grabbable without a PhotonView fails
        // here.
        defaultOwnerId = PhotonView.OwnerActorNr;
        lastSafePosition = transform.position;
    }

    protected virtual void Update()
    {
        // Ticking down the grab eject timer, which is a decaying counter of how many times the object has been grabbed
        if (grabEjectTimer > 0f)
        {
            grabEjectTimer -= Time.deltaTime;
            if (grabEjectTimer < 0f) 
            {
                grabEjectTimer = 0f;
            }
        }

        // Ticking down the grab cooldown timer, which is a safety where when a player gets ejected, it's a cooldown to ensure they don't get ejected again
        if (ejectCooldownTimer > 0f)
        {
            ejectCooldownTimer -= Time.deltaTime;
            if (ejectCooldownTimer < 0f) 
            {
                ejectCooldownTimer = 0f;
            }
        }

        // Check if our object is out of bounds, and if so, reset it back to the last position
        if (photonView.IsMine && hasBeenGrabbed && !isGrabbed)
        {
            // Only the owner checks, and only once the item has been grabbed and is loose. While
            // held, lastSafePosition is not updated. If it overlaps on release, it jumps back to
            // where it was last free before the grab, or to its Start position.
            Collider[] hitColliders = Physics.OverlapSphere(transform.position, 0.05f, LayerMask.GetMask(Layers.OUT_OF_BOUNDS, Layers.OBSTACLE));
            if (hitColliders.Length > 0)
            {
                grabbableBody.velocity = Vector3.zero;
                grabbableBody.angularVelocity = Vector3.zero;
                transform.position = lastSafePosition;
            }
            else
            {
                lastSafePosition = transform.position;
            }
        }
    }

    public virtual void SetGrabbed(double grabbedTime)
    {
        hasBeenGrabbed = true;
        isGrabbed = true;

        this.grabbedTime = grabbedTime;

        grabbableBody.velocity = Vector3.zero;
        grabbableBody.angularVelocity = Vector3.zero;
        
        // Each grab adds 1 and Update removes 1 per second. A second grab 0.5 s after the first
        // leaves 1.5.
        grabEjectTimer += 1;
        Debug.Log("Grab eject timer = " + grabEjectTimer);
    }

    public virtual void SetReleased(double releasedTime)
    {
        // hasBeenGrabbed stays true, so the bounds check keeps running after release.
        isGrabbed = false;

        this.releasedTime = releasedTime;
    }

    public void Eject()
    {
        // Ejecting clears the grab count and blocks ejection for 1 second. The impulse is 1–1.8
        // up, ±0.05 sideways and ±10 of spin about z.
        grabEjectTimer = 0;
        ejectCooldownTimer = 1f;

        // Add force to the grabbable
        Vector3 force = Vector3.up * UnityEngine.Random.Range(1f, 1.8f) + Vector3.right * UnityEngine.Random.Range(-0.05f, 0.05f);
        Vector3 torque = Vector3.forward * UnityEngine.Random.Range(-10f, 10f);

        grabbableBody.AddForce(force, ForceMode.Impulse);
        grabbableBody.AddTorque(torque, ForceMode.Impulse);
    }
}
