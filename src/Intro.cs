/*
 * On the first run, fades the logo in, holds it for half a second, calls Utils.GenuineCheck, fades
 * the logo out, and then fades the back image to clear. Later runs hide both images at once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Fades the logo in and out once per run; shown is static so later scene loads skip to hiding the
/// images.
/// </summary>
public class Intro : MonoBehaviour {
    public Image Logo;
    public Image LogoBack;

    private float t;
    public static bool shown;

    IEnumerator Start() {
        if(!shown) {
            Logo.color = Color.black;
            LogoBack.color = Color.black;
            yield return null;
            t = 0;
            while(t < 1f) {
                Logo.color = Color.Lerp(Color.black, Color.white, t);
                // Halving deltaTime makes each logo fade last about two seconds, while the
                // back-image fade below lasts about one.
                t += Time.deltaTime/2;
                yield return null;
            }
            Logo.color = Color.white;
            yield return new WaitForSeconds(0.5f);
            Utils.GenuineCheck();

            t = 0;
            while(t < 1f) {
                Logo.color = Color.Lerp(Color.white, Color.black, t);
                t += Time.deltaTime / 2;
                yield return null;
            }
            Logo.color = Color.black;
        }

        Logo.gameObject.SetActive(false);

        if(!shown) {
            t = 0;
            while(t < 1f) {
                LogoBack.color = Color.Lerp(Color.black, Color.clear, t);
                t += Time.deltaTime;
                yield return null;
            }
        }

        LogoBack.gameObject.SetActive(false);
        // shown is set only after the whole sequence, so a scene left mid-intro plays the intro
        // again next time.
        shown = true;

        yield return null;
    }
}
