/*
 * Plays an optional intro followed by a loop clip, and an optional outro on stop, using two
 * AudioSources it adds to itself in Awake and uses in turn. With PlayIntro set, the intro starts
 * at once and the loop is scheduled on the other source to start Intro.length seconds later on the
 * DSP clock, so the two join without a gap. Stop halts every source before playing the outro.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;

public class AudioLoopPlayer : MonoBehaviour
{
	private const int Layers =2;

	public enum AudioSpread
	{
		_2D,
		_3D
	}
	public AudioSpread	Spread = AudioSpread._3D;
	public float Raduis  =1f;
	public AudioClip	 Intro,
						Loop,
						Outtro;

	public bool PlayIntro = true;
	public bool PlayOuttro;
	public bool LoopForewer;
	public int RepeatCount ;
	private int currentplay;
	List<AudioSource> Sources = new List<AudioSource>();
	private AudioSource CurrentSource;
	private AudioClip CurrentClip;

	public AudioMixerGroup MixerLayer;

	void	Awake()
	{
		
		Init();
	}

	void	Init()
	{
		// Two sources let a scheduled clip wait on one while the other plays.
		for (int i = 0; i < Layers; i ++) {
			var s = gameObject.AddComponent<AudioSource>();
			if(Spread == AudioSpread._2D)
				s.spatialBlend = 0;
			if(Spread == AudioSpread._3D)
				s.spatialBlend = 1;
			s.outputAudioMixerGroup = MixerLayer;
			s.playOnAwake = false;
			s.loop = false;
			s.minDistance = Raduis;
			Sources.Add(s);
		}
	}

	void PlayCurrentClip(bool looped = false)
	{
		if (Sources.Count <= 0)
			return;

		if (CurrentClip == null)
			return;
		
		// currentplay wraps, so successive calls alternate sources 0, 1, 0, and so on.
		if (currentplay >= Sources.Count) {
			currentplay = 0;
				}
		CurrentSource = Sources [currentplay];
		CurrentSource.loop = looped;
		CurrentSource.clip = CurrentClip;
		// Play is skipped on a disabled source, but currentplay still advances.
		if (CurrentSource.isActiveAndEnabled)
			CurrentSource.Play ();
		currentplay++;
		}

	void PlayCurrentClip(float time, bool looped = false)
	{
		if (Sources.Count <= 0)
			return;

		if (CurrentClip == null)
			return;
		
		if (currentplay >= Sources.Count) {
			currentplay = 0;
		}
		CurrentSource = Sources [currentplay];
		CurrentSource.loop = looped;
		CurrentSource.clip = CurrentClip;
		if (CurrentSource.isActiveAndEnabled)
			CurrentSource.PlayScheduled(AudioSettings.dspTime+time);
		currentplay++;
	}

	[ContextMenu ("Play")]
	public void	Play()
	{
		if (PlayIntro) {
			CurrentClip = Intro;
			PlayCurrentClip ();
			CurrentClip = Loop;
			// The loop clip repeats only when LoopForewer is set; otherwise it plays once after
			// the intro.
			PlayCurrentClip (Intro.length,LoopForewer);
		}
		else
		{
			CurrentClip = Loop;
			PlayCurrentClip (LoopForewer);
		}
	}

	[ContextMenu("Stop")]
	public void Stop()
	{
		for (int i = 0; i < Sources.Count; i ++) {
			Sources[i].Stop();
		}
		if (PlayOuttro) {
			CurrentClip = Outtro;
			// The outro goes on the next source in turn.
			PlayCurrentClip();
		}
	}
}
