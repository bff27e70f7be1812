/*
 * Opens the configured url through Application.OpenURL whenever openURL is called.
 */
using UnityEngine;

public class OpenUrl : MonoBehaviour {

	public string url;

	public void openURL () {
        Application.OpenURL(url);
	}

}
