/*
 * On start, sets this object's camera to sort opaque geometry front to back before drawing it.
 */
using UnityEngine;

public class CameraSettings : MonoBehaviour
{
	private void Start ()
	{
		var c = GetComponent<Camera>();

		c.opaqueSortMode = UnityEngine.Rendering.OpaqueSortMode.FrontToBack;
	}
}
