/*
 * Plays a random footstep clip through a small pool of AudioSources used in turn, so a new step
 * can start while the previous one is still sounding.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;

public class Footsteps : MonoBehaviour
{
    public enum AudioSpread
    {
        _2D,
        _3D
    }

    private const int Layers = 2;
    public AudioSpread Spread = AudioSpread._3D;
    private List<AudioSource> Sources = new List<AudioSource>();
    public List<AudioClip> Clips;
    private int currentplay;
    private AudioSource CurrentSource;
    private AudioClip CurrentClip;
    public string MixerLayer = "ZombieSound";

    void Awake()
    {
        List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        // The mixer group is looked up by name among all loaded groups; if none matches, the
        // sources use the default output.
        groups.AddRange(Resources.FindObjectsOfTypeAll<AudioMixerGroup>());

        // Creates two non-looping sources at volume 0.3, fully 2D or fully 3D according to Spread.
        for (int i = 0; i < Layers; i++)
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();

            source.volume = 0.3f;

            if (Spread == AudioSpread._2D)
            {
                source.spatialBlend = 0f;
            }
            if (Spread == AudioSpread._3D)
            {
                source.spatialBlend = 1f;
            }
            source.outputAudioMixerGroup = groups.Find(query => query.name == MixerLayer);
            source.playOnAwake = false;
            source.loop = false;
            Sources.Add(source);
        }
        Utils.Shuffle(ref Clips);
    }


    public void PlayFootStep()
    {
        CurrentClip = Clips[Utils.RandomRange(0, Clips.Count - 1)];
        PlayCurrentClip();
    }

    private void PlayCurrentClip()
    {
        if (Sources.Count <= 0)
        {
            return;
        }
        if (CurrentClip == null)
        {
            return;
        }
        // Wraps the round-robin index. A disabled source still takes its turn, and that step is
        // silent.
        if (currentplay >= Sources.Count)
        {
            currentplay = 0;
        }
        CurrentSource = Sources[currentplay];
        CurrentSource.clip = CurrentClip;
        if (CurrentSource.isActiveAndEnabled)
        {
            CurrentSource.Play();
        }
        currentplay++;
    }
}
