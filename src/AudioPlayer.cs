/*
 * Plays clips round-robin on two AudioSources added to its own GameObject, choosing them by exact
 * name, by substring key, at random, or from idle/rage/shot/death groups. Init creates the sources
 * and routes them to the mixer group whose name equals MixerLayer. It also copies Clips into
 * ClipNamed under each clip's name and sorts them into the groups by substrings. PlaySound,
 * PlaySoundRandom and PlaySoundRandomFiltered run Init lazily when ClipNamed is empty. The group
 * methods do not, so before any Init they find null lists and play nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;

public class AudioPlayer : MonoBehaviour
{
	private const int Layers =2;
	public enum AudioSpread
	{
		_2D,
		_3D
	}
	public	AudioSpread		Spread = AudioSpread._3D;
	public	string			MixerLayer = "ZombieSound";
	public	List<AudioClip>	Clips;
	public	List<AudioClipNamed> ClipNamed = new List<AudioClipNamed>();
	private List<AudioClip> FilteredClips = new List<AudioClip>();
	private List<AudioClipNamed> 	IdleClips,
									RageClips,
									ShotClips,
									DeathClips;
	private int					currentplay;
	private List<AudioSource>	Sources = new List<AudioSource>();
	private AudioSource			CurrentSource;
	private AudioClip			CurrentClip;
	[System.Serializable]
	public class AudioClipNamed{

				public	AudioClip		clip;
				public	string			name;

				public AudioClipNamed(string name, AudioClip clip)
				{
					this.clip = clip;
					this.name = name;
				}
	}

	public void		Init()
	{
		var mixers = new List<AudioMixerGroup>();
		// FindObjectsOfTypeAll also returns mixer groups held in loaded assets. If none matches
		// MixerLayer, Find gives null and the sources get no mixer group.
		mixers.AddRange(Resources.FindObjectsOfTypeAll<AudioMixerGroup>());
		
		// Starting at Sources.Count means repeated Init calls add sources only until there are
		// two.
		for (int i = Sources.Count; i < Layers; i ++) {
			var s = gameObject.AddComponent<AudioSource>();
			
			if(Spread == AudioSpread._2D)
				s.spatialBlend = 0;
			
			if(Spread == AudioSpread._3D)
				s.spatialBlend = 1;
			
			s.outputAudioMixerGroup = mixers.Find(query=>query.name == MixerLayer);
			s.playOnAwake = false;
			s.loop = false;
			Sources.Add(s);
		}
		// Clips are appended to ClipNamed on each call, so Init runs only while ClipNamed is empty;
		// sources are added only up to Layers.
		for (int i =0 ; i <Clips.Count; i++) {
			ClipNamed.Add(new AudioClipNamed(Clips[i].name,Clips[i]));
		}

		// Matching is a case-sensitive substring test, so a clip named idle_rage joins both
		// groups.
		IdleClips = 	ClipNamed.FindAll (query => query.name.Contains ("idle"));
		RageClips = 	ClipNamed.FindAll (query => query.name.Contains ("rage"));
		ShotClips = 	ClipNamed.FindAll (query => query.name.Contains ("shot"));
		DeathClips = 	ClipNamed.FindAll (query => query.name.Contains ("death"));
	}

	public void PlaySound(string clipname)
	{
		if (ClipNamed.Count == 0) {
			Init();
					}
		// The second check covers an empty Clips list, which leaves ClipNamed empty even after
		// Init.
		if (ClipNamed.Count == 0) {
			return;
		}
		CurrentClip = GetClip(clipname);
		if (CurrentClip == null)
			return;
		PlayCurrentClip ();
	}

	public void	PlaySoundRandom()
	{
		if (ClipNamed.Count == 0) {
			Init();
		}
		
		if (ClipNamed.Count == 0) {
			return;
				}
		
		CurrentClip = ClipNamed [Utils.RandomRange (0, ClipNamed.Count - 1)].clip;
		PlayCurrentClip ();
	}

	public void	PlaySoundRandomFiltered(string key)
	{
		if (ClipNamed.Count == 0) {
			Init();
		}

		// A null from GetRandomClip does no harm because PlayCurrentClip returns on a null clip.
		CurrentClip = GetRandomClip(key);
		PlayCurrentClip ();
	}

	void PlayCurrentClip()
	{
		if (Sources.Count <= 0)
			return;
		
		if (CurrentClip == null)
			return;

		if (currentplay >= Sources.Count) {
			currentplay = 0;
		}
		CurrentSource = Sources [currentplay];
		CurrentSource.clip = CurrentClip;
		if (CurrentSource.isActiveAndEnabled)
			CurrentSource.Play ();
		currentplay++;
	}
		

	AudioClip GetClip(string clipname)
	{
		for (int i = 0; i < ClipNamed.Count; i++) {
			// The first exact name match wins; later duplicates are never returned.
			if(ClipNamed[i].name == clipname)
				return ClipNamed[i].clip;
		}
		return null;
	}
	AudioClip GetRandomClip(string key)
	{
		// FilteredClips is a shared buffer refilled on every call.
		FilteredClips.Clear ();
		for (int i = 0; i < ClipNamed.Count; i++) {
			if(ClipNamed[i].name.Contains(key))
				FilteredClips.Add(ClipNamed[i].clip);
		}
		if (FilteredClips.Count == 0) {
			Singleton<Dispather>.GetInstance().Logger.WriteLog("Cannot play ",key);
			return null;
				}

		return FilteredClips[Utils.RandomRange(0,FilteredClips.Count-1)];
	}

	public void	PlayRandomIdle()
	{
		PlayRandomFromList (IdleClips);
	}

	public void	PlayRandomRage()
	{
		PlayRandomFromList (RageClips);
	}

	public void	PlayRandomShot()
	{
		PlayRandomFromList (ShotClips);
	}

	public void	PlayRandomDeath()
	{
		PlayRandomFromList (DeathClips);
	}

	void	PlayRandomFromList(List<AudioClipNamed> list)
	{
		// The group lists stay null until Init has run.
		if (list == null)
			return;
		if (list.Count > 0) {
			CurrentClip = list[Utils.RandomRange(0,list.Count-1)].clip;
			PlayCurrentClip();
		}
	}
}
