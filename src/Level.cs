/*
 * Drives one level button in a selection list. SetLevelData fills its icon, localized name, earned
 * stars and lock from Levels_Manager and the saved level data, and a click clears the level's
 * checkpoint and then loads it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level : MonoBehaviour {

	[Header("Parameters")]
	public string id;
    [Header("Components")] public GameObject Lock;
	public Image image;
	public Text text;
	public Button button;
	public GameObject[] Stars;

    void OnEnable() {
        
    }

	void Start() {
        button.onClick.AddListener(LoadLevel);
	}

	public void SetLevelData() {
		Levels_Manager.Level level = Levels_Manager.GetInstance().GetLevelByID(id);
		LevelData levelData = PlayerBinaryDataManager.GetLevelData(id);
		image.sprite = level.Icon ?? image.sprite;
		text.text = LocalizationManager.GetInstance().Localize(level.Name);
        for(int i = 0; i < Stars.Length; i++)
            Stars[i].SetActive(levelData.Stars - 1 >= i);
        Lock.SetActive(!string.IsNullOrEmpty(level.UnlockID) && !PlayerBinaryDataManager.GetLevelData(level.UnlockID).isCompleted);
        // Locked overrides the unlock check above: the lock always shows, but with its Text child
        // hidden.
        if (level.Locked) {
            Lock.SetActive(true);
            Lock.transform.FindChild("Text").gameObject.SetActive(false);
        }
        else {
            Lock.transform.FindChild("Text").gameObject.SetActive(true);
        }
	}

	public void LoadLevel() {
		Singleton<Levels_Manager>.GetInstance().ClearCheckpoint(id);
		Singleton<Levels_Manager>.GetInstance().LoadLevel(id);
	}

}
