/*
 * Plays a looping playlist without gaps by alternating between audio sources that it adds to
 * itself, scheduling each next clip to start when the current one ends. The playlist is built from
 * Roll by repeating each sample RepeatCount times. After the last entry, playback wraps to
 * IntroLenth when hasIntro is set, so the opening clips play only once. Mixer volumes come from
 * saved settings, and music pauses while time is nearly stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;

public class MusicPlayer : MonoBehaviour {
	[System.Serializable]
	public struct Sequencer {
	    public AudioClip Sample;
	    public int RepeatCount;
	}

	[HideInInspector]
	public List<AudioClip> Playlist = new List<AudioClip>();
	public Sequencer[] Roll;

    public bool hasIntro;
    public int IntroLenth;
    public int Layers = 2;
    private List<AudioSource> Sources = new List<AudioSource>();
    private AudioSource Audio1;
    private AudioSource Audio2;
    private bool paused;

	private bool firsttime = true;

	void Start () {
        // The Audio resources are loaded first so that FindObjectsOfTypeAll can see their mixer
        // groups; the group named Master supplies the mixer.
        Resources.LoadAll("Audio");
        
        var mixers = new List<AudioMixerGroup>();
        mixers.AddRange(Resources.FindObjectsOfTypeAll<AudioMixerGroup>());
        var mixer = mixers.Find(query => query.name == "Master").audioMixer;

        mixer.SetFloat("Sounds", PlayerBinaryDataManager.SettingsData.SoundLevel);
        mixer.SetFloat("Music", PlayerBinaryDataManager.SettingsData.MusicLevel);

        // Each added source goes to the group named Layer1, Layer2 and so on. Layers must be at
        // least 2, because Audio1 and Audio2 take the first two sources and only those two are
        // ever played.
        for(int i = 0; i < Layers; i++) {
            var source = gameObject.AddComponent<AudioSource>();
            source.spatialBlend = 0;
            source.outputAudioMixerGroup = mixers.Find(query => query.name == "Layer" + (i+1));
            source.playOnAwake = false;
            source.loop = false;
            Sources.Add(source);
        }
        Audio1 = Sources[0];
        Audio2 = Sources[1];

		// For example, a Roll of A with RepeatCount 2 followed by B with RepeatCount 1 gives A, A,
		// B. The playlist needs at least one clip.
		Playlist.Clear();
		foreach(var seq in Roll) {
			for(int i = 0; i < seq.RepeatCount; i++) {
				Playlist.Add(seq.Sample);
			}
		}

		if(isActiveAndEnabled) {
		    StartCoroutine(SequencePlayer());
		}
	}

    void OnDestroy() {
        StopAllCoroutines();
    }

    IEnumerator SequencePlayer() {
        yield return new WaitForSeconds(0.5f);
        int index = 0;
        Audio1.clip = Playlist[index];
        if(index == 0 && firsttime) {
            Audio1.Play();
            firsttime = false;
        }

        while(true) {
            Audio2.clip = Playlist[GetIndex(index + 1)];
            // The next clip is scheduled on the DSP clock for the moment the current one ends,
            // avoiding gaps that the WaitForSeconds below would cause. The wait counts only what
            // is left of the current clip, so its lateness does not add up over the loops.
            Audio2.PlayScheduled(AudioSettings.dspTime + Audio1.clip.length - Audio1.time);
            yield return new WaitForSeconds(Audio1.clip.length - Audio1.time);

            // The sources swap roles: the one just scheduled becomes Audio1, and the other is
            // loaded with the following clip on the next pass.
            Audio1 = Audio1 == Sources[0] ? Sources[1] : Sources[0];
            Audio2 = Audio1 == Sources[0] ? Sources[1] : Sources[0];

            index++;
            index = GetIndex(index);
        }
    }

    int GetIndex(int index) {
        // For example, with 5 clips and IntroLenth 2, index 5 wraps to 2, so clips 0 and 1 play
        // only once.
        if(index > Playlist.Count - 1) {
            return hasIntro ? IntroLenth : 0;
        }
        return index;
    }

    void Update() {
        // Below a timeScale of 0.1, the current clip pauses and the scheduled one is stopped. On
        // resume, the next clip is rescheduled for whatever remains of the current one.
        if(!paused && Time.timeScale < 0.1f && Audio1 != null && Audio2 != null) {
            Audio1.Pause();
            Audio2.Stop();
            paused = true;
        }

        if(paused && Time.timeScale > 0.1f && Audio1 != null && Audio2 != null && Audio1.clip != null) {
            Audio1.UnPause();
            Audio2.PlayScheduled(AudioSettings.dspTime + Audio1.clip.length - Audio1.time);
            paused = false;
        }
    }
}
