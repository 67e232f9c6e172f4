/*
 * Lets a cat's foot stick to Surfaces and take steps. The owning client creates a fully locked
 * joint to a surface on collision and sends an RPC, so other clients build a looser joint that
 * pulls the foot in smoothly instead of position syncing. A step starts in StartFootMovement,
 * which raises the body-joint anchor and turns off the linear drive. FixedUpdate then waits
 * retractDuration, restores the anchor and pushes with a fading force for extendDuration before
 * EndFootMovement. Each physics step the owner also checks whether the foot is caught inside
 * geometry or too far from the leg, and resets it if so.
 */
using Photon.Pun;
using Smooth;
using UnityEngine;

public class Foot : MonoBehaviour
{
	public Transform legOrigin;
	public SpriteRenderer pawOverlaySprite;
	public ConfigurableJoint bodyJoint;

	public float splayRotation;

	public bool isSticky = true;

	public float anchorRaiseAmount = 0.4f;
	public float retractDuration;
	public float extendDuration;
	public float movementStrength;
	public GameObject claws;

	[HideInInspector]
	public Rigidbody rigidbody;

	[HideInInspector]
	public Collider collider;

	private Cat parentCat;
	private Vector3 defaultConnectedAnchor;
	private Vector3 raisedConnectedAnchor;
	private JointDrive defaultJointDrive;
	private JointDrive defaultJointAngularDrive;
	private Surface currentSurface;
	private ConfigurableJoint surfaceJoint;
	private bool isMoving;
	private bool hasRetracted;
	private float movementTimer;
	private Vector3 moveDirection;
	private float surfaceConnectCooldownTimer;
	private float footCatchTimer;

	// Network joint related variables
	private ConfigurableJoint networkSurfaceJoint;
	private SmoothSyncPUN2 smoothSync;
	/// <summary>
	/// Target drive values for the network joint, reached gradually in Update.
	/// </summary>
	private static float _networkFootJointPositionSpring = 3000;
	private static float _networkFootJointPositionDamper = 30;

	public Cat ParentCat => parentCat;

	public bool IsFootOnSurface => currentSurface != null;

	public ConfigurableJoint SurfaceJoint => surfaceJoint;

	public Surface CurrentSurface => currentSurface;

	private void Awake()
	{
		parentCat = GetComponentInParent<Cat>();
		rigidbody = GetComponent<Rigidbody>();
		collider = GetComponent<Collider>();
		smoothSync = GetComponent<SmoothSyncPUN2>();
		// Anchors are cached before auto-configure is turned off, so later writes to
		// connectedAnchor are kept and the raised position is simply the default lifted by
		// anchorRaiseAmount on y.
		defaultConnectedAnchor = bodyJoint.connectedAnchor;
		raisedConnectedAnchor = defaultConnectedAnchor;
		raisedConnectedAnchor.y += anchorRaiseAmount;
		bodyJoint.autoConfigureConnectedAnchor = false;
		// Saved drives are what EndFootMovement and EnableBodyJointDrives restore after setting
		// maximumForce to zero.
		defaultJointDrive = bodyJoint.xDrive;
		defaultJointAngularDrive = bodyJoint.angularYZDrive;
		// Keep feet awake at all times so that we always use full physics simulation on the rigidbody
		rigidbody.sleepThreshold = 0;
	}

	private void Update()
	{
		// For foot networking
		if (!parentCat.PhotonView.IsMine && networkSurfaceJoint != null)
		{
			JointDrive customJointDrive = networkSurfaceJoint.xDrive;
			// On non-owners the network joint starts with zero drives and climbs at twice the
			// target per second. Example: spring 0 rises by 6000 per second and reaches 3000 after
			// 0.5 s, so the foot eases onto the surface.
			customJointDrive.positionSpring = Mathf.MoveTowards(customJointDrive.positionSpring, _networkFootJointPositionSpring, _networkFootJointPositionSpring * 2 * Time.deltaTime);
			customJointDrive.positionDamper = Mathf.MoveTowards(customJointDrive.positionDamper, _networkFootJointPositionDamper, _networkFootJointPositionDamper * 2 * Time.deltaTime);
			networkSurfaceJoint.xDrive = customJointDrive;
			networkSurfaceJoint.yDrive = customJointDrive;
			networkSurfaceJoint.angularYZDrive = customJointDrive;
		}
	}

