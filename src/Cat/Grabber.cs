using DG.Tweening;
using Photon.Pun;
using UnityEngine;

/// <summary>
/// Auto-grabs the first grabbable in reach. The owner detects the grab, and Grab runs on every
/// client through the RPC.
/// </summary>
public class Grabber : MonoBehaviour
{
	public Transform grabAnchor;
	public float grabRadius;
	public Grabbable GrabbedObject { get; private set; }

	private IGrabber[] iGrabbers;
	/// <summary>
	/// Blocks further detection until Grab arrives, so at most one grab request is in flight.
	/// </summary>
	private bool isWaitingForGrabRPC;
	private float grabCooldown;
	private ConfigurableJoint grabbedObjectJoint;
	private Cat parentCat;

	private void Awake()
	{
		parentCat = GetComponentInParent<Cat>();
	}

	private void Start()
	{
		iGrabbers = GetComponentsInChildren<IGrabber>();
	}

	private void Update()
	{
		if (parentCat.PhotonView.IsMine)
		{
			if (!isWaitingForGrabRPC)
			{
				if (grabCooldown > 0)
				{
					grabCooldown -= Time.deltaTime;
				}
				else
				{
					DetectAndAutoGrab();
				}
			}
		}
	}

	private void DetectAndAutoGrab()
	{
		if (GrabbedObject == null)
		{
			var overlapping = Physics.OverlapSphere(grabAnchor.position, grabRadius);
			for (int i = 0; i < overlapping.Length; i++)
			{
				// NOTE: Closest selection doesn't play as good as simple first registered selection
				// Doing line casts stops sticking through objects, but it doesnt have to because objects are being grabbed and ejected from the other side of the colliding wall
				if (!Physics.Linecast(overlapping[i].transform.position, grabAnchor.position, LayerMask.GetMask("Wall")))
				{
					var grabbable = overlapping[i].GetComponentInParent<Grabbable>();
					// Objects already held, or still on eject cooldown, are skipped.
					if (grabbable != null && !grabbable.IsGrabbed && grabbable.ejectCooldownTimer <= 0)
					{
						isWaitingForGrabRPC = true;
						if (PhotonNetwork.OfflineMode)
						{
							Grab(grabbable, Time.time);
						}
						else
						{
							parentCat.PhotonView.RPC("Grab", RpcTarget.AllViaServer, grabbable.PhotonView.ViewID);
						}

						break;
					}
				}
			}
		}
	}

	public void Grab(Grabbable grabbableToGrab, double grabbedTime)
	{
		Debug.Log($"{GameManager.GetPhotonTimeStampDebug()}{gameObject.name} Grab() called{grabbableToGrab.name}, grabbedTime = {grabbedTime}");
		isWaitingForGrabRPC = false;
		// Another cat's grab may have arrived first since this request was sent. The later one is
		// dropped here.
		if (grabbableToGrab.IsGrabbed)
		{
			Debug.Log("Grabbable already grabbed");
			return;
		}
		
		// If the fish keeps being flung off, eject it now
		if (grabbableToGrab.ejectCooldownTimer <= 0)
		{
			// Counts up by one per grab made outside the eject cooldown. From zero, the third such
			// grab reaches 3 ≥ 2.5 and ejects instead of holding.
			grabbableToGrab.grabEjectTimer++;
			if (grabbableToGrab.grabEjectTimer >= 2.5f)
			{
				Debug.Log("Fish grabbed too many times, ejecting!!!");
				grabbableToGrab.Eject();
				return;
			}
		}

		GrabbedObject = grabbableToGrab;
		CreateGrabbedObjectJoint(GrabbedObject);
		GrabbedObject.SetGrabbed(grabbedTime);

 		for (int i = 0; i < iGrabbers.Length; i++)
 		{
 			iGrabbers[i].OnGrabbed(GrabbedObject);
 		}

		// Ownership transfer needs to be here to sync the position of the grabbed fish properly
		// By default, a scene object is always owned by the Master Client in case the creator of the object leaves the game.
		GrabbedObject.PhotonView.TransferOwnership(parentCat.PhotonView.OwnerActorNr);
	}

	public void ReleaseGrabbedObject(double releasedTime)
	{
		// This is currently used to release the fish from other players cats, which is ugly as sin
		if (GrabbedObject != null)
		{
			Debug.Log($"{GameManager.GetPhotonTimeStampDebug()}{gameObject.name} ReleaseGrabbedObject() called {GrabbedObject.name}, releasedTime = {releasedTime}");

			Destroy(grabbedObjectJoint);

			GrabbedObject.SetReleased(releasedTime);
			// 0.3 s pause before auto-grab runs again, so the object just dropped isn't taken
			// straight back.
			grabCooldown = 0.3f;

			for (int i = 0; i < iGrabbers.Length; i++)
			{
				iGrabbers[i].OnReleased(GrabbedObject);
			}

			// Return ownership back to the grabbable's default owner
			GrabbedObject.PhotonView.TransferOwnership(GrabbedObject.DefaultOwnerId);

			// Cleared last so the listeners and the ownership transfer still see the released
			// object.
			GrabbedObject = null;
		}
	}

	private void CreateGrabbedObjectJoint(Grabbable grabbedObject)
	{
		// Grabbables affect rigidbodies, where they collide into the rigidbody children tied to the fish's joint
		// Escpecially since the grab anchor is not at the center of the object
		// When this happens it applies twisting forces to the fish and causes it to stabalize sideways
		// So, we'll move the fish into position when we first attach
		grabbedObject.transform.position = grabAnchor.position;

		grabbedObjectJoint = grabAnchor.gameObject.AddComponent<ConfigurableJoint>();
		grabbedObjectJoint.connectedBody = grabbedObject.grabbableBody;
		grabbedObjectJoint.xMotion = ConfigurableJointMotion.Locked;
		grabbedObjectJoint.yMotion = ConfigurableJointMotion.Locked;
		grabbedObjectJoint.zMotion = ConfigurableJointMotion.Locked;
		grabbedObjectJoint.angularXMotion = ConfigurableJointMotion.Locked;
		grabbedObjectJoint.angularYMotion = ConfigurableJointMotion.Locked;
		// Position is held at the anchor while the fish can still swing about z.
		grabbedObjectJoint.angularZMotion = ConfigurableJointMotion.Free;
	}

	public void HideGrabbedObject()
	{
		if (GrabbedObject != null)
		{
			// Only hides the object. Releasing it does not re-enable these renderers.
			foreach (var renderer in GrabbedObject.GetComponentsInChildren<Renderer>())
			{
				renderer.enabled = false;
			}
		}
	}

	void OnDrawGizmosSelected()
	{
		if (grabAnchor != null)
		{
			Gizmos.color = Color.cyan;
			Gizmos.DrawWireSphere(grabAnchor.position, grabRadius);
		}
	}
}
