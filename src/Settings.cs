/*
 * Builds the settings menu at Start from a list of field descriptions. FillSettings lists
 * dividers, sliders and toggles seeded from PlayerBinaryDataManager.SettingsData. ConstructMenu
 * then clones a row or divider template per field and wires each control to a callback that stores
 * the new value and applies it to graphics, the audio mixer or scene objects. The mixer is looked
 * up first because the volume callbacks use it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Audio;

public class Settings : MonoBehaviour {

    /// <summary>
    /// Base of the menu entries; description is the only shared member and is used as a
    /// localization key.
    /// </summary>
    public class SettingsField {
        public string description;
    }

    public class SettingsSlider : SettingsField {
        public OnValueChangedDelegate onValueChanged;
        public float minValue;
        public float maxValue;
        public float startValue;
        public bool wholenumbers;

        /// <summary>
        /// The defaults give a fractional slider from 0 to 1 starting at 0.5.
        /// </summary>
        public SettingsSlider(string description, OnValueChangedDelegate onValueChanged = null, float minValue = 0, float maxValue = 1, float startValue = 0.5f, bool wholenumbers = false) {
            this.description = description;
            this.onValueChanged = onValueChanged;
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.startValue = startValue;
            this.wholenumbers = wholenumbers;
        }
    }

    public class SettingsToggle : SettingsField {
        public OnValueToggledDelegate onValueToggled;
        public bool startValue;

        public SettingsToggle(string description, OnValueToggledDelegate onValueToggled = null, bool startValue = false) {
            this.description = description;
            this.onValueToggled = onValueToggled;
            this.startValue = startValue;
        }
    }

    public class SeetingsDivider : SettingsField {

        public SeetingsDivider(string description) {
            this.description = description;
        }
    }

    public List<SettingsField> Fields = new List<SettingsField>();

    public GameObject RowTemplate;
    public GameObject DividerTemplate;

    public GameObject FireButton_Right;
    public GameObject RadarCamera;

    public UpdatePanelSize panel;

    AudioMixer Mixer;

    void Start() {
        List<AudioMixerGroup> list = new List<AudioMixerGroup>();
        list.AddRange(Resources.FindObjectsOfTypeAll<AudioMixerGroup>());
        // Searches all loaded mixer groups, including ones not in the scene, for the one named
        // "Master"; one must exist for this line to succeed.
        Mixer = list.Find(query => query.name == "Master").audioMixer;
        FillSettings();
        ConstructMenu();
    }

    /// <summary>
    /// List order is the order of rows in the menu, since ConstructMenu clones templates in list
    /// order under the same parent.
    /// </summary>
    void FillSettings() {
        Fields.Add(new SeetingsDivider("<Graphics>"));
        Fields.Add(new SettingsSlider("<Quality>", OnQualityValueChanged, 0, 2, PlayerBinaryDataManager.SettingsData.QualityLevel, true));
        Fields.Add(new SettingsToggle("<Antialiasing>", OnAAValueToggled, PlayerBinaryDataManager.SettingsData.AA));
        Fields.Add(new SeetingsDivider("<Audio>"));
        Fields.Add(new SettingsSlider("<Music volume>", OnMusicValueChanged, -20, 0, PlayerBinaryDataManager.SettingsData.MusicLevel, false));
        Fields.Add(new SettingsSlider("<Sound volume>", OnSoundValueChanged, -20, 0, PlayerBinaryDataManager.SettingsData.SoundLevel, false));
        Fields.Add(new SeetingsDivider("<Controls>"));
        Fields.Add(new SettingsSlider("<Sensitivity>", OnSensitivityValueChanged, 0, 3, PlayerBinaryDataManager.SettingsData.SensitivityLevel));
        Fields.Add(new SettingsToggle("<Auto fire>", OnAutofireValueToggled, PlayerBinaryDataManager.SettingsData.AutoFire));
        Fields.Add(new SeetingsDivider("<Game>"));
        Fields.Add(new SettingsToggle("<Radar>", OnRadarValueToggled, PlayerBinaryDataManager.SettingsData.Radar));
        Fields.Add(new SettingsToggle("<Tutorial mode>", OnTutorialValueToggled, PlayerBinaryDataManager.SettingsData.Tutorial));
    }

    void ConstructMenu() {
        foreach (SettingsField opt in Fields) {
            if (opt is SeetingsDivider) {
                GameObject go = Instantiate(DividerTemplate);
                go.transform.SetParent(DividerTemplate.transform.parent);
                // SetParent keeps the world transform by default, which can change the local
                // scale; copying the template's scale undoes that.
                go.transform.localScale = DividerTemplate.transform.localScale;
                Text text = go.GetComponentInChildren<Text>();
                text.text = LocalizationManager.GetInstance().Localize(opt.description);
                continue;
            }
            GameObject row = Instantiate(RowTemplate);
            row.transform.SetParent(RowTemplate.transform.parent);
            row.transform.localScale = RowTemplate.transform.localScale;
            // Every row carries both a slider and a toggle, and the field's type decides which one
            // stays visible.
            Slider slider = row.GetComponentInChildren<Slider>();
            Toggle toggle = row.GetComponentInChildren<Toggle>();
            Text label = row.GetComponentInChildren<Text>();
            label.text = LocalizationManager.GetInstance().Localize(opt.description);
            SettingsSlider sliderOpt = opt as SettingsSlider;
            if (sliderOpt != null) {
                // The range is set before the value so the start value is not clamped. With the
                // default 0 to 1 range, a music start of -15 would become 0.
                slider.minValue = sliderOpt.minValue;
                slider.maxValue = sliderOpt.maxValue;
                slider.value = sliderOpt.startValue;
                slider.wholeNumbers = sliderOpt.wholenumbers;
                // Listeners are added after the start value is set, so seeding the control does
                // not call back and rewrite the saved setting.
                if (sliderOpt.onValueChanged != null)
                slider.onValueChanged.AddListener(sliderOpt.onValueChanged.Invoke);
                slider.gameObject.SetActive(true);
                toggle.gameObject.SetActive(false);
            }
            SettingsToggle toggleOpt = opt as SettingsToggle;
            if (toggleOpt != null) {
                toggle.isOn = toggleOpt.startValue;
                if (toggleOpt.onValueToggled != null)
                    toggle.onValueChanged.AddListener(toggleOpt.onValueToggled.Invoke);
                slider.gameObject.SetActive(false);
                toggle.gameObject.SetActive(true);
            }
        }
        // Templates are hidden only after cloning, so the clones made from them start active.
        RowTemplate.SetActive(false);
        DividerTemplate.SetActive(false);
        panel.SetTransform();
        panel.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    public delegate void OnValueChangedDelegate(float value);

    public delegate void OnValueToggledDelegate(bool value);

    // Graphics
    void OnQualityValueChanged(float value) {
        // The cast truncates, but wholeNumbers is on for this slider, so values are already 0, 1
        // or 2.
        PlayerBinaryDataManager.SettingsData.QualityLevel = (int)value;
        GraphicsOptimizer.GetInstance().Set();
    }
    void OnAAValueToggled(bool value) {
        PlayerBinaryDataManager.SettingsData.AA = value;
        GraphicsOptimizer.GetInstance().AA(value);
    }
    void OnMusicValueChanged(float value) {
        PlayerBinaryDataManager.SettingsData.MusicLevel = value;
        // Sets the exposed mixer parameter named "Music" to the slider's value, in the range -20
        // to 0.
        Mixer.SetFloat("Music", value);
    }
    void OnSoundValueChanged(float value) {
        PlayerBinaryDataManager.SettingsData.SoundLevel = value;
        Mixer.SetFloat("Sounds", value);
    }
    /// <summary>
    /// Only stores the value; nothing in this class reacts to it.
    /// </summary>
    void OnSensitivityValueChanged(float value) {
        PlayerBinaryDataManager.SettingsData.SensitivityLevel = value;
    }
    void OnAutofireValueToggled(bool value) {
        PlayerBinaryDataManager.SettingsData.AutoFire = value;
        // Turning auto fire on hides the right fire button, and turning it off shows it.
        FireButton_Right.SetActive(!value);
    }
    void OnRadarValueToggled(bool value) {
        PlayerBinaryDataManager.SettingsData.Radar = value;
        RadarCamera.SetActive(value);
    }
    void OnTutorialValueToggled(bool value) {
        PlayerBinaryDataManager.SettingsData.Tutorial = value;
    }
}
