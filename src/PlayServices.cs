/*
 * A singleton that controls a shared loading overlay under a scene object named Loader. Init
 * caches the overlay, which is Loader's first child, along with its Text, Slider and Tips
 * children. ShowLoader and HideLoader retry Init until Loader exists. ShowLoader chooses a message
 * mode or a progress mode from its value, and each show arms a timeout that hides the overlay if
 * HideLoader is not called.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.UI;

public class PlayServices : Singleton<PlayServices>
{
	private const string D = "PlayServices ";

	private GameObject _loader;
	private Text _message;
	private Slider _slider;
	private GameObject _tip;

	[SuppressMessage("ReSharper", "UnusedMember.Local")]
	[SuppressMessage("ReSharper", "ArrangeTypeMemberModifiers")]
	private void Awake()
	{
		Init();
	}

	private void Init()
	{
		var loaderRoot = GameObject.Find("Loader");
		// Without a Loader in the scene the fields stay null, and the show and hide calls retry
		// later.
		if (loaderRoot == null) return;
		_loader = loaderRoot.transform.GetChild(0).gameObject;
		_message = _loader.transform.FindChild("Text").GetComponent<Text>();
		_slider = _loader.transform.FindChild("Slider").GetComponent<Slider>();
		_tip = _loader.transform.FindChild("Tips").gameObject;
	}

	public void ShowLoader() // Enables Loader to indicate activity
	{
		ShowLoader(0);
	}

	public void ShowLoader(float slidervalue) // Enables Loader to indicate activity
	{
		Dispather.GetInstance().Logger.WriteLog("Show loader");

		// Any non-zero value selects progress mode. For example, 0.4 shows the slider at 0.4 with
		// an opaque black background and tips. ShowLoader() passes 0, which shows the text over a
		// background at 75% opacity.
		var showSlider = Mathf.Abs(slidervalue) > Mathf.Epsilon;

		if (_loader == null) Init();

		if (_loader != null)
		{
			_message.gameObject.SetActive(!showSlider);
			_loader.SetActive(true);
			_loader.GetComponent<Image>().color = showSlider ? new Color(0, 0, 0, 1) : new Color(0, 0, 0, 0.75f);
		}

		if (_slider != null)
		{
			_slider.gameObject.SetActive(showSlider);
			_slider.value = slidervalue;
		}

		// Toggles the tips only when their state differs from the chosen mode.
		if (_tip != null) if (_tip.activeSelf != showSlider) _tip.SetActive(showSlider);

		// Each call starts the 20 s timeout over. HideLoader stops it.
		StopAllCoroutines();
		StartCoroutine(LoaderTimeout());
	}

	public void HideLoader()
	{
		Dispather.GetInstance().Logger.WriteLog(D, "Hide Loader");
		StopAllCoroutines();
		if (_loader == null) Init();
		if (_loader != null) _loader.SetActive(false);
	}

	private IEnumerator LoaderTimeout()
	{
		yield return new WaitForSeconds(20);
		Dispather.GetInstance().Logger.WriteLog(D, "Loader Timeout");
		// Runs inside this coroutine; HideLoader's StopAllCoroutines then ends it.
		HideLoader();
	}
}