	private void FixedUpdate()
	{
		if (parentCat.PhotonView.IsMine)
		{
			if (isMoving)
			{
				if (!hasRetracted)
				{
					movementTimer += Time.fixedDeltaTime;
					if (movementTimer >= retractDuration)
					{
						// Visually retract the foot..
						bodyJoint.connectedAnchor = defaultConnectedAnchor;
						hasRetracted = true;
						movementTimer = 0;
					}
				}
				else
				{
					// The force fades linearly to zero. Example: extendDuration 0.2 and
					// movementTimer 0.1 give half of movementStrength along moveDirection.
					Vector3 movementForce = moveDirection * (1f - (movementTimer / extendDuration)) * movementStrength;
					rigidbody.AddForce(movementForce);
					movementTimer += Time.fixedDeltaTime;
					if (movementTimer >= extendDuration)
					{
						EndFootMovement();
					}
				}
			}

			if (surfaceConnectCooldownTimer > 0)
			{
				surfaceConnectCooldownTimer -= Time.fixedDeltaTime;
			}

			// Raycast between the body joint and the foot's position to see if we've caught on anything, if we have reset the foot
			// This has to be done because sometimes the foot catches between colliders and despite the low force of the foot it stays there and makes glitchy noises when it collides
			// with triangle colliders, this bugfix raycast basically just makes sure the foot never exists the bounds of the cat
			bool didHit = false;
			var hitpoint = Vector3.zero;
			var footOffset = transform.position - legOrigin.position;
			// Casts from the leg origin to the foot, covering exactly the length of the leg.
			RaycastHit[] hits = Physics.RaycastAll(new Ray(legOrigin.position, footOffset.normalized), footOffset.magnitude);
			for (int i = 0; i < hits.Length; i++)
			{
				var surface = hits[i].collider.GetComponentInParent<Surface>();
				if (surface != null && surface.disconnectFootWhenCaught)
				{
					// The cat's own head and body are skipped so the leg never counts as caught on
					// itself.
					if (surface == parentCat.headSurface || surface == parentCat.bodySurface)
					{
						continue;
					}

					var hitNormal = hits[i].normal;
					Debug.DrawRay(hits[i].point, hitNormal, Color.red);
					// A hit counts only if the leg meets the surface nearly head-on. A dot product
					// of 0.8 or more in size means within about 37 degrees of the normal, so
					// glancing contacts are ignored.
					if (Mathf.Abs(Vector3.Dot(footOffset.normalized, hitNormal)) >= 0.8f)
					{
						hitpoint = hits[i].point;
						didHit = true;
						break;
					}
				}
			}

			if (didHit)
			{
				footCatchTimer += Time.fixedDeltaTime;
				// The foot must stay caught for 0.2 s of consecutive steps. A single clear step
				// resets the timer.
				if (footCatchTimer >= 0.2f)
				{
					BreakSurfaceJoint();
					rigidbody.velocity = Vector3.zero;
					rigidbody.angularVelocity = Vector3.zero;
					rigidbody.position = hitpoint;
					// BreakSurfaceJoint set a 0.2 s cooldown. Clearing it lets the teleported foot
					// attach again at once.
					surfaceConnectCooldownTimer = 0;
					footCatchTimer = 0;
				}
			}
			else
			{
				footCatchTimer = 0;
			}

			// If the foot is 2 meters or more from the leg origin (it has clipped through many objects), reset it to safe pos
			if (Vector3.Distance(transform.position, legOrigin.position) >= 2)
			{
				ResetFootToSafePosition();
			}
		}
	}

	public void SetIsSticky(bool isSticky)
	{
		this.isSticky = isSticky;
		
		// This is needed for special cat, otherwise he won't stick to anything
		SetCurrentSurface(null);
	}

	private void OnCollisionEnter(Collision other)
	{
		if (parentCat.PhotonView.IsMine)
		{
			// A foot already on a surface ignores new contacts until its surface is cleared. Only
			// the collider's own Surface is used here, not one on a parent.
			if (!IsFootOnSurface)
			{
				var surface = other.collider.GetComponent<Surface>();
				if (surface != null)
				{
					if (surface == parentCat.headSurface || surface == parentCat.bodySurface)
					{
						return;
					}

					ConnectToSurface(surface);
				}
			}
		}
	}

