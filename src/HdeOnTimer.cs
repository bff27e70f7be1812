/*
 * Hides its GameObject timer seconds after each enable, so a reused object hides itself again
 * every time it is shown.
 */
using UnityEngine;
using System.Collections;

public class HdeOnTimer : MonoBehaviour {

    public float timer = 0.2f;

    private void OnEnable() {
        if(isActiveAndEnabled) {
            StartCoroutine(Hide());
        }
    }

    private IEnumerator Hide() {
        yield return new WaitForSeconds(timer);
        gameObject.SetActive(false);
    }
}
