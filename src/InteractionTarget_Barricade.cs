/*
 * A barricade whose AI_Agent health drives both its mesh and its prompt. Init hooks the mesh swap
 * and radar update onto health changes, then starts the barricade at 0 health in arena levels
 * (destroyed and usable) or 300 elsewhere. Interact toggles between rebuilding and destroying, and
 * UpdateTarget then re-registers the prompt for the new state.
 */
using UnityEngine;

public class InteractionTarget_Barricade : InteractionTarget
{
	public GameObject Full;
	public GameObject Half;
	public GameObject Destroyed;

	private AI_Agent aiAgent;

	protected override void Init()
	{
		aiAgent = aiAgent ?? GetComponent<AI_Agent>();
		// Subscribed before Health is assigned, so any change event from that assignment already
		// updates the meshes.
		aiAgent.OnHealthChanged += ShowBarricadeMesh;
		aiAgent.Health = Levels_Manager.GetInstance().currentLevel.isArena ? 0 : 300;
		Interactable = aiAgent.Health == 0;

		// Subscribed only after Interactable is known, because Radar copies it into ShowOnRadar.
		aiAgent.OnHealthChanged += Radar;
	}

	private void Radar()
	{
		aiAgent.ShowOnRadar = Interactable;
	}

	private void ShowBarricadeMesh()
	{
		// With a BaseHealth of 300 the threshold is 150. Health 200 shows Full, 150 shows Half
		// because it is not above 150, and 0 shows Destroyed.
		Full.SetActive(aiAgent.Health > aiAgent.BaseHealth / 2);
		Half.SetActive(aiAgent.Health > 0 && !(aiAgent.Health > aiAgent.BaseHealth / 2));
		Destroyed.SetActive(aiAgent.Health <= 0);

		if (aiAgent.Health <= 0)
		{
			aiAgent.Die();
			SingletonTemporary<InteractionManager>.GetInstance().ClearTarget(this);
		}
	}

	public void CoolDown()
	{
		// Invoke finds the method by its name string, so renaming SetInteractable stops this from
		// working without any compile error.
		Invoke("SetInteractable", 60);
	}

	private void SetInteractable()
	{
		Interactable = true;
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
		// Rebuilding restores it to full BaseHealth. Destroying sets health to 0, which triggers
		// Die through ShowBarricadeMesh.
		if (aiAgent.Health <= 0)
		{
			Dispather.GetInstance().Achievements.UnlockAchievement(AchievementListZD1.achievement_eat_this);
			aiAgent.Health = aiAgent.BaseHealth;
			Interactable = true;
		}
		else
		{
			Dispather.GetInstance().Achievements.UnlockAchievement(AchievementListZD1.achievement_i_gave_birth_to_you_ill_kill_you);
			aiAgent.Health = 0;
		}

		UpdateTarget();
	}

	private void UpdateTarget()
	{
		SingletonTemporary<InteractionManager>.GetInstance().ClearTarget(this);
		// Clears and then sets again so the manager gets the label for the current health:
		// "Destroy" while health is above 0, "Construct" once it reaches 0 or below.
		SingletonTemporary<InteractionManager>.GetInstance().SetTarget(this, TimeToFill, aiAgent.Health > 0 ? "Destroy" : "Construct", aiAgent.Health <= 0);
	}

	public override void Drop()
	{
		// For interface independence
	}
}
