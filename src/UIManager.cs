/*
 * Switches the in-game overlays in response to dispatcher signals. Pausing freezes time and hides
 * the HUD and radar, and releasing undoes both. Settings swaps places with the pause panel, so
 * closing settings returns to pause rather than to play. Time freezing goes through
 * TimeController.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour {
    // * Local UIs * //
    public GameObject Settings;
	public GameObject Statistics;
	public GameObject GameOver;
	public GameObject LevelComplete;
	public GameObject Pause;
	public GameObject EndGame;

    public GameObject InGameUI;
    public GameObject RadarUI;

    void Awake()
    {
		Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.P_Pause, _PauseShow);
		Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.P_Release, _PauseHide);
        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.P_Settings, _SettingsShow);
		Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.P_Settings_Close, _SettingsHide);
    }

    public static void SetSprite(GameObject go)
    {
        // Needs an Image on the given object and a current level, whose icon it shows.
        go.GetComponent<Image>().sprite = Singleton<Levels_Manager>.GetInstance().currentLevel.Icon;
    }

    public void _PauseShow ()
    {
        FreezeTime();
        InGameUI.SetActive(false);
        RadarUI.SetActive(false);
        Pause.SetActive(true);
    }

    public void _PauseHide()
    {
        UnFreezeTime();
        InGameUI.SetActive(true);
        RadarUI.SetActive(true);
        Pause.SetActive(false);
    }

    public void _SettingsShow()
    {
        // Time stays frozen while settings are open, because only _PauseHide unfreezes it.
        Pause.SetActive(false);
        Settings.SetActive (true);
    }
	
	public void _SettingsHide()
	{
        Settings.SetActive(false);
        Pause.SetActive(true);
    }

    public void HideGameObject(GameObject toHide)
    {
        toHide.SetActive(false);
    } 

    public void FreezeTime()
    {
        Singleton<TimeController>.GetInstance().SetTimeScale(0f);
    }

    public void UnFreezeTime()
    {
        Singleton<TimeController>.GetInstance().SetTimeScale(1f);
    }
}
