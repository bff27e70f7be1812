/*
 * A camera-facing marker that waits for gameplay loading, then grows in near the camera and
 * shrinks away beyond FadeoutDistance. Start caches the transforms, starts the marker collapsed to
 * zero height and can tint it green or red from the parent InteractionTarget's Interactable state,
 * updating on each change. Update does nothing before loading finishes or while the marker is off
 * screen.
 */
using UnityEngine;
using System.Collections;

public class Billboard : MonoBehaviour {

	Transform CameraTransform;
	Transform thisTransform;
	public	bool InEndlessOnly = true;
	public bool Fadeout =true;
	public	float FadeoutDistance = 10;
	float	fadeouttime;
	public	bool	isInteractionTarget = true;
	InteractionTarget target;
	bool	isEndless;
	bool	Loaded;
	bool	isVisible;
	const int speed = 8;
	Material	CurrentMaterial;
	float	Distance;
	Vector3	ZeroScale;
	Vector3	BaseScale;
	IEnumerator Start()
	{
		while (!SingletonTemporary<LoadGameplayComponent>.GetInstance().isLoaded) {
			yield return null;
				}
		
		Loaded = true;
		// The ?? operator keeps any transform that is already cached.
		CameraTransform = CameraTransform ?? Camera.main.transform;
		thisTransform = thisTransform ?? transform;
		isEndless = Singleton<Levels_Manager>.GetInstance().currentLevel.isArena;
		BaseScale = transform.localScale;
		// The collapsed state has zero height and 1.5 times the base width.
		ZeroScale = new Vector3 (BaseScale.x * 1.5f, 0, BaseScale.z);
		GetMaterial ();
		CurrentMaterial.SetFloat ("_Alpha", 1);
		transform.localScale = ZeroScale;
		if (isInteractionTarget) {
			target = GetComponentInParent<InteractionTarget>();
			target.onInteractableChanged+= UpdateTarget;
			UpdateTarget();
				}
	}

	void OnDestroy()
	{
		if (target != null)
			target.onInteractableChanged -= UpdateTarget;
	}

	void UpdateTarget()
	{
		CurrentMaterial.SetColor("_Color",target.Interactable?Color.green:Color.red);
	}

	void	GetMaterial()
	{
		CurrentMaterial = GetComponent<MeshRenderer>().material;
	}

	void OnBecameVisible()
	{
		isVisible = true;
		}

		void OnBecameInvisible()
	{
		isVisible = false;
		
	}

	void	Update () {
		if (!Loaded)
						return;
		if (!isVisible)
						return;

		if (InEndlessOnly && !isEndless) {
			// Markers flagged InEndlessOnly are destroyed outside arena levels, but only once they
			// first become visible.
			Destroy(gameObject);
			return;
				}

		if (Fadeout) {
						// Distance is the squared distance over the squared FadeoutDistance,
						// clamped to 0..1. With FadeoutDistance 10, shrinking starts only at about
						// 9.95 units, where the ratio reaches 0.99.
						Distance = Mathf.Clamp (Vector3.SqrMagnitude (CameraTransform.position - thisTransform.position) / (FadeoutDistance * FadeoutDistance), 0, 1);
			if (Distance >= 0.99f) {

								if(fadeouttime > Mathf.Epsilon)
								{
									// fadeouttime moves within 0..1 at 8 per second, so a full
									// grow or shrink takes about an eighth of a second.
									fadeouttime -= Time.deltaTime * speed;
										fadeouttime = Mathf.Clamp (fadeouttime, 0, 1);
										// For fadeouttime t, height is t × base and width is
										// clamp(1.5 − 1.5t, 1, 1.5) × base; at t = 0.5 that gives
										// height 0.5 and width 1.
										transform.localScale = Vector3.Scale (BaseScale, (Vector3.up * Mathf.Lerp (0, 1, fadeouttime)) + (Vector3.right * Mathf.Clamp (Mathf.Lerp (1.5f, 0, fadeouttime), 1, 1.5f)) + Vector3.forward);
								
									// _Alpha is clamp(1 − 2t, 0, 1): it is 1 when collapsed and 0
									// from t = 0.5 upward.
									CurrentMaterial.SetFloat ("_Alpha", Mathf.Clamp (Mathf.Lerp (1, -1, fadeouttime), 0, 1));
								}
								else
								{
						// Once fully shrunk, Update returns before the rotation step.
						return;
								}
						} else {
								if(fadeouttime < 0.99f)
								{
									fadeouttime += Time.deltaTime * speed;
									fadeouttime = Mathf.Clamp (fadeouttime, 0, 1);
									transform.localScale = Vector3.Scale (BaseScale, (Vector3.up * Mathf.Lerp (0, 1, fadeouttime)) + (Vector3.right * Mathf.Clamp (Mathf.Lerp (1.5f, 0, fadeouttime), 1, 1.5f)) + Vector3.forward);
									CurrentMaterial.SetFloat ("_Alpha", Mathf.Clamp (Mathf.Lerp (1, -1, fadeouttime), 0, 1));

								}
			}
				}
				// Keeping only the Y Euler angle turns the marker about the vertical axis only.
				transform.rotation = Quaternion.Euler (Vector3.Scale (Quaternion.LookRotation (CameraTransform.position - thisTransform.position).eulerAngles, Vector3.up));
	}
}