	private void OnCollisionExit(Collision collision)
	{
		if (parentCat.PhotonView.IsMine)
		{
			// Sticky feet keep their surface until the joint breaks or is removed. Non-sticky feet
			// have no joint, so leaving contact is what frees them.
			if (!isSticky)
			{
				SetCurrentSurface(null);
			}
		}
	}

	/// <summary>
	/// Owner: the 0.2 s cooldown stops the foot from sticking straight back to what it was torn
	/// off, and the other clients drop their mirror joint. Non-owner: the mirror joint itself broke
	/// locally.
	/// </summary>
	private void OnJointBreak(float breakForce)
	{
		if (parentCat.PhotonView.IsMine)
		{
			surfaceConnectCooldownTimer = 0.2f;

			Destroy(surfaceJoint);
			surfaceJoint = null;
			SetCurrentSurface(null);
			
			// Break network joint
			if (!PhotonNetwork.OfflineMode)
			{
				parentCat.PhotonView.RPC("BreakNetworkFootJoint", RpcTarget.Others, new object[] { gameObject.name });
			}
		}
		else
		{
			// Break network joint
			BreakNetworkFootJoint();
		}
	}

	private void SetCurrentSurface(Surface newSurface)
	{
		currentSurface = newSurface;
		if (currentSurface != null)
		{
			// Only a real surface is notified. Clearing it tells no one.
			currentSurface.OnFootConnected(this);
		}
	}

	private void ConnectToSurface(Surface surface)
	{
		if (isSticky)
		{
			// Only allow attaching to other sticky surfaces
			if (surface.isSticky && surfaceConnectCooldownTimer <= 0 && surface != parentCat.headSurface && surface != parentCat.bodySurface)
			{
				SetCurrentSurface(surface);
				// Landing ends any step in progress, so a step can end early on contact.
				EndFootMovement();

				surfaceJoint = CreateSurfaceJoint(surface);
			
				// Network foot joint creation
				var rigidbodyName = "";
				var rigidbodyId = -1;
				// With no connected body the foot's world position is sent as the anchor, and the
				// view ID stays -1. Otherwise the joint's connected anchor and the PhotonView ID
				// above the body let other clients find the same body.
				Vector3 connectedAnchor = surfaceJoint.transform.position;
				if (surfaceJoint.connectedBody != null)
				{
					rigidbodyName = surfaceJoint.connectedBody.gameObject.name;
					connectedAnchor = surfaceJoint.connectedAnchor;
					PhotonView surfaceJointView = surfaceJoint.connectedBody.GetComponentInParent<PhotonView>();
					if (surfaceJointView != null)
					{
						rigidbodyId = surfaceJointView.ViewID;
					} 
				}
			
				// Create foot joint on other clients
				if (!PhotonNetwork.OfflineMode)
				{
					parentCat.PhotonView.RPC("CreateNetworkFootJoint", RpcTarget.Others, new object[] { gameObject.name, rigidbody.position, rigidbodyName, rigidbodyId, connectedAnchor, transform.rotation.eulerAngles, (int)surface.surfaceMaterialType});
				}

			} 
		}
		else
		{
			SetCurrentSurface(surface);
			EndFootMovement();
		}

		parentCat.PlaySurfaceFootstepSound(surface.surfaceMaterialType);

		// Touching another cat makes it drop what it holds. Offline this calls its Grabber
		// directly, online the RPC goes to all clients through the server, and this cat's clawed
		// count goes up.
		var otherCat = surface.GetComponentInParent<Cat>();
		if (otherCat != null)
		{
			if (otherCat.HasFish && !otherCat.muteLoseFishSound)
			{
				otherCat.lostFishSoundPlayer.PlaySound(otherCat.transform.position, 0f);
			}

			// Forcibly release the fish.. ew gross..
			if (PhotonNetwork.OfflineMode)
			{
				otherCat.Grabber.ReleaseGrabbedObject(Time.time);
			}
			else
			{
				otherCat.PhotonView.RPC("ReleaseGrabbedObject", RpcTarget.AllViaServer);
			}

			var thisCat = GetComponentInParent<Cat>();
			if (thisCat != null)
			{
				thisCat.localPlayer.playerStats.numCatsClawed++;
			}
		}
	}

