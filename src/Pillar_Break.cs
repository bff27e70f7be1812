/*
 * Break hides this object by deactivating it rather than destroying it.
 */
using UnityEngine;

public class Pillar_Break : MonoBehaviour {

    public void Break() {
        gameObject.SetActive(false);
    }
	
}
