/*
 * Drives one networked cat player made of a physics body, a head and four feet. Only the owning
 * client moves it: FixedUpdate turns moveInput into body force while stepping one foot at a time,
 * and Jump breaks every foot joint before an impulse scaled by the best surface under a foot. RPCs
 * carry setup, grabbing, foot joints, freezing, sounds, restart votes and victory scoring to the
 * other copies of the cat. OnPhotonSerializeView sends the owner's near-surface flag so that
 * remote copies splay or straighten their feet the same way. SetFlipDirection builds the feet list
 * and chooses the head, so it has to run before any method that walks the feet.
 */
using Photon.Pun;
using UnityEngine;
using System.Collections.Generic;

public class Cat : MonoBehaviour, IPunObservable, IGrabber
{
    public string displayName;
    public LocalPlayer localPlayer;

    [Header("Physics")]
    public Rigidbody head, body;
    public Surface headSurface, bodySurface;
    public float maxVelocity;
    public float surfaceDetectRadius;
    public float bodyMoveForce;
    public Foot frontRightFoot, backRightFoot, frontLeftFoot, backLeftFoot;
    public float footCycleInterval;
    public float jumpForce;
    /// <summary>
    /// Movement input set from outside; FixedUpdate ignores it below a magnitude of 0.1, and while
    /// the body is frozen it pushes the head instead.
    /// </summary>
    public Vector2 moveInput;
    [Header("Flipping Direction")]
	public GameObject rightHead;
    public Transform rightHeadGrabAnchor;
    public GameObject leftHead;
    public Transform leftHeadGrabAnchor;
    public SpriteRenderer bodySprite;
    /// <summary>
    /// Local position of the body sprite while the cat faces left; facing right uses zero.
    /// </summary>
    public Vector3 bodySpriteFlippedOffset;
    [Header("Sounds")]
    public SoundPlayer jumpSoundPlayer;
    public SoundPlayer pickupFishSoundPlayer;
    public SoundPlayer lostFishSoundPlayer;
    public SoundPlayer fabricSurfaceSoundPlayer;
    public SoundPlayer carpetSurfaceSoundPlayer;
    public SoundPlayer woodSurfaceSoundPlayer;
	
    [HideInInspector]
    public bool hasVotedToRestartLevel;
    [HideInInspector]
    public bool muteJumpSound;
    [HideInInspector]
    public bool muteLoseFishSound;

    private PhotonView photonView;
    public PhotonView PhotonView { get { return photonView; } }
    private PlayerInput playerInput;
    /// <summary>
    /// Seconds left during which the feet stay non-sticky; only the owner's Update counts it down.
    /// </summary>
    private float preventStickingTimer;
    private Grabber grabber;
    public Grabber Grabber { get { return grabber; } }
    private float outOfScreenTimer;
    /// <summary>
    /// True between the FreezeBody and UnfreezeBody RPCs, while the body is kinematic.
    /// </summary>
    private bool isBodyFrozen;

    /// <summary>
    /// Index into feet of the foot that was started last; it is incremented before use, so the
    /// first step moves feet[1].
    /// </summary>
    private int movingFootIndex;
    private float footCycleTimer;
    /// <summary>
    /// Walking order of the feet, rebuilt by each SetFlipDirection call.
    /// </summary>
    private List<Foot> feet;

    public virtual bool CanJump
    {
        get
        {
            // One foot on a surface is enough to jump; in liquid, two feet are needed.
            return GetNumFeetOnSurfaces() >= 1 || GetNumFeetInLiquidVolumes() >= 2;
        }
    }

    public bool HasFish
    {
        get
        {
            return grabber.GrabbedObject != null && grabber.GrabbedObject is Fish;
        }
    }

    private Fish fish;