	private ConfigurableJoint CreateSurfaceJoint(Surface surface)
	{
		var joint = gameObject.AddComponent<ConfigurableJoint>();
		// With no Rigidbody above the surface the joint has no connected body, so it pins the foot
		// to its place in the world.
		var surfaceRigidbody = surface.GetComponentInParent<Rigidbody>();
		if (surfaceRigidbody != null)
		{
			joint.connectedBody = surfaceRigidbody;
		}

		joint.xMotion = ConfigurableJointMotion.Locked;
		joint.yMotion = ConfigurableJointMotion.Locked;
		joint.zMotion = ConfigurableJointMotion.Locked;
		joint.angularXMotion = ConfigurableJointMotion.Locked;
		joint.angularYMotion = ConfigurableJointMotion.Locked;
		joint.angularZMotion = ConfigurableJointMotion.Locked;

		// Cats are easier to drag around
		if (surface.isCatSurface)
		{
			joint.breakForce = 500;
			joint.breakTorque = 500;
		}
		else
		{
			joint.breakForce = 3000;
			joint.breakTorque = 3000;
		}

		return joint;
	}

	public void CreateNetworkFootJoint(Rigidbody connectedBody, Vector3 connectedAnchorPosition)
	{
		networkSurfaceJoint = gameObject.AddComponent<ConfigurableJoint>();
		if (connectedBody != null)
			networkSurfaceJoint.connectedBody = connectedBody;
		networkSurfaceJoint.autoConfigureConnectedAnchor = false;
		networkSurfaceJoint.connectedAnchor = connectedAnchorPosition;

		// Only x, y and spin about z are free, so the mirrored foot can be pulled in by the drives
		// but stays in the z plane.
		networkSurfaceJoint.xMotion = ConfigurableJointMotion.Free;
		networkSurfaceJoint.yMotion = ConfigurableJointMotion.Free;
		networkSurfaceJoint.zMotion = ConfigurableJointMotion.Locked;
		networkSurfaceJoint.angularXMotion = ConfigurableJointMotion.Locked;
		networkSurfaceJoint.angularYMotion = ConfigurableJointMotion.Locked;
		networkSurfaceJoint.angularZMotion = ConfigurableJointMotion.Free;

		JointDrive customJointDrive = networkSurfaceJoint.xDrive;
		// Drives start at zero so the joint does not snap the foot. Update raises them on
		// non-owners.
		customJointDrive.positionSpring = 0;
		customJointDrive.positionDamper = 0;

		networkSurfaceJoint.xDrive = customJointDrive;
		networkSurfaceJoint.yDrive = customJointDrive;
		networkSurfaceJoint.angularYZDrive = customJointDrive;

		networkSurfaceJoint.breakForce = 3000;
		networkSurfaceJoint.breakTorque = 3000;

		// Position sync is paused while the joint holds the foot and is turned back on in
		// BreakNetworkFootJoint.
		smoothSync.enabled = false;
	}

	public void BreakNetworkFootJoint()
	{
		Destroy(networkSurfaceJoint);
		networkSurfaceJoint = null;

		smoothSync.enabled = true;
	}

	public void StartFootMovement(Vector3 direction)
	{
		rigidbody.WakeUp();
		// Keeping 10% of the velocity and turning off gravity lets the step force below decide the
		// motion.
		rigidbody.velocity *= 0.1f;
		rigidbody.angularVelocity *= 0.1f;
		rigidbody.useGravity = false;

		// Disable strong body joint while moving
		var customBodyJointDrive = bodyJoint.xDrive;
		// Only the linear drives lose force. The angular drive stays, so the foot keeps its
		// orientation.
		customBodyJointDrive.maximumForce = 0;
		bodyJoint.xDrive = customBodyJointDrive;
		bodyJoint.yDrive = customBodyJointDrive;

		moveDirection = direction;
		movementTimer = 0;
		hasRetracted = false;
		isMoving = true;

		// Raise the foot up by a bit more than the cat's collider, then move forward
		bodyJoint.connectedAnchor = raisedConnectedAnchor;
		
		// Uses the default 0.2 s cooldown, so a foot just lifted cannot grab the surface it left.
		BreakSurfaceJoint();

		if (claws != null)
		{
			claws.SetActive(false);
		}
	}

