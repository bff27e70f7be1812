/*
 * Sets the global time scale and, unless told not to, the Master mixer's exposed Pitch parameter
 * to the same value.
 */
using UnityEngine;
using UnityEngine.Audio;

public class TimeController : Singleton<TimeController>
{
    public AudioMixer Master;
    public void SetTimeScale(float scale, bool setpitch = true)
    {
        // A scale of 0 freezes scaled time, which also suspends WaitForSeconds coroutines
        // elsewhere.
        Time.timeScale = scale;
        //Pitching
        if (setpitch)
        Master.SetFloat("Pitch", scale);
    }
}
