/*
 * Turns this object smoothly toward ObjectiveManager.Target each frame, and shows Arrow only while
 * a target is set.
 */
using UnityEngine;

public class Navigator : MonoBehaviour {
    public GameObject Arrow;
    [Range(1,10)]
    public float speed;

	
	// Update is called once per frame
	void Update () {
        if(ObjectiveManager.Target == null) {
            if(Arrow.activeSelf) {
                Arrow.SetActive(false);
            }
        } else {
            if(!Arrow.activeSelf) {
                Arrow.SetActive(true);
            }
            // Slerping by speed × deltaTime eases toward the target; for example, speed 5 at 60
            // fps closes about 8% of the remaining angle each frame.
            Quaternion lookRotation = Quaternion.LookRotation((ObjectiveManager.Target.position) - transform.position);
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, speed * Time.deltaTime);
        }
	}
}