    void Awake()
    {
        photonView = GetComponent<PhotonView>();
        playerInput = GetComponent<PlayerInput>();
        grabber = GetComponent<Grabber>();
        
        // Grabber is fetched first because SetFlipDirection writes its grab anchor; running it
        // here gives Update and FixedUpdate a feet list before any Setup RPC arrives.
        SetFlipDirection(1);
    }

    void Start()
    {
        fish = GameObject.FindObjectOfType<Fish>();
    }

    [PunRPC]
    public void Setup(int playerNumber, string catName, Vector3 colorData, int flipDirection)
    {
        // Colour arrives as RGB in a Vector3, and alpha is forced to 1.
        Color playerColor = new Color(colorData.x, colorData.y, colorData.z, 1f);

        this.localPlayer.playerNumber = playerNumber;
        this.localPlayer.playerColor = playerColor;
        this.displayName = catName;
        gameObject.name = catName;
        // The mine/other prefix on the object name is added only online; offline the name stays
        // the bare cat name.
        if (!PhotonNetwork.OfflineMode)
        {
            if (photonView.IsMine)
            {
                gameObject.name = "[MY CAT] " + catName;
            }
            else
            {
                gameObject.name = "[OTHER CAT] " + catName;
            }
        }
        SetColor(playerColor);
        SetFlipDirection(flipDirection);
    }

    /// <summary>
    /// Only 1 (right) and -1 (left) are handled; any other value hides both heads, leaves feet
    /// empty so the cat cannot walk or jump, and keeps the previous head and grab anchor.
    /// </summary>
    public void SetFlipDirection(int direction)
    {
        rightHead.SetActive(direction == 1);
        leftHead.SetActive(direction == -1);

        bodySprite.flipX = direction == -1;
        bodySprite.transform.localPosition = direction == 1 ? Vector3.zero : bodySpriteFlippedOffset;
        this.feet = new List<Foot>();
        if (direction == 1)
        {
            // Order front-right, back-left, front-left, back-right alternates diagonal pairs as
            // movingFootIndex walks the list; the left-facing order below mirrors it.
            this.feet.Add(this.frontRightFoot);
            this.feet.Add(this.backLeftFoot);
            this.feet.Add(this.frontLeftFoot);
            this.feet.Add(this.backRightFoot);

            head = rightHead.GetComponent<Rigidbody>();
            headSurface = rightHead.GetComponent<Surface>();
			grabber.grabAnchor = rightHeadGrabAnchor;
        }
        else if (direction == -1)
        {
            this.feet.Add(this.backLeftFoot);
            this.feet.Add(this.frontRightFoot);
            this.feet.Add(this.backRightFoot);
            this.feet.Add(this.frontLeftFoot);

            head = leftHead.GetComponent<Rigidbody>();
            headSurface = leftHead.GetComponent<Surface>();
			grabber.grabAnchor = leftHeadGrabAnchor;
        }
    }

    public void SetColor(Color color)
    {
        // Passing true also reaches inactive children, such as the hidden head, so both heads keep
        // the player colour after a flip.
        foreach (SpriteRenderer spriteRenderer in GetComponentsInChildren<SpriteRenderer>(true))
        {
            if (spriteRenderer.gameObject.tag.Equals("PlayerColorSprite"))
            {
                spriteRenderer.color = color;
            }
        }
    }

    /// <summary>
    /// Update turns stickiness back on once the timer falls through zero, and only on the owner; a
    /// duration of zero or less leaves the feet non-sticky until something else restores them.
    /// </summary>
    public void PreventSticking(float duration)
    {
        preventStickingTimer = duration;

        backLeftFoot.SetIsSticky(false);
        backRightFoot.SetIsSticky(false);
        frontLeftFoot.SetIsSticky(false);
        frontRightFoot.SetIsSticky(false);
    }

