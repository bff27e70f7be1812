/*
 * Pulses a LayoutElement's minimum width and height between 75% and 100% of startSize, for example
 * 37.5 to 50, on unscaled time.
 */
using UnityEngine;
using UnityEngine.UI;
public class BounceIcon : MonoBehaviour
{
	public 	LayoutElement LE;
	public	float startSize = 50;
	void	Update ()
	{
		LE.minHeight = Mathf.Abs (Mathf.Sin (Time.realtimeSinceStartup*5)) *startSize*0.25f+startSize*0.75f;
		LE.minWidth = Mathf.Abs (Mathf.Sin (Time.realtimeSinceStartup*5)) *startSize*0.25f+startSize*0.75f;
	}
}
