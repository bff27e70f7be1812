/*
 * In Awake, replaces the Text component's content with its localized string, using the text set in
 * the editor as the lookup ID.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(Text))]
public class LocalizeUIText : MonoBehaviour
{

	void Awake ()
	{
		Localize ();
	}

	void Localize ()
	{
		GetComponent<Text> ().text = Singleton<LocalizationManager>.GetInstance ().Localize (GetComponent<Text> ().text);
	}
}