    void Update()
    {
        // Fish time and the sticking timer advance only on the owning client, so stats are not
        // counted once per client.
        if (photonView.IsMine)
        {
            if (HasFish)
            {
                localPlayer.playerStats.timeWithFish += Time.deltaTime;
            }
             
            if (preventStickingTimer > 0f)
            {
                preventStickingTimer -= Time.deltaTime;
                if (preventStickingTimer <= 0f)
                {
                    backLeftFoot.SetIsSticky(true);
                    backRightFoot.SetIsSticky(true);
                    frontLeftFoot.SetIsSticky(true);
                    frontRightFoot.SetIsSticky(true);
                }
            }
        }

        // Editor-only debug: the master client holding 1 slows time to 0.05 and releasing restores
        // 1, sent buffered so that clients joining later also get the latest scale.
        if (Application.isEditor)
        {
            if (PhotonNetwork.IsMasterClient)
            {
                // Slow-mo (debug)
                if (Input.GetKeyDown(KeyCode.Alpha1))
                {
                    photonView.RPC("SetTimeScale", RpcTarget.AllBuffered, 0.05f);
                }
                if (Input.GetKeyUp(KeyCode.Alpha1))
                {
                    photonView.RPC("SetTimeScale", RpcTarget.AllBuffered, 1f);
                }
            }
        }
    }

    void FixedUpdate()
    {
        if (photonView.IsMine)
        {
            // Computed once per step, then reused for both the walking check and the foot splay.
            bool isCloseToSurface = IsCloseToSurface();

            // Move body
            if (moveInput.magnitude >= 0.1f && feet.Count > 0)
            {
                // Movement needs support: either something nearby from the overlap check or at
                // least one planted foot; in mid-air the input does nothing.
                if (isCloseToSurface || GetNumFeetOnSurfaces() >= 1)
                {
                    footCycleTimer += Time.deltaTime;
                    // Example: with footCycleInterval 0.2 and a fixed step of 0.02, a new foot
                    // starts moving every 10 physics steps, cycling 1, 2, 3, 0, 1 and so on.
                    if (footCycleTimer >= footCycleInterval)
                    {
                        footCycleTimer = 0f;
                        movingFootIndex++;
                        if (movingFootIndex == feet.Count)
                        {
                            movingFootIndex = 0;
                        }

                        // The foot gets only the unit direction; body force below keeps the
                        // input's magnitude.
                        Vector3 footDirection = new Vector3(moveInput.x, moveInput.y, 0f).normalized;
                        feet[movingFootIndex].StartFootMovement(footDirection);
                    }

                    // Body force is applied on every step that has support, not just on steps
                    // where a foot starts moving.
                    body.AddForce(new Vector3(moveInput.x, moveInput.y, 0f) * bodyMoveForce);
                }
            }

            // Release feet if not close to floor
            if (!isCloseToSurface)
            {
                // Away from any surface each foot joint targets its splay angle; near one they
                // return to identity so the feet can plant.
                for (int i = 0; i < feet.Count; i++)
                {
                    feet[i].bodyJoint.targetRotation = Quaternion.Euler(0f, 0f, feet[i].splayRotation);
                }
            }
            else
            {
                for (int i = 0; i < feet.Count; i++)
                {
                    feet[i].bodyJoint.targetRotation = Quaternion.identity;
                }
            }
            // Caps speed without changing direction: a velocity of length 12 with maxVelocity 8 is
            // scaled down to length 8.
            body.velocity = Vector3.ClampMagnitude(body.velocity, maxVelocity);
            
            if (isBodyFrozen)
            {
                // The kinematic body ignores forces, so input moves the head instead, at a fixed
                // factor of 15.
                head.AddForce(moveInput * 15f);
            }
        }
    }
	
	[PunRPC]
	public void Grab(int photonViewId, PhotonMessageInfo info)
	{
		// Resolves the sender's view id to its Grabbable and passes the sender's server timestamp
		// on to the grabber.
		PhotonView grabbedObjectView = PhotonView.Find(photonViewId);
		Grabbable grabbedObject = grabbedObjectView.GetComponent<Grabbable>();

		grabber.Grab(grabbedObject, info.SentServerTime);
	}

