using UnityEngine;
using System.Collections;


// This class controls the behavior of a hanging controller object for a specific player
public class HangingController : MonoBehaviour
{
    public int assignedToPlayerNumber; // The player number that this controller is assigned to
    public SpriteRenderer controllerRenderer; // Sprite renderer for the controller itself
    public LineRenderer cableRenderer;
    public SpriteRenderer buttonsRenderer; // Sprite renderer for the controller's buttons
    public float buttonFlickerInterval; // The interval at which the buttons flicker
    public ConfigurableJoint cableTopJoint; // Top cable joint of the hanging controller
    public float lowerAmount; // Amount to lower the controller by
    public float lowerDuration; // Duration of the lowering animation

    /// <summary>
    /// Toggles between 1 and -1; 1 means the button colour is shown next.
    /// </summary>
    private int buttonFlickerState = 1;
    private Color controllerColor; // Color of the controller
    private Color buttonColor; // Color of the buttons
    private float buttonFlickerTimer; // Timer for flickering the buttons


    private void Awake() 
    {
        // The cable stays hidden until lowering starts.
        cableRenderer.enabled = false;    
    }

    private void Start() 
    {
        StartCoroutine(LowerControllerRoutine());
    }

    private void Update()
    {
        // Manages flickering the controller's buttons between two colors
        buttonFlickerTimer += Time.deltaTime;
        if (buttonFlickerTimer >= buttonFlickerInterval) 
        {   
            // Alternates the buttons between the button and controller colours, starting with the
            // button colour.
            buttonsRenderer.color = buttonFlickerState == 1 ? buttonColor : controllerColor;
            // Subtracting keeps leftover time so the flicker rate does not drift.
            buttonFlickerTimer -= buttonFlickerInterval;
            
            buttonFlickerState *= -1;
        }
    }

    public void SetColors(Color controllerColor, Color buttonColor)
    {
        // Sets the colors of the controller, cable, and buttons based on the given parameters
        this.controllerColor = controllerColor;
        this.buttonColor = buttonColor;

        controllerRenderer.color = controllerColor;
        cableRenderer.startColor = controllerColor;
        cableRenderer.endColor = controllerColor;
        // Buttons start in the controller colour; the next flicker tick shows the button colour.
        buttonsRenderer.color = controllerColor;
    }

    // Coroutine for lowering the hanging controller
    private IEnumerator LowerControllerRoutine()
    {
        // Brief delay before the cable appears and lowering begins.
        yield return new WaitForSeconds(0.03f);
        cableRenderer.enabled = true;
        // Auto-configure would recompute the connected anchor, overwriting the values set below.
        cableTopJoint.autoConfigureConnectedAnchor = false;

        // Start moving the controller downwards
        float lowerTimer = 0f;
        Vector3 anchorStart = cableTopJoint.connectedAnchor;
        // E.g. lowerAmount 2 moves the anchor 2 units straight down over lowerDuration seconds.
        Vector3 anchorEnd = cableTopJoint.connectedAnchor + Vector3.down * lowerAmount;
        while (lowerTimer < lowerDuration)
        {
            lowerTimer += Time.deltaTime;
            // On the last frame the ratio can pass 1; Vector3.Lerp clamps it, so the anchor ends
            // exactly at anchorEnd. A duration of 0 skips the loop.
            cableTopJoint.connectedAnchor = Vector3.Lerp(anchorStart, anchorEnd, lowerTimer / lowerDuration);
            yield return null;
        }
    }
}
