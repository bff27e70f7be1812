/*
 * Plays the Music clip as a looping 2D track through the loaded mixer group named "Music",
 * bypassing effects, listener effects and reverb zones. It can start from a random position and
 * can fade in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using System;

public class BackgroundMusicPlayer : Singleton<BackgroundMusicPlayer>
{
    public AudioClip Music;
    public bool RandomStart;
    public bool FadeIn;

    IEnumerator Start()
    {
        List<AudioMixerGroup> MixerGroups = new List<AudioMixerGroup>();
        MixerGroups.AddRange(Resources.FindObjectsOfTypeAll<AudioMixerGroup>());

        AudioSource Source = gameObject.AddComponent<AudioSource>();
        // List.Find returns null when no group has that name, which leaves the source on the
        // default output.
        Source.outputAudioMixerGroup = MixerGroups.Find(query => query.name == "Music");
        Source.clip = Music;
        Source.spatialBlend = 0f;
		Source.bypassEffects = true;
		Source.bypassListenerEffects = true;
		Source.bypassReverbZones = true;
        if (RandomStart)
        {
            Source.time = UnityEngine.Random.Range(0f, Source.clip.length);
        }
        Source.loop = true;
        Source.volume = FadeIn ? 0f : 1f;
        Source.Play();

        yield return new WaitForSeconds(.5f);
        if (FadeIn)
        {
            // After a half-second wait, the volume rises by deltaTime / 3 each frame, so it
            // reaches 1 in about three seconds.
            while (Source.volume < 1f)
            {
                Source.volume += Time.deltaTime / 3f;
                yield return null;
            }
        }
    }
}