	[PunRPC]
	public void ReleaseGrabbedObject(PhotonMessageInfo info)
	{
		grabber.ReleaseGrabbedObject(info.SentServerTime);
	}

    [PunRPC]
    public void VoteToRestartLevel()
    {
        hasVotedToRestartLevel = true;
        
        InGameUI.Instance.restartInstructionText.text = "A player has voted to restart the level" + "\n" + "Press R to restart";
        InGameUI.Instance.restartInstructionText.gameObject.SetActive(true);

        // isRestartingLevel stops later votes from starting a second reload once one has begun.
        if (!isRestartingLevel)
        {
            if (PhotonNetwork.IsMasterClient)
            {
                Cat[] cats = GameObject.FindObjectsOfType<Cat>();
                List<Cat> catsVotedToRestart = new List<Cat>(cats).FindAll(c => c.hasVotedToRestartLevel);

                // Example: with three cats and two votes, the count is 2 and the scene reloads;
                // one vote alone only shows the prompt.
                if (catsVotedToRestart.Count >= 2)
                {
                    isRestartingLevel = true;
                    GameManager.Instance.ReloadCurrentScene();
                }
            }
        }
    }

    [PunRPC]
    public void ReloadLevelRPC(string levelName)
    {
        PhotonNetwork.LoadLevel(levelName);
    }

    private bool isRestartingLevel;

    public void Push(Vector3 pushForce)
    {
        // Joints break for 0.2 before the impulse so planted feet do not hold the body in place.
        for (int i = 0; i < feet.Count; i++)
        {
            feet[i].BreakSurfaceJoint(0.2f);
        }
        
        body.AddForce(pushForce, ForceMode.Impulse);
    }

    int GetNumFeetOnSurfaces()
    {
        int num = 0;
        for (int i = 0; i < feet.Count; i++)
        {
            if (feet[i].IsFootOnSurface)
            {
                num++;
            }
        }
        return num;
    }

    int GetNumFeetInLiquidVolumes()
    {
        int num = 0;
        for (int i = 0; i < feet.Count; i++)
        {
            if (feet[i].IsFootInLiquidVolume())
            {
                num++;
            }
        }
        return num;
    }

