/*
 * In Awake, randomizes the attached AudioSource's volume within ±20%, its pitch to 0.8..1.2, and
 * its start time within the clip; for example, volume 0.5 becomes 0.4..0.6.
 */
using UnityEngine;

public class AudioRandomizer : MonoBehaviour
{

	// Use this for initialization
	void	Awake () {
		AudioSource source = gameObject.GetComponent<AudioSource>();
		source.volume = Random.Range (source.volume - source.volume/5, source.volume + source.volume/5);
		source.pitch = Random.Range (0.8f,1.2f);
		source.time = Random.Range (0,source.clip.length);
		
	}   
}
