using UnityEngine;

using UnityEngine.SceneManagement;

/// <summary>
/// Holds the NewGame and Continue objects; Continue is shown only when a level was saved to continue.
/// </summary>
public class NewGameContinue : MonoBehaviour {
	public GameObject NewGame;
	public GameObject Continue;
	
	void OnEnable () {
		Continue.SetActive(!string.IsNullOrEmpty(PlayerBinaryDataManager.LastLevelID));
	}
}
