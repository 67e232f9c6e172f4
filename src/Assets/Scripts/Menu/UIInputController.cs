/*
 * Each UpdateInput call rebuilds all four public fields from scratch, summing the keyboard and
 * every InControl device into one value per axis. It must run exactly once per frame, because
 * directionWasPressed is found by comparing against the previous call's direction.
 */
using InControl;
using UnityEngine;

// Reads the menus' input once a frame: the arrow keys and every gamepad's left stick and d-pad give a direction,
// Return and a pad's Action1 submit, Escape and a pad's Action2 cancel
public class UIInputController : MonoBehaviour
{
    public Vector2 directionWasPressed;
    public Vector2 directionIsPressed;
    public bool submitWasPressed;
    public bool cancelWasPressed;

    private Vector2 lastDirection;

    public void UpdateInput()
    {
        Vector2 direction = Vector2.zero;
        direction.y += Input.GetKey(KeyCode.UpArrow) ? 1f : 0f;
        direction.y -= Input.GetKey(KeyCode.DownArrow) ? 1f : 0f;
        direction.x += Input.GetKey(KeyCode.RightArrow) ? 1f : 0f;
        direction.x -= Input.GetKey(KeyCode.LeftArrow) ? 1f : 0f;
        submitWasPressed = Input.GetKeyDown(KeyCode.Return);
        cancelWasPressed = Input.GetKeyDown(KeyCode.Escape);

        foreach (InputDevice inputDevice in InputManager.Devices)
        {
            Vector2 stick = inputDevice.LeftStick.Value;
            // Each device adds -1, 0 or 1 per axis, with the stick counting from 0.5 and the d-pad
            // the same way, so stick and d-pad up together still give 1. Keyboard and devices add
            // up, opposite inputs cancel, and the sum is clamped to -1..1 below.
            direction.y += (stick.y >= 0.5f || inputDevice.GetControl(InputControlType.DPadUp).IsPressed ? 1f : 0f) - (stick.y <= -0.5f || inputDevice.GetControl(InputControlType.DPadDown).IsPressed ? 1f : 0f);
            direction.x += (stick.x >= 0.5f || inputDevice.GetControl(InputControlType.DPadRight).IsPressed ? 1f : 0f) - (stick.x <= -0.5f || inputDevice.GetControl(InputControlType.DPadLeft).IsPressed ? 1f : 0f);
            submitWasPressed |= inputDevice.Action1.WasPressed;
            cancelWasPressed |= inputDevice.Action2.WasPressed;
        }

        directionIsPressed = new Vector2(Mathf.Clamp(direction.x, -1f, 1f), Mathf.Clamp(direction.y, -1f, 1f));
        // An axis reports only on the call where it leaves zero. Holding right gives (1,0) once,
        // then (0,0); flicking from left straight to right gives nothing new, because the last
        // value was -1.
        directionWasPressed = new Vector2(lastDirection.x == 0f ? directionIsPressed.x : 0f, lastDirection.y == 0f ? directionIsPressed.y : 0f);
        lastDirection = directionIsPressed;
    }
}
