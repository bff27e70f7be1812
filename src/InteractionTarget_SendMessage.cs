 /*
  * An interaction target that registers itself with InteractionManager when the player is
  * detected. On Interact it advances ScriptEditor one step, optionally plays a sound, clears
  * itself as the target and, by default, destroys its GameObject.
  */
 using UnityEngine;

public class InteractionTarget_SendMessage: InteractionTarget
{
	public string text;
	public AudioClip InteractSound;
	public bool NextScriptStep;
	public bool InteractableByDefault = true;
	public bool SelfDestruct = true;

	protected override void Init()
	{
		Interactable = InteractableByDefault;
	}

	public override void isPlayer()
	{
		SingletonTemporary<InteractionManager>.GetInstance().SetTarget(this,TimeToFill,text,true);
	}

	public override void NotPlayer(Collider other)
	{
	}

	public override void Interact(bool byscript=false)
	{
        SingletonTemporary<ScriptEditor>.GetInstance().NextStep();

		if (InteractSound!=null) {
			// The main camera receives PlaySound with only the clip's name, so the clip must be
			// findable by that name on the receiving side.
			Camera.main.SendMessage ("PlaySound", InteractSound.name);
		}
		SingletonTemporary<InteractionManager>.GetInstance().ClearTarget(this);
		if (SelfDestruct)
		Destroy(gameObject);
	}

	public override void Drop()
	{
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
