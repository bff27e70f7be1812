using UnityEngine;

/// <summary>
/// Particle system controller. Starts and stops particle system when component enables/disables
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class EffectController : MonoBehaviour {

    /// <summary>
    /// Links to Particle system component
    /// </summary>
    public ParticleSystem particles;

    /// <summary>
    /// Plays PS
    /// </summary>
    void OnEnable()
    {
        // Fetches the component on every enable, so a link set in the inspector is overwritten.
        particles = GetComponent<ParticleSystem>();
        particles.Play();
    }
    /// <summary>
    /// Stops PS
    /// </summary>
    void OnDisable()
    {
        particles.Stop();
        // Clear removes live particles, so no leftovers show on the next enable.
        particles.Clear();
    }
}
