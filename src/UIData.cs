/*
 * Keeps the in-game HUD in step with the player and the statistics. Awake records the level from
 * saved XP and applies the saved sound, music, auto-fire and radar settings. It also subscribes to
 * the XP, level and player-data events, and OnDestroy removes the same handlers. UpdateLevel sets
 * the XP slider's range to the current level's band, and UpdateXP moves the slider within that
 * range.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Audio;

//UI elements data

public class UIData : MonoBehaviour {
	// * PLAYER ELEMENTS * //
	[Header("Player")]
	public Text Health;
	public Text Medkit;
	public Text Grenades;
    public Slider XPSlider;
    public Text Level;
    /// <summary>
    /// Level worked out from saved XP when the HUD starts; a level-up message appears only once
    /// PlayerLevel is above it.
    /// </summary>
    private int StartLevel;

    // * WEAPON ELEMENTS * //
    [Header("Weapon")]
	public Text ClipSize;
	public Text Ammo;
	public Slider Clip;
	public GameObject FireButton_Right;

    private AudioMixer Mixer;

	public Agent_Human Player;


    void Awake()
    {
        StartLevel = Singleton<StatisticsManager>.GetInstance().GetLevelByXP(PlayerBinaryDataManager.PlayerData.XP);

        var mixerGroups = new List<AudioMixerGroup>();
        mixerGroups.AddRange(Resources.FindObjectsOfTypeAll<AudioMixerGroup>());
        var masterGroup = mixerGroups.Find(query => query.name == "Master");
        Mixer = masterGroup.audioMixer;

		// The range is set before the value because Slider clamps its value to minValue..maxValue;
		// setting XP first would clamp it to the default range.
		UpdateLevel();
		UpdateXP ();

        Singleton<StatisticsManager>.GetInstance().OnXPChanged += UpdateXP;
		Singleton<StatisticsManager>.GetInstance().OnPlayerLevelChanged += UpdateLevel;

		PlayerBinaryDataManager.UpdateUI += UpdateUI;
        Mixer.SetFloat("Sounds", PlayerBinaryDataManager.SettingsData.SoundLevel);
        Mixer.SetFloat("Music", PlayerBinaryDataManager.SettingsData.MusicLevel);

        // With auto-fire on, the manual fire button is hidden.
        FireButton_Right.SetActive(!PlayerBinaryDataManager.SettingsData.AutoFire);

        // Needs an active object tagged RadarCamera in the scene at Awake, because
        // FindGameObjectWithTag does not find inactive objects.
        GameObject.FindGameObjectWithTag("RadarCamera").SetActive(PlayerBinaryDataManager.SettingsData.Radar);
    }

    void OnDestroy()
    {
		PlayerBinaryDataManager.UpdateUI -= UpdateUI;

        // Unsubscribes only when GetInstance returns an instance.
        if (Singleton<StatisticsManager>.GetInstance() != null)
        {
            Singleton<StatisticsManager>.GetInstance().OnXPChanged -= UpdateXP;
            Singleton<StatisticsManager>.GetInstance().OnPlayerLevelChanged -= UpdateLevel;
        }
    }

	void UpdateUI ()
	{
		Health.text = Player.Health.ToString();
		// The + binds tighter than ==, so the sum of Ammo and Clip is what gets tested: 0 and 0
		// show "+1", while 2 and 1 show "3".
		Medkit.text = Player.Medkit.Ammo + Player.Medkit.Clip == 0 ? "+1" : (Player.Medkit.Ammo + Player.Medkit.Clip).ToString();
		Grenades.text = Player.Grenade.Ammo + Player.Grenade.Clip == 0 ? "+1" : (Player.Grenade.Ammo + Player.Grenade.Clip).ToString();
	}

	void UpdateXP()
	{
        XPSlider.value = Singleton<StatisticsManager>.GetInstance().XP;
    }

	void UpdateLevel()
	{
	    if (Singleton<StatisticsManager>.GetInstance().PlayerLevel > StartLevel)
	    {
	        SingletonTemporary<MessageBox>.GetInstance()
	            .ShowMessage(Singleton<LocalizationManager>.GetInstance().Localize("<LevelUP>"), MessageBox.MessageType.Done, 2f, 0.3f);
	    }

        // The slider runs from the value for the previous level to the value for the current one,
        // so it shows progress within the current level.
        XPSlider.minValue = Singleton<StatisticsManager>.GetInstance().GetLevelValue(Singleton<StatisticsManager>.GetInstance().PlayerLevel - 1);
        XPSlider.maxValue = Singleton<StatisticsManager>.GetInstance().GetLevelValue(Singleton<StatisticsManager>.GetInstance().PlayerLevel);
        Level.text = Singleton<StatisticsManager>.GetInstance().PlayerLevel.ToString();
	}
}
