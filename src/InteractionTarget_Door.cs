/*
 * A door built from moving and rotating transforms that animate between closed and open poses,
 * keeping a NavMeshObstacle, an OcclusionPortal, button materials and move and stop sounds in
 * step. Interact flips State at once and starts IEOpen or IEClose. Both coroutines share the time
 * field, so reversing mid-motion continues from the current pose. Locking makes the door
 * non-interactable, closes it if open and repaints the buttons. A positive CallDelay first holds
 * the door as a timed call before it opens. Lock changes need Init to have run, because Init
 * fetches the obstacle, portal and audio source.
 */
using UnityEngine;

public class InteractionTarget_Door : InteractionTarget
{
	private enum _State { Open, Close }

	/// <summary>
	/// The starting state comes from the inspector; Init applies its pose, portal and obstacle.
	/// </summary>
	[SerializeField]
	private _State State = _State.Close;

	/// <summary>
	/// Holds +1 or -1 and scales only the open Euler angles, so the closed pose is the same for
	/// both swing directions.
	/// </summary>
	private int RotationDirection = 1;

	[SerializeField]
	private bool _isLocked;

	public float CallDelay;

	public MeshRenderer[] Buttons;

	public Material Locked;
	public Material Unlocked;
	public Material Wait;

	public AudioClip MoveSound;
	public AudioClip StopSound;
	AudioSource Source;

	NavMeshObstacle Obstacle;
	OcclusionPortal Portal;

	public float speed = 1;
	public Transform[] MovingObjects;
	public Vector3[] MovingObjectsClosed;
	public Vector3[] MovingObjectsOpen;
	public Transform[] RotatingObjects;
	public Vector3[] RotatingObjectsClosed;
	public Vector3[] RotatingObjectsOpen;

	/// <summary>
	/// Animation progress, where 0 is the closed pose and 1 the open pose. IEOpen raises it and
	/// IEClose lowers it.
	/// </summary>
	float time;

	public bool isLocked
	{
		get { return _isLocked; }

		set
		{
			_isLocked = value;

			OnLockedChange();
		}
	}

	void OnLockedChange()
	{
		Interactable = !_isLocked;

		if (State == _State.Open && _isLocked)
		{
			// Halts a running IEOpen, including a pending call delay, before turning back.
			StopAllCoroutines();
			Close();
		}

		SetButtonsMaterial(_isLocked ? Locked : Unlocked);

		// Close has already set State to Close, so locking an open door hides the space behind at
		// once, not when IEClose finishes.
		Portal.open = State == _State.Open;
	}

	void SetButtonsMaterial(Material material)
	{
		for (int i = 0; i < Buttons.Length; i++)
		{
			Buttons[i].sharedMaterial = material;
		}
	}

	protected override void Init()
	{
		Obstacle = GetComponent<NavMeshObstacle>();

		Portal = GetComponent<OcclusionPortal>();

		var group = new System.Collections.Generic.List<UnityEngine.Audio.AudioMixerGroup>();
		group.AddRange(Resources.FindObjectsOfTypeAll<UnityEngine.Audio.AudioMixerGroup>());

		Source = gameObject.AddComponent<AudioSource>();
		// Routes the door's sound to the loaded mixer group named "Effects". If no group has that
		// name, List.Find yields null and the source gets no mixer group.
		Source.outputAudioMixerGroup = group.Find(query => query.name == "Effects");

		Interactable = !_isLocked;

		SetButtonsMaterial(_isLocked ? Locked : Unlocked);

		Portal.open = State == _State.Open;

		SetObjectsTransforms();
	}

	void SetObjectsTransforms()
	{
		for (int i = 0; i < MovingObjects.Length; i++)
		{
			// The Open and Closed arrays must be at least as long as MovingObjects, since they
			// share the index.
			MovingObjects[i].localPosition = (State == _State.Open ? MovingObjectsOpen[i] : MovingObjectsClosed[i]);
		}

		for (int i = 0; i < RotatingObjects.Length; i++)
		{
			// Only the open angles take RotationDirection, matching how IEOpen and IEClose
			// interpolate.
			RotatingObjects[i].localRotation = (State == _State.Open ? Quaternion.Euler(RotationDirection * RotatingObjectsOpen[i]) : Quaternion.Euler(RotatingObjectsClosed[i]));
		}

		Obstacle.enabled = State == _State.Close;
	}

	public override void isPlayer()
	{
		UpdateTarget();
	}

	public override void NotPlayer(Collider other)
	{
	}

	public override void Interact(bool byscript = false)
	{
		// Script calls pass byscript as true and bypass the lock; the player cannot use a locked
		// door.
		if (isLocked && !byscript)
		{
			return;
		}

		// Stops the other coroutine so only one of them changes time.
		StopAllCoroutines();

		if (State == _State.Open)
		{
			Close();
		}
		else
		{
			Open();
		}

		// Script-driven moves leave the player's prompt as it is.
		if (!byscript)
		{
			UpdateTarget();
		}
	}

