using UnityEngine;

/// <summary>
/// Axis input from either the on-screen joysticks (TouchInput) or Unity's input axes.
/// </summary>
public static class InputAxisWrapper
{
    /// <summary>
    /// Written by the movement and view joysticks.
    /// </summary>
    public static float Horizontal, Vertical, MouseX, MouseY;

    /// <summary>
    /// Off while the player may not move or look.
    /// </summary>
    public static bool EnableInput = true;

    /// <summary>
    /// On touch devices: the axes come from the joysticks.
    /// </summary>
    public static bool TouchInput { get { return Application.isMobilePlatform; } }

    /// <summary>
    /// Held touches on the movement (left) and view (right) joysticks.
    /// </summary>
    public static bool LeftTouch, RightTouch;

    /// <summary>
    /// Set on touch devices: the movement joystick works only then, the keys only when it is clear.
    /// </summary>
    public static bool DisableKeyboardInput { get { return Application.isMobilePlatform; } }

    /// <summary>
    /// "Horizontal", "Vertical", "Mouse X" or "Mouse Y".
    /// </summary>
    public static float GetAxis(string axis)
    {
        if (TouchInput)
        {
            switch (axis)
            {
                case "Horizontal":
                    return Horizontal;
                case "Vertical":
                    return Vertical;
                case "Mouse X":
                    return MouseX;
                case "Mouse Y":
                    return MouseY;
            }
        }
        return Input.GetAxis(axis);
    }
}