    bool IsCloseToSurface()
    {
        // Overlap sphere around the body with surfaceDetectRadius, the same sphere
        // OnDrawGizmosSelected draws.
        Collider[] overlappingObjects = Physics.OverlapSphere(body.transform.position, surfaceDetectRadius);
        for (int i = 0; i < overlappingObjects.Length; i++)
        {
            Surface foundSurface = overlappingObjects[i].GetComponent<Surface>();
            // The cat's own head and body surfaces are skipped so the cat does not count itself as
            // ground; any collider under a LiquidVolume also counts as close.
            if (foundSurface != null && foundSurface != headSurface && foundSurface != bodySurface)
            {
                return true;
            }
            else if (overlappingObjects[i].GetComponentInParent<LiquidVolume>() != null)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsAnyFootOnSurface(Surface surface)
    {
        for (int i = 0; i < feet.Count; i++)
        {
            // Compares by reference against the surface each foot currently stands on.
            if (feet[i].CurrentSurface == surface)
            {
                return true;
            }
        }
        return false;
    }

    public void PlaySurfaceFootstepSound(SurfaceMaterialType surfaceMaterialType)
    {
        // Material types other than carpet, fabric and wood play no footstep sound.
        switch (surfaceMaterialType)
        {
            case SurfaceMaterialType.Carpet:
                carpetSurfaceSoundPlayer.PlaySound(transform.position);
                break;
            case SurfaceMaterialType.Fabric:
                fabricSurfaceSoundPlayer.PlaySound(transform.position);
                break;
            case SurfaceMaterialType.Wood:
                woodSurfaceSoundPlayer.PlaySound(transform.position);
                break;
            default:
                break;
        }
    }

    public void Jump(Vector3 direction)
    {
        if (CanJump)
        {
            GameObject footRemoveEffectPrefab = null;
            Vector3 footPosition = Vector3.zero;
            // Starts at 1, so only a surface with a multiplier above 1 raises the force and sets
            // the effect; feet on 1.5 and 2 give 2 at that foot's position, while surfaces at 1 or
            // below, or liquid alone, keep 1 with no effect.
            float surfaceJumpForceMultiplier = 1f;

            for (int i = 0; i < feet.Count; i++)
            {
                if (feet[i].IsFootOnSurface && feet[i].CurrentSurface.jumpForceMultiplier > surfaceJumpForceMultiplier)
                {
                    surfaceJumpForceMultiplier = feet[i].CurrentSurface.jumpForceMultiplier;
                    footRemoveEffectPrefab = feet[i].CurrentSurface.footRemoveEffectPrefab;
                    footPosition = feet[i].transform.position;
                }
            }
            
            if (footRemoveEffectPrefab != null)
            {
                GameObject footRemoveEffectInstance = GameObject.Instantiate(footRemoveEffectPrefab, footPosition, Quaternion.identity);
                // The spawned effect is removed after 5 seconds.
                Destroy(footRemoveEffectInstance, 5f);
            }

            // Every foot joint breaks for 0.2 before the impulse; otherwise planted feet would
            // hold the body down.
            for (int i = 0; i < feet.Count; i++)
            {
                feet[i].BreakSurfaceJoint(0.2f);
            }

            body.AddForce(direction * jumpForce * surfaceJumpForceMultiplier, ForceMode.Impulse);

            if (!muteJumpSound)
            {
                // Offline the sound plays locally; online an RPC to All plays it on every client,
                // the sender included.
                if (PhotonNetwork.OfflineMode)
                {
                    jumpSoundPlayer.PlaySound(transform.position);
                }
                else
                {
                    photonView.RPC("PlayJumpSound", RpcTarget.All);
                }
            }
        }
    }

    public void OnGrabbed(Grabbable grabbedObject)
    {
        // Only fish trigger the pickup sound, the vibration and the grab count.
        if (grabbedObject is Fish)
        {
            pickupFishSoundPlayer.PlaySound(transform.position);
            playerInput.Vibrate(0.15f, 0.75f);
            localPlayer.playerStats.numTimesFishGrabbed++;
        }
    }

    public void OnReleased(Grabbable releasedObject)
    {}

    [PunRPC]
    public void FreezeBody()
    {
        // Kinematic stops physics from moving the body; FixedUpdate then steers the head.
        body.isKinematic = true;
        isBodyFrozen = true;
    }

    [PunRPC]
    public void UnfreezeBody()
    {
        body.isKinematic = false;
        isBodyFrozen = false;
    }

    [PunRPC]
    public void PlayJumpSound()
    {
        jumpSoundPlayer.PlaySound(transform.position);
    }

    [PunRPC]
    public void SetTimeScale(float timeScale)
    {
        Time.timeScale = timeScale;
    }

    [PunRPC]
    public void TriggerLevelVictory()
    {
        // HasRoundEnded means only the first call in a round acts on this client; later wins in
        // the same round are ignored.
        if (!LevelManager.Instance.HasRoundEnded)
        {
            LevelManager.Instance.EndRound();
            grabber.HideGrabbedObject();

            // The round ends and the held object is hidden, then a vibration plays and the camera
            // zooms on this cat's head.
            playerInput.Vibrate(1.5f, 1.5f);

            CameraController cameraController = GameObject.FindObjectOfType<CameraController>();
            cameraController.zoomTarget = head.transform;

            InGameUI.Instance.ShowVictoryText(this);

            // Offline, points go straight into local stats; online, only the cat's owner reports
            // through GameManager, so each win is scored once. A lucky fish round gives 2 points
            // instead of 1.
            if (PhotonNetwork.OfflineMode)
            {
                if (LevelManager.Instance.IsLuckyFishRound)
                {
                    localPlayer.playerStats.hasWonLuckyFish = true;
                    localPlayer.playerStats.score += 2;
                }
                else
                {
                    localPlayer.playerStats.score += 1;
                }
            }
            else
            {
                if (photonView.IsMine)
                {
                    if (LevelManager.Instance.IsLuckyFishRound)
                    {
                        GameManager.Instance.SetHasPlayerWonLuckyFish(PhotonNetwork.LocalPlayer, true);
                        GameManager.Instance.IncrementPlayerScore(PhotonNetwork.LocalPlayer, 2);
                    }
                    else
                    {
                        GameManager.Instance.IncrementPlayerScore(PhotonNetwork.LocalPlayer, 1);
                    }
                }
            }
        }
    }

    [PunRPC]
    public void CreateNetworkFootJoint(string footName, Vector3 connectedPosition, string connectedBodyName, int connectedBodyPhotonViewId, Vector3 connectedAnchorPosition, Vector3 footRotation, int surfaceMaterialType)
    {
        PlaySurfaceFootstepSound((SurfaceMaterialType)surfaceMaterialType);

        Foot foot = feet.Find(f => f.gameObject.name.Equals(footName));

        foot.transform.rotation = Quaternion.Euler(footRotation);

        Debug.DrawLine(foot.transform.position, connectedPosition, Color.magenta, 3f, false);

        // An empty body name means the foot was attached with no rigidbody, so a null body is
        // passed.
        if (!string.IsNullOrEmpty(connectedBodyName))
        {
            Collider[] overlappingObjects = Physics.OverlapSphere(connectedPosition, 2f);
            for (int i = 0; i < overlappingObjects.Length; i++)
            {
                Rigidbody connectedBody = overlappingObjects[i].GetComponentInParent<Rigidbody>();
                if (connectedBody != null && connectedBody.gameObject.name.Equals(connectedBodyName))
                {
                    PhotonView pv = connectedBody.GetComponentInParent<PhotonView>();
                    if (pv != null && pv.ViewID == connectedBodyPhotonViewId)
                    {
                        foot.CreateNetworkFootJoint(connectedBody, connectedAnchorPosition);
                        return;
                    }
                }
            }
            
            // Reached only when no candidate matched; the foot is left without a joint.
            Debug.LogError("Couldn't find the connected body, so no network foot joint was created");
        }
        else
        {
            foot.CreateNetworkFootJoint(null, connectedAnchorPosition);
        }
    }

    [PunRPC]
    public void BreakNetworkFootJoint(string footName)
    {
        // Looks up the foot by its object name, as CreateNetworkFootJoint does.
        Foot foot = feet.Find(f => f.gameObject.name.Equals(footName));
        foot.BreakNetworkFootJoint();
    }
    
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The stream carries a single bool: the owner's near-surface flag, computed fresh when
        // written.
        if (stream.IsWriting)
        {
            stream.SendNext(IsCloseToSurface());
        }
        else
        {
            // Remote copies apply the same foot splay the owner's FixedUpdate applies, because
            // they do not run that physics themselves.
            if (!PhotonView.IsMine)
            {
                bool isCloseToSurface = (bool)stream.ReceiveNext();
                if (!isCloseToSurface)
                {
                    // Release feet if not close to floor
                    for (int i = 0; i < feet.Count; i++)
                    {
                        feet[i].bodyJoint.targetRotation = Quaternion.Euler(0f, 0f, feet[i].splayRotation);
                    }
                }
                else
                {
                    for (int i = 0; i < feet.Count; i++)
                    {
                        feet[i].bodyJoint.targetRotation = Quaternion.identity;
                    }
                }
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        // Draws the surface detection radius around the body in the editor while the cat is
        // selected.
        if (body != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(body.transform.position, surfaceDetectRadius);
        }
    }
}
