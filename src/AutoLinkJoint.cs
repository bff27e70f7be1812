/*
 * In Awake, connects this object's CharacterJoint to the first Rigidbody found from the parent
 * upward, or logs when there is no joint.
 */
using UnityEngine;

public class AutoLinkJoint : MonoBehaviour {

	CharacterJoint Joint;
	Rigidbody rb;
	void	Awake () {
		Joint = GetComponent<CharacterJoint> ();
		if (Joint != null) {
			// The search starts at the parent, so a Rigidbody on this object is never chosen.
			rb = transform.parent.GetComponentInParent<Rigidbody>();
			Joint.connectedBody = rb;
			
				} else {
			Singleton<Dispather>.GetInstance().Logger.WriteLog(gameObject.name, " unable to find rigidbody in parents");
				}
	}

}
