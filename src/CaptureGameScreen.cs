/*
 * Saves time-stamped PNG screenshots under a Screenshots folder and switches between two quality
 * presets by toggling the camera, texture filtering, antialiasing and the listed effects.
 */
using UnityEngine;
using System;
using System.IO;

public class CaptureGameScreen : MonoBehaviour {
	
	public MonoBehaviour[] Effects;

	public int m_Supersize=4;

    public void CaptureScreenshot()
    {
		Debug.Log ("Capture");
		System.IO.Directory.CreateDirectory("Screenshots");
		string path="Screenshots/Screenshot_"+System.DateTime.Now.ToString("dd.MM.yyyy_HH.mm.ss");
		Debug.Log(path);
		// Supersize scales the saved resolution, so the default 4 gives an image four times the
		// screen's width and height.
		Application.CaptureScreenshot(path+".png",m_Supersize);
    }

	/// <summary>
	/// With low true, this camera and each Effects entry are disabled and antialiasing is set to 0;
	/// with false they are enabled again and antialiasing uses 8 samples.
	/// </summary>
	public void SetQuality(bool low)
	{
		GetComponent<Camera>().enabled=!low;
		Debug.Log(low?"Standart Quality":"HIgh Quality");
		QualitySettings.anisotropicFiltering =low? AnisotropicFiltering.Enable:AnisotropicFiltering.ForceEnable;
		QualitySettings.antiAliasing=low?0:8;
		foreach(var  effect in Effects)
		{
			effect.enabled=!low;
		}
	}
}
