/*
 * Runs a level's scripted sequence. Once gameplay has loaded, it reads the level's binary script
 * and turns each row into a ScriptEntry with typed data. It then plays the entries one at a time
 * by sending each entry's method name as a Unity message to this object. Each handler does its
 * work and usually calls NextStep to run the next entry; a handler that does not call it pauses
 * the script until something else calls NextStep or SkipDialogue, or an Invoke timer fires. The
 * shared index field marks the current entry, and CheckpointLoaded keeps NextStep and SkipDialogue
 * idle until any saved checkpoint has been restored. Long localized dialogues are split into extra
 * script entries inserted during play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Handlers below are private methods that ExecuteScript reaches by name through SendMessage. A
/// handler's name must match a Methods name, and its parameter type must match the Data type Parse
/// produces for that row.
/// </summary>
public class ScriptEditor : SingletonTemporary<ScriptEditor>
{
	/// <summary>
	/// One raw row of the level script as deserialized: the step's method and its unparsed
	/// parameter text, which Parse turns into a ScriptEntry.
	/// </summary>
	[Serializable]
	public class Script
	{
		public Methods methodname;
		public string parameters;
	}

	/// <summary>
	/// A parsed step. Method is the message name ExecuteScript sends. Data is null, bool, float,
	/// string, Vector2 or Vector3, as Parse decided. isSkippable marks steps that LoadCheckpoint
	/// does not replay when restoring a checkpoint.
	/// </summary>
	[Serializable]
	public class ScriptEntry
	{
		public string Method;
		public object Data;
		public bool isSkippable;

		public ScriptEntry(string method, object data, bool isSkippable = false)
		{
			this.Method = method;
			this.Data = data;
			this.isSkippable = isSkippable;
		}
	}

	/// <summary>
	/// One dialogue line: the speaking actor and its text. ShowDialogue checks the text as a
	/// localization key, while the chunk entries made by AddSplittedDialogue hold text that has
	/// already been localized.
	/// </summary>
	[Serializable]
	public class DialogueEntry
	{
		public Dialogue.Actors actor;
		public string Text;
	}

	/// <summary>
	/// Each name is sent as a message by ExecuteScript, so it must match a handler method here.
	/// Members without an explicit value continue from the previous one, so WaitForAction is 20,
	/// LockDoor is 21 and ArenaOn is 43. Parse drops any negative value, so Comment rows never
	/// become steps.
	/// </summary>
	[Serializable]
	public enum Methods
	{
		Comment = -1,

		GoTo = 1,
		GoToHidden,
		GoToAIAgent,

		ShowObject = 5,
		HideObject,

		SetFragGoal = 7,
		SetTimerGoal,

		ShowDialogue = 10,

		TeleportPlayerTo = 11,
		RotatePlayerAs = 12,

		WaitForTimer = 19,
		WaitForAction,

		LockDoor,
		UnlockDoor,

		EnableInteraction,
		DisableInteraction,
		Interact,

		PlayLoop = 27,
		StopLoop,

		EndOfLevel = 30,
		ResetPlayerItems = 31,
		DisableMoving = 32,
		EnableMoving = 33,
		InifinityAmmo = 39,
		InfinityFlashlight = 40,
		StartSpawn = 41,
		StopSpawn = 42,
		ArenaOn,
		ArenaOff,
		SpawnMob = 45,
		EnableMob = 46,
		DisableMob = 47,

		Kill = 50,
		DestroyObject = 51,
		Explode = 52,

		StartShake = 53,
		StopShake = 54,
		Shake = 55,
		SetShakeAmplitude = 56,

		LookAtSlow = 57,
		LookAt = 58,
		LookAtSlowAndBack = 59,
		LookAtAndBack = 60,

		ShowInteractTip = 61,
		ShowSilenceTip = 62,
		ShowFireTip = 63,
		
		/// <summary>
		/// LoadCheckpoint maps saved checkpoint IDs 0, 1 and 2 to these three names. It only
		/// restores anything when some entry's name contains Checkpoint.
		/// </summary>
		Checkpoint1 = 100,
		Checkpoint2,
		Checkpoint3,

		SwitchToLM = 200,
		SwitchToRandomLM,

		TakeMedkits = 300,
		TakeGrenades,
		TakeBatteries,
		TakeHeavyAmmo
	}

	/// <summary>
	/// Prefix for this component's log lines.
	/// </summary>
	private const string d = "ScriptEditor ";
	public TextAsset BinaryGameDatAsset;
	public BinaryGameScript binaryScript;
	public BinaryLocalization localization;

	private int cache;
	private Regex numberRegex, phraseparser;
	/// <summary>
	/// Position of the current entry in LevelScript. It is -1 before the first step, and NextStep
	/// increments it before running the entry.
	/// </summary>
	int index = -1;
	/// <summary>
	/// Stays false while LoadCheckpoint replays entries. As a result, the NextStep calls made by
	/// replayed handlers return at once, and the replay loop keeps control of index.
	/// </summary>
	bool CheckpointLoaded = false;

	/// <summary>
	/// The parsed steps in run order. Init fills it, and it grows during play when
	/// AddSplittedDialogue inserts dialogue chunks.
	/// </summary>
	List<ScriptEntry> LevelScript = new List<ScriptEntry>();

	/// <summary>
	/// phraseparser splits text at whitespace that follows a period, exclamation mark or question
	/// mark, leaving the punctuation with the sentence before it. numberRegex matches digit groups
	/// joined by dots, such as 3 or 1.5. A leading minus sign does not match, so -2 stays a string.
	/// </summary>
	public ScriptEditor()
	{
		this.phraseparser = new Regex(@"(?<=[\.!\?])\s+");

		this.numberRegex = new Regex(
 "^\\d+(\\.\\d+)*$",
 RegexOptions.IgnoreCase);
	}

	/// <summary>
	/// Waits until the gameplay loader reports isLoaded, then one more frame, so Init's object
	/// lookups run only after loading has finished.
	/// </summary>
	private IEnumerator Start()
	{
		while (!SingletonTemporary<LoadGameplayComponent>.GetInstance().isLoaded)
		{
			yield return null;
		}
		yield return null;

		Init();
	}	

	void Init()
	{
		// Without an assigned asset, the script is loaded from resources named after this scene.
		if (BinaryGameDatAsset == null)
		{
			binaryScript = BinarySerializer.DeserializeResources(gameObject.scene.name, false) as BinaryGameScript;
		}
		else
		{
			binaryScript = BinarySerializer.DeserializeAsset(BinaryGameDatAsset, false) as BinaryGameScript;
		}

		if (binaryScript == null)
		{
			Singleton<Dispather>.GetInstance().Logger.WriteLog(new object[] { "Cannot find Level GameScript" });
		}


		// Rebuilds the step list from scratch, with one Parse call per row in stored order.
		LevelScript.Clear();
		foreach (ScriptEditor.Script item in binaryScript.Script)
		{
			Parse(item.methodname, item.parameters);
		}

		// Checkpoint restore must come before the first NextStep: it sets index and
		// CheckpointLoaded, and until then NextStep returns without doing anything.
		LoadCheckpoint();
		
		Singleton<Dispather>.GetInstance().Logger.WriteLog(new object[] { d, "Blackout remove" });
		// Hides the Blackout object after the restore, then runs the entry after index.
		GameObject.Find("Blackout").SetActive(false);
		NextStep();
		
	}

	/// <summary>
	/// Only does work when the script has a checkpoint entry. The last stored checkpoint's ID picks
	/// the checkpoint method. Any other ID, such as the -1 written by EndOfLevel, leaves methodname
	/// empty, so the level starts from its first entry.
	/// </summary>
	public void LoadCheckpoint()
	{
		Singleton<Dispather>.GetInstance().Logger.WriteLog(new object[] { d, "Checkpoint ckeck" });

		if (LevelScript.FindAll(query => query.Method.Contains("Checkpoint")).Count > 0)
		{
			Singleton<Dispather>.GetInstance().Logger.WriteLog(new object[] { d, "Checkpoint found" });

			string methodname = string.Empty;
			List<LevelData.Checkpoint> checkpoints = PlayerBinaryDataManager.GetLevelData(Singleton<Levels_Manager>.GetInstance().currentLevel.ID).Checkpoints;
			// Takes the most recently stored checkpoint; a level with none saved yet starts fresh.
			LevelData.Checkpoint last = checkpoints.Count > 0 ? checkpoints[checkpoints.Count - 1] : new LevelData.Checkpoint();

			switch (last.CheckpointID)
			{
				case 0:
					methodname = ScriptEditor.Methods.Checkpoint1.ToString();
					break;
				case 1:
					methodname = ScriptEditor.Methods.Checkpoint2.ToString();
					break;
				case 2:
					methodname = ScriptEditor.Methods.Checkpoint3.ToString();
					break;
			}

			if (string.IsNullOrEmpty(methodname) == false)
			{
				Singleton<Dispather>.GetInstance().Logger.WriteLog(new object[] { d, "Checkpoint ", methodname });
				// First pass: moves index forward until the next entry is the checkpoint entry.
				// That entry's Data is the name of the object marking the restore point.
				while (LevelScript[index + 1].Method != methodname)
				{
					index++;
				}

				SetPlayerToPoint(GameObject.Find((string)LevelScript[index + 1].Data).transform);

				// Second pass: starts over and runs every non-skippable entry before the
				// checkpoint, such as ShowObject or LockDoor, so the world matches the saved
				// progress. For example, with entries ShowObject, ShowDialogue, Checkpoint2, it
				// runs ShowObject, skips the dialogue and stops with index 1, so Init's NextStep
				// runs Checkpoint2 itself.
				index = -1;
				while (LevelScript[index + 1].Method != methodname)
				{
					index++;
					if (LevelScript[index].isSkippable == false)
					{
						ExecuteScript();
					}
				}

				Singleton<Dispather>.GetInstance().Logger.WriteLog(new object[] { LevelScript[index + 1].Data });
			}
		}
		// Set whether or not a checkpoint was restored; from here on NextStep is allowed to run.
		CheckpointLoaded = true;
	}

	/// <summary>
	/// Casts a ray down from Point for up to 10 units and places the player so the bottom of its
	/// CharacterController rests on the hit point: the new position is hit.point minus center plus
	/// half the height. With height 2 and center (0, 1, 0), the origin lands just above hit.point.
	/// The player also takes Point's rotation.
	/// </summary>
	private void SetPlayerToPoint(Transform Point)
	{
		Transform PlayerTransform = GameObject.FindGameObjectWithTag("Player").transform;
		Ray ray = new Ray(Point.position, Vector3.down);

		RaycastHit hit;
		Physics.Raycast(ray, out hit, 10);

		var controller = PlayerTransform.gameObject.GetComponent<CharacterController>();
		PlayerTransform.position = hit.point - controller.center + new Vector3(0, controller.height / 2 + Mathf.Epsilon, 0);
		PlayerTransform.rotation = Point.rotation;
	}

	/// <summary>
	/// Starting at the current entry, skips every consecutive ShowDialogue entry, inserted chunks
	/// included, and runs the first entry of another kind. At the end of the script it runs
	/// nothing.
	/// </summary>
	public void SkipDialogue()
	{
		if (CheckpointLoaded == false)
		{
			return;
		}
		while (index < LevelScript.Count && LevelScript[index].Method == Methods.ShowDialogue.ToString())
		{
			index++;
		}
		if (index >= LevelScript.Count)
		{
			return;
		}
		ExecuteScript();
	}

	/// <summary>
	/// Moves to the next entry and runs it. Past the end it runs nothing, although index still
	/// grows.
	/// </summary>
	public void NextStep()
	{
		if (CheckpointLoaded == false)
		{
			return;
		}
		index++;
		if (index >= LevelScript.Count)
		{
			return;
		}
		ExecuteScript();
	}

	/// <summary>
	/// Sends the entry's Method as a message to this GameObject, with Data as the single argument
	/// when present. Because of DontRequireReceiver, a name with no matching method does nothing,
	/// and the script then stays on that step.
	/// </summary>
	void ExecuteScript()
	{
		if (LevelScript[index].Data != null)
		{
			Singleton<Dispather>.GetInstance().Logger.WriteLog(new object[] { LevelScript[index].Method, LevelScript[index].Data.ToString() });
			SendMessage(LevelScript[index].Method, LevelScript[index].Data, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			Singleton<Dispather>.GetInstance().Logger.WriteLog(new object[] { LevelScript[index].Method });
			SendMessage(LevelScript[index].Method, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Turns one raw row into a ScriptEntry appended to LevelScript. The listed methods change
	/// world or player state, so they are marked not skippable and checkpoint replay runs them. All
	/// other methods, including dialogue, waits and goals, are skippable.
	/// </summary>
	void Parse(Methods methodname, string input)
	{
		if ((int)methodname < 0)
		{
			return;
		}
		string method_name = methodname.ToString();
		bool isskipable;
		switch (methodname)
		{
			case ScriptEditor.Methods.ShowObject:
			case ScriptEditor.Methods.HideObject:
			case ScriptEditor.Methods.LockDoor:
			case ScriptEditor.Methods.UnlockDoor:
			case ScriptEditor.Methods.EnableInteraction:
			case ScriptEditor.Methods.DisableInteraction:
			case ScriptEditor.Methods.Interact:
			case ScriptEditor.Methods.PlayLoop:
			case ScriptEditor.Methods.StopLoop:
			case ScriptEditor.Methods.ResetPlayerItems:
			case ScriptEditor.Methods.DisableMoving:
			case ScriptEditor.Methods.EnableMoving:
			case ScriptEditor.Methods.InifinityAmmo:
			case ScriptEditor.Methods.InfinityFlashlight:
			case ScriptEditor.Methods.StartSpawn:
			case ScriptEditor.Methods.StopSpawn:
			case ScriptEditor.Methods.ArenaOn:
			case ScriptEditor.Methods.ArenaOff:
			case ScriptEditor.Methods.EnableMob:
			case ScriptEditor.Methods.DisableMob:
			case ScriptEditor.Methods.Kill:
			case ScriptEditor.Methods.DestroyObject:
			case ScriptEditor.Methods.SwitchToLM:
				isskipable = false;
				break;
			default:
				isskipable = true;
				break;
		}

		// An empty parameter gives null Data, which ExecuteScript sends without an argument.
		if (string.IsNullOrEmpty(input))
		{
			LevelScript.Add(new ScriptEntry(method_name, null, isskipable));
			return;
		}

		object data;

		string inputWithCase = input;
		// Type detection works on the lower-case copy, but a plain string keeps its original case
		// through inputWithCase.
		input = input.ToLower();

		// The comma count picks the type. One part becomes a bool, float or string, two become a
		// Vector2 and three a Vector3, all read with the invariant culture, so the decimal point
		// is a period. For example, "1.5,2" gives Vector2(1.5, 2), "12" gives 12f and "Door_A"
		// stays "Door_A". Four or more parts add no entry.
		switch (input.Split(new char[] { ',' }).Length)
		{
			case 0:
			case 1:
				// Only the whole argument "true" or "false" becomes a bool; an object name that
				// includes that text stays a string.
				if (input == "true")
				{
					LevelScript.Add(new ScriptEntry(method_name, true, isskipable));
					break;
				}
				if (input == "false")
				{
					LevelScript.Add(new ScriptEntry(method_name, false, isskipable));
					break;
				}
				if (!numberRegex.IsMatch(input))
				{
					LevelScript.Add(new ScriptEntry(method_name, inputWithCase, isskipable));
					break;
				}
				LevelScript.Add(new ScriptEntry(method_name, Convert.ToSingle(input, CultureInfo.InvariantCulture), isskipable));
				break;
			case 2:
				data = new Vector2(Convert.ToSingle(input.Split(new char[] { ',' })[0], CultureInfo.InvariantCulture), Convert.ToSingle(input.Split(new char[] { ',' })[1], CultureInfo.InvariantCulture));
				LevelScript.Add(new ScriptEntry(method_name, data, isskipable));
				break;
			case 3:
				data = new Vector3(Convert.ToSingle(input.Split(new char[] { ',' })[0], CultureInfo.InvariantCulture), Convert.ToSingle(input.Split(new char[] { ',' })[1], CultureInfo.InvariantCulture), Convert.ToSingle(input.Split(new char[] { ',' })[2], CultureInfo.InvariantCulture));
				LevelScript.Add(new ScriptEntry(method_name, data, isskipable));
				break;
		}		
	}

	/// <summary>
	/// Calls CollectAmmo once per loop pass, and the loop runs while i &lt; n. So 2 gives two
	/// pickups and 2.5 gives three. TakeBatteries, TakeGrenades and TakeMedkits follow the same
	/// pattern.
	/// </summary>
	private void TakeHeavyAmmo(float n)
	{
		Agent_Human player = Camera.main.GetComponent<Agent_Human>();
		for (int i = 0; i < n; i++)
		{
			player.CollectAmmo((int)Weapon.AmmoType.HeawyAmmo);
		}
		NextStep();
	}

	private void TakeBatteries(float n)
	{
		Agent_Human player = Camera.main.GetComponent<Agent_Human>();
		for (int i = 0; i < n; i++)
		{
			player.CollectAmmo((int)Weapon.AmmoType.Batteries);
		}
		NextStep();
	}

	private void TakeGrenades(float n)
	{
		Agent_Human player = Camera.main.GetComponent<Agent_Human>();
		for (int i = 0; i < n; i++)
		{
			player.CollectAmmo((int)Weapon.AmmoType.Grenades);
		}
		NextStep();
	}

	private void TakeMedkits(float n)
	{
		Agent_Human player = Camera.main.GetComponent<Agent_Human>();
		for (int i = 0; i < n; i++)
		{
			player.CollectAmmo((int)Weapon.AmmoType.Medkits);
		}
		NextStep();
	}

	/// <summary>
	/// Gives one battery, then clears the flashlight's collectable ammo type.
	/// </summary>
	private void InfinityFlashlight()
	{
		Agent_Human player = Camera.main.GetComponent<Agent_Human>();
		player.CollectAmmo((int)Weapon.AmmoType.Batteries);
		player.Flashlight.CollectableClipID = Weapon.AmmoType.None;
		NextStep();

	}

	/// <summary>
	/// Turns off every movement joystick found in the scene, leaving other joystick types as they
	/// are. EnableMoving reverses this.
	/// </summary>
	private void DisableMoving()
	{
		Joystick[] Joysticks = FindObjectsOfType<Joystick>();
		for (int i = 0; i < Joysticks.Length; i++)
		{
			if (Joysticks[i].ControllerType == Joystick._ControllerType.Movement)
			{
				Joysticks[i].enabled = false;
			}
		}
		NextStep();

	}

	private void EnableMoving()
	{
		Joystick[] Joysticks = FindObjectsOfType<Joystick>();
		for (int i = 0; i < Joysticks.Length; i++)
		{
			if (Joysticks[i].ControllerType == Joystick._ControllerType.Movement)
			{
				Joysticks[i].enabled = true;
			}
		}
		NextStep();

	}

	/// <summary>
	/// Clears the collectable ammo type of the first two weapon slots. ResetPlayerItems then fills
	/// those weapons' clips instead of emptying them.
	/// </summary>
	private void InifinityAmmo()
	{
		Agent_Human player = Camera.main.GetComponent<Agent_Human>();
		player.WeaponSlots[0].SlotWeapon.CollectableClipID = Weapon.AmmoType.None;
		player.WeaponSlots[1].SlotWeapon.CollectableClipID = Weapon.AmmoType.None;
		NextStep();

	}

	/// <summary>
	/// Restores base health and empties reserve ammo, medkits and grenades. A weapon in slot 0 or 1
	/// whose collectable type is None gets a full clip; any other weapon gets an empty clip.
	/// </summary>
	private void ResetPlayerItems()
	{
		Agent_Human player = Camera.main.GetComponent<Agent_Human>();
		player.Health = player.BaseHealth;

		player.WeaponSlots[0].SlotWeapon.Ammo = 0;
		player.WeaponSlots[1].SlotWeapon.Ammo = 0;

		if (player.WeaponSlots[0].SlotWeapon.CollectableClipID == Weapon.AmmoType.None)
		{
			player.WeaponSlots[0].SlotWeapon.Clip = (int)player.WeaponSlots[0].SlotWeapon.ClipSize;
		}
		else
		{
			player.WeaponSlots[0].SlotWeapon.Clip = 0;
		}

		if (player.WeaponSlots[1].SlotWeapon.CollectableClipID == Weapon.AmmoType.None)
		{
			player.WeaponSlots[1].SlotWeapon.Clip = (int)player.WeaponSlots[1].SlotWeapon.ClipSize;
		}
		else
		{
			player.WeaponSlots[1].SlotWeapon.Clip = 0;
		}

		player.Medkit.Ammo = 0;
		player.Medkit.Clip = 0;
		player.Grenade.Ammo = 0;
		player.Grenade.Clip = 0;

		NextStep();

	}

	/// <summary>
	/// Copies the named object's rotation to the player object held by the gameplay loader.
	/// </summary>
	private void RotatePlayerAs(string objectname)
	{
		Transform playerTransform = LoadGameplayComponent.GetInstance().PlayerGO.transform;
		Transform objectTransform = GameObject.Find(objectname).transform;

		playerTransform.rotation = objectTransform.rotation;
		NextStep();
	}

	/// <summary>
	/// Uses the same downward ground placement as SetPlayerToPoint but keeps the player's rotation,
	/// then advances.
	/// </summary>
	private void TeleportPlayerTo(string objectname)
	{
		Transform PlayerTransform = LoadGameplayComponent.GetInstance().PlayerGO.transform;
		Transform objectTransform = GameObject.Find(objectname).transform;

		Ray ray = new Ray(objectTransform.position, Vector3.down);

		RaycastHit hit;
		Physics.Raycast(ray, out hit, 10);

		var controller = PlayerTransform.GetComponent<CharacterController>();
		PlayerTransform.position = hit.point - controller.center + new Vector3(0, controller.height / 2 + Mathf.Epsilon, 0);
		NextStep();
	}

	/// <summary>
	/// The goal setters pass the value to ObjectiveManager and do not call NextStep, so the script
	/// stays on this step until something else advances it.
	/// </summary>
	private void SetFragGoal(float goal)
	{
		GameObject.Find("ObjectiveManager").SendMessage("SetFragGoal", goal);
	}

	private void SetTimerGoal(float goal)
	{
		GameObject.Find("ObjectiveManager").SendMessage("SetTimerGoal", goal);
	}

	/// <summary>
	/// Schedules NextStep after the given number of seconds, and the script resumes then.
	/// </summary>
	private void WaitForTimer(float timer)
	{
		Invoke("NextStep", timer);
	}

	private void StopLoop(string ObjectName)
	{
		GameObject.Find(ObjectName).GetComponent<AudioLoopPlayer>().Stop();
		NextStep();
	}

	private void PlayLoop(string ObjectName)
	{
		GameObject.Find(ObjectName).GetComponent<AudioLoopPlayer>().Play();
		NextStep();
	}

	/// <summary>
	/// The LookAt handlers pass the object's position to the camera controller, and the two flags
	/// choose slow turning and turning back afterwards. None of them call NextStep.
	/// </summary>
	private void LookAtSlow(string ObjectName)
	{
		Vector3 direction = GameObject.Find(ObjectName).transform.position;
		CharacterMoveAndLook.GetInstance().LookAt(direction, true, false);
	}

	private void LookAt(string ObjectName)
	{
		Vector3 direction = GameObject.Find(ObjectName).transform.position;
		CharacterMoveAndLook.GetInstance().LookAt(direction, false, false);
	}

	private void LookAtSlowAndBack(string ObjectName)
	{
		Vector3 direction = GameObject.Find(ObjectName).transform.position;
		CharacterMoveAndLook.GetInstance().LookAt(direction, true, true);
	}

	private void LookAtAndBack(string ObjectName)
	{
		Vector3 direction = GameObject.Find(ObjectName).transform.position;
		CharacterMoveAndLook.GetInstance().LookAt(direction, false, true);
	}

	/// <summary>
	/// Sets the amplitude that Shake reads and fades from.
	/// </summary>
	private void SetShakeAmplitude(float n)
	{
		CharacterMoveAndLook.GetInstance().ShakeAmplitude = n;
		NextStep();
	}

	private void StopShake()
	{
		CharacterMoveAndLook.GetInstance().StopShake();
		NextStep();
	}

	private void StartShake()
	{
		CharacterMoveAndLook.GetInstance().StartShake();
		NextStep();
	}

	/// <summary>
	/// Fades a shake over about n seconds. ShakeThat lowers the amplitude by amplitude/10/n every
	/// 0.1 seconds, which takes 10n ticks. With amplitude 1 and n 2, delta is 0.05 and the shake
	/// stops after 20 ticks, about 2 seconds. The script moves on at once without waiting.
	/// </summary>
	private void Shake(float n)
	{
		if (isActiveAndEnabled)
		{
			// Coroutines cannot start on an inactive component, so in that case the shake is
			// skipped.
			StartCoroutine(ShakeThat(CharacterMoveAndLook.GetInstance().ShakeAmplitude / 10 / n));
		}
		NextStep();
	}

	/// <summary>
	/// Remembers the amplitude, lowers it to zero or below, stops the shake, waits one frame, then
	/// restores the remembered amplitude so later shakes start from it.
	/// </summary>
	private IEnumerator ShakeThat(float delta)
	{
		var LastAmplitude = CharacterMoveAndLook.GetInstance().ShakeAmplitude;

		CharacterMoveAndLook.GetInstance().StartShake();

		while (CharacterMoveAndLook.GetInstance().ShakeAmplitude > 0)
		{
			yield return new WaitForSeconds(.1f);
			CharacterMoveAndLook.GetInstance().ShakeAmplitude -= delta;
		}
		CharacterMoveAndLook.GetInstance().StopShake();

		yield return null;

		CharacterMoveAndLook.GetInstance().ShakeAmplitude = LastAmplitude;

	}

	private void DisableMob()
	{
		Singleton<Dispather>.GetInstance().Respawner.Mob = false;
		NextStep();
	}

	private void EnableMob()
	{
		Singleton<Dispather>.GetInstance().Respawner.Mob = true;
		NextStep();
	}

	private void SwitchToRandomLM()
	{
		// Picks an index in the lightmap list. Night lightmaps also give the player one battery,
		// and TakeBatteries then moves the script on.
		int lightmapIndex = Utils.RandomRange(0, SingletonTemporary<Lightmap_Controller>.GetInstance().Lightmaps.Count - 1);
		SingletonTemporary<Lightmap_Controller>.GetInstance().LoadLM(lightmapIndex);

		if (SingletonTemporary<Lightmap_Controller>.GetInstance().Lightmaps[lightmapIndex].LightmapType == Lightmap_Controller._LigtmapType.Night)
		{
			TakeBatteries(1);
		}
		else NextStep();
	}

	private void SwitchToLM(string lightmap)
	{
		SingletonTemporary<Lightmap_Controller>.GetInstance().LoadLM(lightmap);
		NextStep();
	}

	/// <summary>
	/// Spawns the explosion effect at the named object's position, pointing up. The object itself
	/// is left in place.
	/// </summary>
	private void Explode(string ObjectName)
	{
		GameObject target = GameObject.Find(ObjectName);
		Singleton<EffectManager>.GetInstance().InstantiateEffect("Explosion", target.transform.position, Vector3.up);
		NextStep();
	}

	/// <summary>
	/// Spawns at a random point of the named SpawnArea. When the area returns no point, nothing
	/// spawns, but the script still advances.
	/// </summary>
	private void SpawnMob(string ObjectName)
	{
		SpawnPoint spawnpt = GameObject.Find(ObjectName).GetComponent<SpawnArea>().GetRandomPoint();
		if (spawnpt != null)
		{
			Singleton<Dispather>.GetInstance().Respawner.SpawnMob(spawnpt);
		}
		NextStep();
	}

	private void DestroyObject(string ObjectName)
	{
		Destroy(GameObject.Find(ObjectName));
		NextStep();
	}

	/// <summary>
	/// Saves a snapshot of the player's health, consumables, weapon keys and clip contents into the
	/// level's data under the given ID. Saving an existing ID overwrites that entry in place, and a
	/// new ID is appended. The extra weapon is read from the last weapon slot only when the player
	/// has one.
	/// </summary>
	private void Checkpoint(int index, string levelID)
	{
		Agent_Human player = Camera.main.GetComponent<Agent_Human>();

		LevelData data = PlayerBinaryDataManager.GetLevelData(levelID);
		LevelData.Checkpoint checkpoint = new LevelData.Checkpoint();
		checkpoint.CheckpointID = index;
		checkpoint.Health = player.Health;
		checkpoint.Medkits = player.Medkit.Ammo;
		checkpoint.MedkitsInClip = player.Medkit.Clip;
		checkpoint.Grenades = player.Grenade.Ammo;
		checkpoint.GrenadesInClip = player.Grenade.Clip;
		checkpoint.Batteries = player.Flashlight.Clip;
		checkpoint.LightWeapon = player.WeaponSlots[0].SlotWeapon.GoogleIAPKey;
		checkpoint.LightWeaponAmmoInClip = player.WeaponSlots[0].SlotWeapon.Clip;
		checkpoint.HeavyWeapon = player.WeaponSlots[1].SlotWeapon.GoogleIAPKey;
		checkpoint.HeavyWeaponAmmoInClip = player.WeaponSlots[1].SlotWeapon.Clip;
		checkpoint.HeavyWeaponAmmo = player.WeaponSlots[1].SlotWeapon.Ammo;

		if (player.HasExtraWeapon == true)
		{
			checkpoint.hasExtraWeapon = player.HasExtraWeapon;

			checkpoint.ExtraWeapon = player.WeaponSlots[player.WeaponSlots.Count - 1].SlotWeapon.GoogleIAPKey;
			checkpoint.ExtraWeaponAmmoInClip = player.WeaponSlots[player.WeaponSlots.Count - 1].SlotWeapon.Clip;
			checkpoint.ExtraWeaponAmmo = player.WeaponSlots[player.WeaponSlots.Count - 1].SlotWeapon.Ammo;
		}

		var currentCheckpointIndex = data.Checkpoints.FindIndex(query => query.CheckpointID == index);

		if (currentCheckpointIndex == -1)
		{
			data.Checkpoints.Add(checkpoint);
		}
		else
		{
			data.Checkpoints[currentCheckpointIndex] = checkpoint;
		}

		checkpoint.CollectedItems = player.Collected;

		PlayerBinaryDataManager.SetLevelData(levelID, data);
	}

	/// <summary>
	/// The argument is the marker object's name, which LoadCheckpoint reads instead. Each
	/// checkpoint handler saves, shows the localized notice and advances.
	/// </summary>
	private void Checkpoint1(string position)
	{
		Checkpoint(0, Singleton<Levels_Manager>.GetInstance().currentLevel.ID);
		SingletonTemporary<MessageBox>.GetInstance().ShowMessage(Singleton<LocalizationManager>.GetInstance().Localize("<Checkpoint>"), MessageBox.MessageType.Done, 2, .3f);
		NextStep();
	}

	private void Checkpoint2(string position)
	{
		Checkpoint(1, Singleton<Levels_Manager>.GetInstance().currentLevel.ID);
		SingletonTemporary<MessageBox>.GetInstance().ShowMessage(Singleton<LocalizationManager>.GetInstance().Localize("<Checkpoint>"), MessageBox.MessageType.Done, 2, .3f);
		NextStep();
	}

	private void Checkpoint3(string position)
	{
		Checkpoint(2, Singleton<Levels_Manager>.GetInstance().currentLevel.ID);
		SingletonTemporary<MessageBox>.GetInstance().ShowMessage(Singleton<LocalizationManager>.GetInstance().Localize("<Checkpoint>"), MessageBox.MessageType.Done, 2, .3f);
		NextStep();
	}

	private void ShowFireTip()
	{
		SingletonTemporary<MessageBox>.GetInstance().ShowFireTip(true);
		NextStep();
	}

	private void ShowSilenceTip()
	{
		SingletonTemporary<MessageBox>.GetInstance().ShowSilenceTip(true);
		NextStep();
	}

	private void ShowInteractTip()
	{
		SingletonTemporary<MessageBox>.GetInstance().ShowInteractTip(true);
		NextStep();
	}

	private void Kill(string ObjectName)
	{
		GameObject.Find(ObjectName).GetComponent<AI_Agent>().Health = 0;
		NextStep();
	}

	/// <summary>
	/// GameObject.Find only returns active objects, so a hidden object is looked up by name under
	/// 05_Interaction instead. HideObject uses the same fallback.
	/// </summary>
	private void ShowObject(string ObjectName)
	{
		GameObject gameObject = GameObject.Find(ObjectName);
		if (gameObject == null)
		{
			gameObject = GameObject.Find("05_Interaction").transform.FindChild(ObjectName).gameObject;
		}
		gameObject.SetActive(true);
		NextStep();
	}

	private void HideObject(string ObjectName)
	{
		GameObject gameObject = GameObject.Find(ObjectName);
		if (gameObject == null)
		{
			gameObject = GameObject.Find("05_Interaction").transform.FindChild(ObjectName).gameObject;
		}
		gameObject.SetActive(false);
		NextStep();
	}

	/// <summary>
	/// Stops spawning, saves the player snapshot with ID -1 under the next level's ID, and
	/// broadcasts LevelComplete through the player hierarchy. It does not call NextStep, so the
	/// script ends here.
	/// </summary>
	private void EndOfLevel()
	{
		Singleton<Dispather>.GetInstance().Respawner.StopSpawn();

		Checkpoint(-1, Singleton<Levels_Manager>.GetInstance().currentLevel.NextLevelID);

		Camera.main.transform.parent.BroadcastMessage("LevelComplete", SendMessageOptions.DontRequireReceiver);

		SingletonTemporary<MessageBox>.GetInstance().ShowMessage(Singleton<LocalizationManager>.GetInstance().Localize("<LevelCompleted>"), MessageBox.MessageType.Done, 2, .3f);
	}

	/// <summary>
	/// Pauses the script: nothing advances until another caller invokes NextStep.
	/// </summary>
	private void WaitForAction()
	{
		return;
	}

	/// <summary>
	/// The GoTo handlers hand the target name to ObjectiveManager under three different message
	/// names and leave advancing to another caller of NextStep.
	/// </summary>
	private void GoTo(string ObjectName)
	{
		GameObject.Find("ObjectiveManager").SendMessage("SetGoToTarget", ObjectName);
	}

	private void GoToHidden(string ObjectName)
	{
		GameObject.Find("ObjectiveManager").SendMessage("SetGoToTargetHidden", ObjectName);
	}

	private void GoToAIAgent(string ObjectName)
	{
		GameObject.Find("ObjectiveManager").SendMessage("SetGoToTargetMoving", ObjectName);
	}

	/// <summary>
	/// The door and interaction handlers send a plain message to the named object, then advance.
	/// </summary>
	private void LockDoor(string ObjectName)
	{
		GameObject.Find(ObjectName).SendMessage("Lock");
		NextStep();
	}

	private void UnlockDoor(string ObjectName)
	{
		GameObject.Find(ObjectName).SendMessage("Unlock");
		NextStep();
	}

	private void EnableInteraction(string ObjectName)
	{
		GameObject.Find(ObjectName).SendMessage("Enable");
		NextStep();
	}

	private void DisableInteraction(string ObjectName)
	{
		GameObject.Find(ObjectName).SendMessage("Disable");
		NextStep();
	}

	private void Interact(string ObjectName)
	{
		GameObject gameObject = GameObject.Find(ObjectName);
		// A target that moves the script on by itself (a used interactable, a called lift) takes
		// this step's turn.
		int step = index;
		gameObject.SendMessage("Interact", true);
		if (index == step) NextStep();
	}

	/// <summary>
	/// n is an index into binaryScript.Dialogues, passed as a float because numeric parameters
	/// parse to float. A text with a localization is localized, split into sentences and regrouped
	/// into chunks of fewer than 180 characters. Each chunk is inserted as a new ShowDialogue step
	/// after this one, and NextStep then runs the first chunk.
	/// </summary>
	private void ShowDialogue(float n)
	{
		if (Singleton<LocalizationManager>.GetInstance().HasLocalization(binaryScript.Dialogues[(int)n].Text))
		{
			var number = 1;

			var max = 180;

			var localizedText = Singleton<LocalizationManager>.GetInstance().Localize(binaryScript.Dialogues[(int)n].Text);

			string[] sentences = this.phraseparser.Split(localizedText);

			var builder = new System.Text.StringBuilder();
			for (var i = 0; i < sentences.Length; i++)
			{
				// A sentence that would bring the chunk to 180 characters flushes the current
				// chunk first. A sentence that is that long by itself becomes a chunk of its own.
				// For sentences of 100, 90 and 50 characters, the chunks are 101 and 142
				// characters long, counting the space added after each sentence.
				if (builder.Length + sentences[i].Length >= max)
				{
					if (builder.Length == 0)
					{
						builder.Append(sentences[i]);
						AddSplittedDialogue((int)n, ref builder, number);
						// Each flush raises number, so the next chunk is inserted after the
						// previous one.
						number += 1;
						continue;
					}

					AddSplittedDialogue((int)n, ref builder, number);
					number += 1;
				
				}

				builder.Append(sentences[i]);
				builder.Append(" ");
			
			}
			
			if (builder.Length != 0)
			{
				AddSplittedDialogue((int)n, ref builder, number);
				number += 1;
				
			}
			
			NextStep();
		}
		else
		{
			// Shows the text as it is. autoclose is true when the next entry is another
			// ShowDialogue. This branch does not call NextStep and leaves advancing to another
			// caller.
			var autoclose = index + 1 < LevelScript.Count ? LevelScript[index + 1].Method == ScriptEditor.Methods.ShowDialogue.ToString() : false;
			Dialogue.GetInstance().ShowDialogue(binaryScript.Dialogues[(int)n].actor, binaryScript.Dialogues[(int)n].Text, autoclose);
		}
	}

	/// <summary>
	/// Copies the source line's actor onto a new entry that holds the chunk text, appends it to
	/// Dialogues and inserts a step that points at it.
	/// </summary>
	void AddSplittedDialogue(int currentdialogue, ref System.Text.StringBuilder builder, int increment)
	{
		var dialogueEntry = new ScriptEditor.DialogueEntry();
		dialogueEntry.actor = binaryScript.Dialogues[currentdialogue].actor;
		dialogueEntry.Text = builder.ToString();

		binaryScript.Dialogues.Add(dialogueEntry);

		// Inserts at index + increment, so chunks 1, 2, 3 run in order right after the current
		// step. Because the script list grows, the dialogue and step counts change during play.
		// The entry's index is passed as a float, the type ShowDialogue takes.
		LevelScript.Insert(
			index + increment, 
			new ScriptEditor.ScriptEntry(
				ScriptEditor.Methods.ShowDialogue.ToString(), 
				(float)(binaryScript.Dialogues.Count - 1), 
				true
				)
			);

		// Replaces the caller's builder through ref, so the next chunk starts empty.
		builder = new System.Text.StringBuilder();
	}

	/// <summary>
	/// Starts arena mode. With n above zero, ArenaOffNostep ends it after n seconds without moving
	/// the script on; with n of 0, it stays on until ArenaOff.
	/// </summary>
	private void ArenaOn(float n)
	{
		Singleton<Dispather>.GetInstance().Respawner.ArenaOn();

		if (n > Mathf.Epsilon)
		{
			Invoke("ArenaOffNostep", n);
		}

		NextStep();
	}

	void ArenaOffNostep()
	{
		Singleton<Dispather>.GetInstance().Respawner.ArenaOff();
		return;
	}

	private void ArenaOff()
	{
		Singleton<Dispather>.GetInstance().Respawner.ArenaOff();
		NextStep();
	}

	/// <summary>
	/// Each Spawn...Zombie handler spawns the given kind at the SpawnPoint on the named object,
	/// then advances.
	/// </summary>
	private void SpawnDoctorZombie(string ObjectName)
	{

		Singleton<Dispather>.GetInstance().Respawner.Spawn(GameObject.Find(ObjectName).GetComponent<SpawnPoint>(), "Doctor");
		NextStep();
	}

	private void SpawnWorkerZombie(string ObjectName)
	{

		Singleton<Dispather>.GetInstance().Respawner.Spawn(GameObject.Find(ObjectName).GetComponent<SpawnPoint>(), "Worker");
		NextStep();
	}

	private void SpawnOfficeZombie(string ObjectName)
	{

		Singleton<Dispather>.GetInstance().Respawner.Spawn(GameObject.Find(ObjectName).GetComponent<SpawnPoint>(), "Office");
		NextStep();
	}

	private void SpawnHomelessZombie(string ObjectName)
	{

		Singleton<Dispather>.GetInstance().Respawner.Spawn(GameObject.Find(ObjectName).GetComponent<SpawnPoint>(), "Homeless");
		NextStep();
	}

	private void SpawnMilitaryZombie(string ObjectName)
	{

		Singleton<Dispather>.GetInstance().Respawner.Spawn(GameObject.Find(ObjectName).GetComponent<SpawnPoint>(), "Military");
		NextStep();
	}

	private void SpawnCivillianZombie(string ObjectName)
	{
		Singleton<Dispather>.GetInstance().Respawner.Spawn(GameObject.Find(ObjectName).GetComponent<SpawnPoint>(), "Civiliian");
		NextStep();
	}

	private void SpawnPoliceZombie(string ObjectName)
	{
		Singleton<Dispather>.GetInstance().Respawner.Spawn(GameObject.Find(ObjectName).GetComponent<SpawnPoint>(), "Police");
		NextStep();
	}

	private void StartSpawn()
	{
		Singleton<Dispather>.GetInstance().Respawner.StartSpawn();
		NextStep();
	}

	private void StopSpawn()
	{
		Singleton<Dispather>.GetInstance().Respawner.StopSpawn();
		NextStep();
	}
}