	void Open()
	{
		if (State == _State.Open)
		{
			return;
		}

		// Only a single-leaf door chooses a swing direction. If the camera-to-leaf direction
		// points along transform.up, the door gets +1; if against it, -1. A zero dot product also
		// counts as +1 under Mathf.Sign.
		if (RotatingObjects.Length == 1)
		{
			// Expects the leaf's first child to carry a MeshRenderer, whose bounds centre is the
			// aim point.
			GameObject rotobject = RotatingObjects[0].transform.GetChild(0).gameObject;

			Vector3 targetpos = rotobject.GetComponent<MeshRenderer>().bounds.center;

			Vector3 playertotarget = Vector3.Normalize(targetpos - Camera.main.transform.position);

			RotationDirection = (int) Mathf.Sign(Vector3.Dot(playertotarget, transform.up));
		}

		State = _State.Open;

		PlaySound(MoveSound, true);

		// Coroutines cannot start on an inactive object, so an inactive door only changes State
		// here.
		if (isActiveAndEnabled)
		{
			StartCoroutine(IEOpen());
		}
	}

	System.Collections.IEnumerator IEOpen()
	{
		// The delay is consumed in place. For example, a CallDelay of 3 holds the door about 3 s
		// with Wait buttons and no interaction, then becomes 0, so later opens skip it and
		// UpdateTarget offers "Open" instead of "Call".
		if (CallDelay > Mathf.Epsilon)
		{
			Interactable = false;
			// Advances the script once, at the moment the call starts.
			SingletonTemporary<ScriptEditor>.GetInstance().NextStep();
			SetButtonsMaterial(Wait);

			while (CallDelay > 0)
			{
				CallDelay -= Time.deltaTime;
				yield return null;
			}
			CallDelay = 0;

			Interactable = !_isLocked;
			SetButtonsMaterial(_isLocked ? Locked : Unlocked);
		}

		// The space behind shows from the moment the door starts to move.
		Portal.open = true;

		while (time < 1)
		{
			for (int i = 0; i < MovingObjects.Length; i++)
			{
				MovingObjects[i].localPosition = Vector3.Lerp(MovingObjectsClosed[i], MovingObjectsOpen[i], time);
			}

			for (int i = 0; i < RotatingObjects.Length; i++)
			{
				RotatingObjects[i].localRotation = Quaternion.Lerp(Quaternion.Euler(RotatingObjectsClosed[i]), Quaternion.Euler(RotationDirection * RotatingObjectsOpen[i]), time);
			}

			// At speed 1 a full swing takes about 1 s; at speed 2, about 0.5 s.
			time += Time.deltaTime * speed;

			yield return null;
		}

		// The last step can overshoot 1 (for example 1.02), so the pose is snapped and time is
		// pinned to exactly 1.
		SetObjectsTransforms();
		time = 1;
		yield return null;

		PlaySound(StopSound, false);

		// The obstacle turns off only after opening finishes, while IEClose turns it on at the
		// start, so navigation treats the door as blocking during any movement.
		Obstacle.enabled = false;
	}

	void Close()
	{
		if (State == _State.Close)
		{
			return;
		}

		State = _State.Close;

		PlaySound(MoveSound, true);

		if (isActiveAndEnabled)
		{
			StartCoroutine(IEClose());
		}
	}

	System.Collections.IEnumerator IEClose()
	{
		Obstacle.enabled = true;

		while (time > 0)
		{
			for (int i = 0; i < MovingObjects.Length; i++)
			{
				MovingObjects[i].localPosition = Vector3.Lerp(MovingObjectsClosed[i], MovingObjectsOpen[i], time);
			}

			for (int i = 0; i < RotatingObjects.Length; i++)
			{
				RotatingObjects[i].localRotation = Quaternion.Lerp(Quaternion.Euler(RotatingObjectsClosed[i]), Quaternion.Euler(RotationDirection * RotatingObjectsOpen[i]), time);
			}

			time -= Time.deltaTime * speed;

			yield return null;
		}

		// Snaps past any undershoot below 0, as in IEOpen.
		SetObjectsTransforms();
		time = 0;
		// Only once fully closed does the space behind stop showing.
		Portal.open = false;
		yield return null;

		PlaySound(StopSound, false);
	}

	void UpdateTarget()
	{
		SingletonTemporary<InteractionManager>.GetInstance().ClearTarget(this);

		if (!isLocked)
		{
			// An open door offers "Close". A closed door offers "Call" while a call delay is
			// pending, otherwise "Open". A locked door is only cleared.
			SingletonTemporary<InteractionManager>.GetInstance().SetTarget(this, TimeToFill, (State == _State.Open) ? "Close" : (CallDelay > Mathf.Epsilon ? "Call" : "Open"));
		}
	}

	public override void Drop()
	{
		// For interface independence
	}

	public void Lock()
	{
		isLocked = true;
	}

	public void Unlock()
	{
		isLocked = false;
	}

	void PlaySound(AudioClip clip, bool loop)
	{
		// The looping MoveSound keeps playing until the StopSound call replaces it here.
		Source.Stop();

		Source.clip = clip;
		Source.loop = loop;

		Source.Play();
	}
}
