/*
 * Turns one cat's input into movement and jumps, only on the client that owns the cat's
 * PhotonView. Each frame it merges the controller, keyboard and custom controller into a clamped
 * move vector and a jump flag. It then writes the vector to cat.moveInput and calls Jump.
 * AssignInputDevice must bind the controller, since it fills the stick and button lists read here.
 * Start looks up a vibration multiplier for the device's style, which scales later Vibrate calls.
 */
using InControl;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerInput : MonoBehaviour
{
    public InputDevice inputDevice;
    public CustomController customController;
    public bool useKeyboard;

    /// <summary>
    /// Stays 1 when no device is bound or the config has no entry for its style.
    /// </summary>
    float vibrationMultiplier = 1;

    Cat cat;

    List<TwoAxisInputControl> movementJoysticks;
    List<InputControl> jumpButtons;

    void Awake()
    {
        cat = GetComponent<Cat>();
    }

    void Start()
    {
        if (inputDevice != null)
        {
            ControllerVibrationMultiplier controllerVibrationMultiplier = GameManager.Instance.GameConfig.vibrationMultipliers.Find(m => { return m.deviceStyle == inputDevice.DeviceStyle; });
            if (controllerVibrationMultiplier != null)
            {
                vibrationMultiplier = controllerVibrationMultiplier.vibrationMultiplier;
            }
        }
    }

    void Update()
    {
        if (cat.PhotonView.IsMine)
        {
            UpdateInput();
        }
    }

    void UpdateInput()
    {
        Vector2 movementInput = Vector2.zero;
        
        bool wasJumpButtonPressed = false;

        // The control lists are built only by AssignInputDevice, so a device set directly on the
        // field, without that call, leaves them null.
        if (inputDevice != null)
        {
            // The left stick is checked before the right, and the first non-zero one is used.
            for (int i = 0; i < movementJoysticks.Count; i++)
            {
                movementInput = movementJoysticks[i];
                if (movementInput.magnitude > 0)
                {
                    break;
                }
            }

            for (int i = 0; i < jumpButtons.Count; i++)
            {
                if (jumpButtons[i].WasPressed)
                {
                    wasJumpButtonPressed = true;
                    break;
                }
            }
        }

        if (useKeyboard)
        {
            // Each key sets one axis and overrides the stick only on that axis; if opposite keys
            // are both held, the later check wins, so W+S gives y = -1 and A+D gives x = 1.
            if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
            {
                movementInput.y = 1;
            }

            if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
            {
                movementInput.x = -1;
            }

            if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
            {
                movementInput.y = -1;
            }

            if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
            {
                movementInput.x = 1;
            }

            if (Input.GetKeyDown(KeyCode.Space))
            {
                wasJumpButtonPressed = true;
            }
        }

        if (customController != null)
        {
            // A custom controller replaces the whole move vector, while its jump is only added to
            // the others.
            movementInput = customController.GetMovementInput();
            if (customController.WasJumpButtonPressed())
            {
                wasJumpButtonPressed = true;
            }
        }

        // Keeps diagonals from being faster: W+D gives (1,1), length about 1.41, which becomes
        // about (0.71, 0.71).
        movementInput = Vector2.ClampMagnitude(movementInput, 1);
        cat.moveInput = movementInput;


        if (wasJumpButtonPressed)
        {
            // A near-still input jumps along the body's up direction at 0.3 strength; otherwise
            // the jump uses the input's direction and length.
            if (movementInput.magnitude < 0.1f)
            {
                cat.Jump(cat.body.transform.up * 0.3f);
            }
            else
            {
                cat.Jump(movementInput);
            }
        }
    }

    public void AssignInputDevice(InputDevice inputDevice)
    {
        this.inputDevice = inputDevice;

        // The lists are rebuilt on each call, so binding a new device drops the old device's
        // controls.
        movementJoysticks = new List<TwoAxisInputControl>();
        jumpButtons = new List<InputControl>();

        movementJoysticks.Add(inputDevice.LeftStick);
        movementJoysticks.Add(inputDevice.RightStick);

        // Any of these eight buttons counts as a jump.
        jumpButtons.Add(inputDevice.LeftBumper);
        jumpButtons.Add(inputDevice.LeftTrigger);
        jumpButtons.Add(inputDevice.RightBumper);
        jumpButtons.Add(inputDevice.RightTrigger);
        jumpButtons.Add(inputDevice.Action1);
        jumpButtons.Add(inputDevice.Action2);
        jumpButtons.Add(inputDevice.Action3);
        jumpButtons.Add(inputDevice.Action4);
    }

    public void Vibrate(float duration, float intensity)
    {
        if (inputDevice != null)
        {
            // The intensity is scaled per device style, e.g. 0.5 with a multiplier of 0.6 gives
            // 0.3.
            StartCoroutine(VibrateRoutine(duration, intensity * vibrationMultiplier));
        }
    }

    /// <summary>
    /// Each call runs its own coroutine, so overlapping vibrations stop when the earliest pending
    /// timer ends. WaitForSecondsRealtime ignores Time.timeScale.
    /// </summary>
    IEnumerator VibrateRoutine(float duration, float intensity)
    {
        Debug.Log("Player " + cat.localPlayer.playerNumber + " vibrating at " + intensity + " strength, for " + duration + " seconds");

        inputDevice.Vibrate(intensity);

        yield return new WaitForSecondsRealtime(duration);

        inputDevice.StopVibration();
    }
}
