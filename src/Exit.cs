using UnityEngine;

public class Exit : MonoBehaviour
{
    /// <summary>
    /// Shows the loader and quits, as the main menu's exit does.
    /// </summary>
    public void ApplicationExit()
    {
        Singleton<PlayServices>.GetInstance().ShowLoader();
        Application.Quit();
    }
}
