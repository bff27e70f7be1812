using UnityEngine;
using UnityEngine.Audio;

namespace Host
{
    /// <summary>
    /// Project assets every scene shares: the audio mixer and its groups, audio clips (blank: nothing is heard here),
    /// and the UI material template. Made once per process, as assets are.
    /// </summary>
    public static class Assets
    {
        public static AudioMixer Mixer;

        public static void Register()
        {
            Mixer = new AudioMixer("Master");
            foreach (var group in new[] { "Master", "Music", "Effects", "WeaponSound", "ZombiesSound", "ZombieSound", "Layer1", "Layer2" })
                new AudioMixerGroup(Mixer, group);
            StandIn.RegisterResource("Audio/Master", Mixer);
            foreach (var clip in new[] { "Menu", "Mob_Incoming", "Silencer" })
                StandIn.RegisterResource(clip == "Menu" ? "Audio/Menu" : clip, Clip(clip, 2f));
            StandIn.RegisterResource("UI_Template", new Material(Shader.Find("UI/Default")) { name = "UI_Template" });
        }

        /// <summary>A silent clip of a given length.</summary>
        public static AudioClip Clip(string name, float seconds)
        {
            return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        }
    }
}
