using UnityEngine;

public class Exit : MonoBehaviour
{
    /// <summary>
    /// Leaves the application open; the body is empty.
    /// </summary>
    public void ApplicationExit()
    {
    }
}