	public void EndFootMovement()
	{
		rigidbody.useGravity = true;
		// Only the linear drives are restored. StartFootMovement left the angular drive unchanged.
		bodyJoint.xDrive = defaultJointDrive;
		bodyJoint.yDrive = defaultJointDrive;
		
		if (claws != null)
		{
			claws.SetActive(true);
		}

		isMoving = false;
		bodyJoint.connectedAnchor = defaultConnectedAnchor;
	}


	public void BreakSurfaceJoint(float surfaceConnectCooldown = 0.2f)
	{
		// Non-sticky feet never make a joint, so this call leaves their current surface in place.
		if (surfaceJoint != null)
		{
			surfaceConnectCooldownTimer = surfaceConnectCooldown;
	
			Destroy(surfaceJoint);
			surfaceJoint = null;
			SetCurrentSurface(null);

			if (!PhotonNetwork.OfflineMode)
			{
				parentCat.PhotonView.RPC("BreakNetworkFootJoint", RpcTarget.Others, new object[] { gameObject.name });
			}
		}
	}

	[ContextMenu("Reset to safe position")]
	public void ResetFootToSafePosition()
	{
		BreakSurfaceJoint();
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		// Teleports the foot onto the leg origin with no motion left. Also reachable from the
		// context menu.
		rigidbody.position = legOrigin.position;
	}

	public bool IsFootInLiquidVolume()
	{
		// A 0.1 radius around the foot. LiquidVolume is looked up on parents too, unlike Dog's
		// check.
		var objectsUnder = Physics.OverlapSphere(transform.position, 0.1f);
		foreach (var objectUnder in objectsUnder)
		{
			var liquidVolume = objectUnder.GetComponentInParent<LiquidVolume>();
			if (liquidVolume != null)
			{
				return true;
			}
		}

		return false;
	}

	public void EnableBodyJointDrives(bool enabled)
	{
		if (enabled)
		{
			bodyJoint.xDrive = defaultJointDrive;
			bodyJoint.yDrive = defaultJointDrive;
			bodyJoint.angularYZDrive = defaultJointAngularDrive;
		}
		else
		{
			// Copies of the cached defaults with zero maximumForce, so turning drives back on
			// restores exactly the values from Awake.
			var customJointDrive = defaultJointDrive;
			customJointDrive.maximumForce = 0;
			var customJointAngularDrive = defaultJointAngularDrive;
			customJointAngularDrive.maximumForce = 0;

			bodyJoint.xDrive = customJointDrive;
			bodyJoint.yDrive = customJointDrive;
			bodyJoint.angularYZDrive = customJointAngularDrive;
		}
	}

	private void OnDrawGizmos()
	{
		if (legOrigin != null)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(legOrigin.position, 0.025f);

			if (Application.isPlaying)
			{
				// White marks the synced position, green a network joint and yellow a local
				// surface joint. The connected body is linked in blue or red.
				if (smoothSync.enabled)
				{
					Gizmos.color = Color.white;
					Debug.DrawLine(transform.position, smoothSync.getPosition());
					Gizmos.DrawWireCube(smoothSync.getPosition(), Vector3.one * 0.025f);
				}

				if (networkSurfaceJoint != null)
				{
					Gizmos.color = Color.green;
					Gizmos.DrawSphere(transform.position, 0.03f);
					if (networkSurfaceJoint.connectedBody != null)
					{
						Debug.DrawLine(transform.position, networkSurfaceJoint.connectedBody.transform.position, Color.blue, Time.deltaTime, false);
					}
				}
				else if (surfaceJoint != null)
				{
					Gizmos.color = Color.yellow;
					Gizmos.DrawSphere(transform.position, 0.03f);
					if (surfaceJoint.connectedBody != null)
					{
						Debug.DrawLine(transform.position, surfaceJoint.connectedBody.transform.position, Color.red, Time.deltaTime, false);
					}
				}
			}
		}
	}
}
