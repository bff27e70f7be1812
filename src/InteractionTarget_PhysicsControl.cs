using System.Collections;
using UnityEngine;

/// <summary>
/// Scripted kill: the object is dropped onto the boss, which then plays its death animation.
/// </summary>
public class InteractionTarget_PhysicsControl : InteractionTarget
{
	public Animator BossAnimator;

	public string text;

	public AudioClip InteractSound;

	public bool NextScriptStep;

	public bool InteractableByDefault = true;

	protected override void Init()
	{
		Interactable = InteractableByDefault;
	}

	public override void isPlayer()
	{
		SingletonTemporary<InteractionManager>.GetInstance().SetTarget(this, TimeToFill, text);
	}

	public override void NotPlayer(Collider other)
	{
	}

	public override void Interact(bool byscript = false)
	{
		// Calling on an inactive object does nothing.
		if (isActiveAndEnabled)
		{
			StartCoroutine(BossKiller());
		}
	}

	IEnumerator BossKiller()
	{
		// Disabled first so a second interaction cannot restart the sequence.
		Interactable = false;
		SingletonTemporary<InteractionManager>.GetInstance().ClearTarget(this);
		GetComponent<Rigidbody>().isKinematic = false;
		// Waits 1.5 s for the fall before the death animation, shake and next script step. The
		// Shake step's handler moves the script on, once, as the next script step.
		yield return new WaitForSeconds(1.5f);
		BossAnimator.CrossFade(Animator.StringToHash("Base.Death1"), 0.1f);
		CharacterMoveAndLook.GetInstance().ShakeAmplitude = 1f;
		SingletonTemporary<ScriptEditor>.GetInstance().SendMessage("Shake", 2f);
		// The main camera needs a PlaySound receiver that takes the clip name.
		if (InteractSound != null) Camera.main.SendMessage("PlaySound", InteractSound.name);
	}

	public override void Drop()
	{
		// For interface independence
	}

	public void Enable()
	{
		Interactable = true;
	}

	public void Disable()
	{
		Interactable = false;
	}
}
