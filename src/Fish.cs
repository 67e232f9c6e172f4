/*
 * Makes a fish that sits kinematic on its pedestal until it is first grabbed. After that, on the
 * master client, it twitches with small alternating impulses whenever it lies loose and still.
 * SetGrabbed tells the parent FishPedestal, detaches the fish, turns physics on and then runs the
 * base grab logic. untouchedTimer counts the time spent loose after the first grab and is reset on
 * every grab.
 */
using UnityEngine;
using Photon.Pun;

//Fish class is a specific type of grabbable that can be caught by cats
public class Fish : Grabbable
{
    //Variables for animating the fish when not held
    public float minTwitchInterval = 0.05f;
    public float maxTwitchInterval = 0.8f;
    public float minTwitchForce = 0.1f;
    public float maxTwitchForce = 0.3f;
    public float twitchTorque = 10f;

    public SpriteRenderer spriteRenderer;
    public float untouchedTimer;

    // Private
    private float nextTwitchTime;
    private int twitchDirection;

    protected override void Start()
    {
        base.Start();
        
        // Kinematic keeps the fish fixed on the pedestal until SetGrabbed turns physics on.
        grabbableBody.isKinematic = true;
        twitchDirection = 1;
        nextTwitchTime = Time.time + Random.Range(minTwitchInterval, maxTwitchInterval);
    }

    protected override void Update()
    {
        base.Update();

        if (PhotonNetwork.IsMasterClient)
        {   
            if (Time.time >= nextTwitchTime) 
            {   
                // The next time is rescheduled whenever it passes, even when no twitch happens, so
                // checks stay spaced at random steps of 0.05 to 0.8 seconds by default.
                nextTwitchTime = Time.time + UnityEngine.Random.Range(minTwitchInterval, maxTwitchInterval);
                if (hasBeenGrabbed && !isGrabbed)
                {
                    // A twitch happens only when the fish is nearly at rest, so impulses don't
                    // stack on a fish that is already moving.
                    if (grabbableBody.velocity.magnitude <= 0.01f)
                    {
                        grabbableBody.AddForce(Vector3.up * UnityEngine.Random.Range(minTwitchForce, maxTwitchForce), ForceMode.Impulse);
                        grabbableBody.AddTorque(Vector3.forward * twitchTorque * twitchDirection, ForceMode.Impulse);
                        // Flipping the sign alternates the spin direction, so a resting fish rocks
                        // back and forth.
                        twitchDirection = twitchDirection * -1;
                    }            
                }
            }   

            // Increment how long the fish has been untouched
            if (hasBeenGrabbed && !isGrabbed)
            {
                untouchedTimer += Time.deltaTime;
            }
        }
    }
    
    public override void SetGrabbed(double grabbedTime)
    {
        // The pedestal must be found before the SetParent(null) call below, because after that
        // call it is no longer a parent.
        FishPedestal pedestal = GetComponentInParent<FishPedestal>();
        if (pedestal != null)
        {    
            pedestal.OnFishGrabbed(this);
        }
        untouchedTimer = 0;

        transform.SetParent(null, true); // Detach from pedestal

        grabbableBody.isKinematic = false;
        base.SetGrabbed(grabbedTime);
    }

    private void OnGUI()
    {
        if (GameManager.Instance.isNetworkDebugInfoToggled && GameManager.Instance.GameConfig.showNetworkingDebugInfo)
        {   
            string debugText = "FISH STATS:";
            debugText += "\nisGrabbed: " + isGrabbed.ToString();
            debugText += "\ngrabbedTime: " + grabbedTime;
            debugText += "\nreleasedTime: " + releasedTime;
            debugText += "\nOwnerActorNr: " + PhotonView.OwnerActorNr;
            debugText += "\nGrab Eject Timer: " + grabEjectTimer;
            debugText += "\nEject Cooldown Timer: " + ejectCooldownTimer;
            debugText += "\n Velocity: " + grabbableBody.velocity;

            GUI.Box(new Rect(Screen.width - 300, 0, 300, 200), "");
            GUI.Label(new Rect(Screen.width - 300, 0, 300, 200), debugText);
        }
    }
}
