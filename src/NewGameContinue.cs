using UnityEngine;

using UnityEngine.SceneManagement;

/// <summary>
/// Holds the NewGame and Continue objects; enabling does nothing.
/// </summary>
public class NewGameContinue : MonoBehaviour {
	public GameObject NewGame;
	public GameObject Continue;
	
	void OnEnable () {
	}
}
