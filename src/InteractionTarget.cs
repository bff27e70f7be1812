/*
 * Base for objects the player uses through InteractionManager. Start waits frame by frame until
 * LoadGameplayComponent reports loaded and then runs the subclass Init. Trigger contacts from a
 * Player-tagged collider go to isPlayer while Interactable; leaving the trigger as Player clears
 * the target. Setting Interactable to false also clears this target, and every set raises
 * onInteractableChanged.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class InteractionTarget : MonoBehaviour
{
	private bool _Interactable;
	public Action onInteractableChanged;
	public float TimeToFill;

	public bool Interactable
	{
		get { return _Interactable; }

		set
		{
			_Interactable = value;

			if (!value)
			{
				SingletonTemporary<InteractionManager>.GetInstance().ClearTarget(this);
			}

			if (onInteractableChanged != null)
			{
				onInteractableChanged();
			}
		}
	}

	private IEnumerator Start()
	{
		while (!SingletonTemporary<LoadGameplayComponent>.GetInstance().isLoaded)
		{
			yield return null;
		}
		Init();
	}

	protected abstract void Init();

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player" && Interactable)
		{
			isPlayer();
		}
		else
		{
			// A Player contact while not Interactable lands here too, not only other colliders.
			NotPlayer(other);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player")
		{
			SingletonTemporary<InteractionManager>.GetInstance().ClearTarget(this);
		}
	}

	public abstract void isPlayer();

	public abstract void NotPlayer(Collider other);

	public abstract void Interact(bool byscript = false);

	public abstract void Drop(); // For interface independence
}
