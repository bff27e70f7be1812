/*
 * Keeps a radar marker turned with the player and fading with its distance from the camera. Init
 * waits until the gameplay loader reports that loading is done, then caches the camera, the player
 * and the material; LateUpdate does nothing until then. Disabling stops the wait and clears
 * Loaded, so each enable starts the wait again. Markers set to InEndlessOnly destroy themselves on
 * non-arena levels.
 */
using UnityEngine;
using System.Collections;

public class RadarMark : MonoBehaviour {
    public bool Fadeout = true;
    public bool Rotate = true;
    public bool InEndlessOnly;

    public float FadeoutDistance = 13.4f;

    private Transform Player;
    private Transform CameraTransform;
    private Transform thisTransform;
    private Vector3 angle = new Vector3(90f, 0, 0);
    private Material CurrentMaterial;
    private float Distance;

    private bool isEndless;

    private bool Loaded;

    private bool isVisible;

    void OnEnable() {
        if(isActiveAndEnabled) {
            StartCoroutine(Init());
        }
    }

    void OnDisable() {
        StopAllCoroutines();
        Loaded = false;
    }

    public void GetMaterial() {
        // The material is fetched once; accessing .material gives this renderer its own copy, so
        // alpha changes affect only this marker.
        CurrentMaterial = CurrentMaterial ?? GetComponent<MeshRenderer>().material;
    }

    private IEnumerator Init() {
        // Waits one frame at a time while a loader exists and has not finished loading.
        while(SingletonTemporary<LoadGameplayComponent>.GetInstance() != null && !SingletonTemporary<LoadGameplayComponent>.GetInstance().isLoaded) {
            yield return null;
        }

        Loaded = true;
        CameraTransform = SingletonTemporary<LoadGameplayComponent>.GetInstance().MainCamera.transform;
        thisTransform = transform;
        Player = SingletonTemporary<LoadGameplayComponent>.GetInstance().PlayerTransform;
        GetMaterial();

        isEndless = Singleton<Levels_Manager>.GetInstance().currentLevel.isArena;
    }
   
    void LateUpdate() {
        if(!Loaded) return;

        if(InEndlessOnly && !isEndless) {
            Destroy(gameObject);
            return;
        }


        if(Fadeout && CameraTransform && thisTransform && CurrentMaterial) {
            // The ratio is squared distance over squared FadeoutDistance, so 0.99 is about 99.5%
            // of the range, roughly 13.3 units by default.
            Distance = Mathf.Clamp((Vector3.SqrMagnitude(CameraTransform.position - thisTransform.position)) / (FadeoutDistance * FadeoutDistance), 0, 1);
            if(Distance > 0.99f) {
                CurrentMaterial.SetFloat("_Alpha", 0);
                return;
            }
            // The tenth power keeps the marker almost opaque until it nears the edge: at half the
            // range the ratio is 0.25, and alpha stays above 0.999999.
            Distance = Distance * Distance * Distance * Distance * Distance * Distance * Distance * Distance * Distance * Distance;
            CurrentMaterial.SetFloat("_Alpha", 1 - Distance);
        }

        if(Rotate && Player) {
            // The marker copies the player's local rotation and then turns 90 degrees about its
            // own x axis.
            transform.rotation = Player.localRotation;
            transform.Rotate(angle);
        }
    }
}
