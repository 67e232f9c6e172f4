using UnityEngine;

// Serializable class specifying the buttons for custom controllers
[System.Serializable]
public class CustomControllerButtons
{
    public KeyCode upKey, downKey, leftKey, rightKey, jumpKey;
}

// Non-serializable class for handling inputs for a custom controller
public class CustomController
{
    private CustomControllerButtons buttons;
    private float lastJumpPressTime;

    public CustomController(CustomControllerButtons buttons)
    {
        this.buttons = buttons;
    }

    // Gets the 2D movement input based on the assigned buttons
    public Vector2 GetMovementInput()
    {
        Vector2 input = new Vector2();
        // Opposite keys cancel out. Diagonals are not normalised, e.g. up+right gives (1, 1) with
        // length about 1.41.
        if (Input.GetKey(buttons.upKey)) input.y++;
        if (Input.GetKey(buttons.downKey)) input.y--;
        if (Input.GetKey(buttons.leftKey)) input.x--;
        if (Input.GetKey(buttons.rightKey)) input.x++;
        return input;
    }

    // Checks if the jump button was pressed this frame
    public bool WasJumpButtonPressed()
    {
        // GetKeyDown is true only on the frame the key goes down, so holding jump fires once.
        if (Input.GetKeyDown(buttons.jumpKey))
        {
            lastJumpPressTime = Time.time;
            return true;
        }
        return false;
    }
}
