/*
 * Checks the level script and the systems it drives by playing through the game's own controls:
 * `Run` clicks named UI paths, `Place` and `Use` move the player and hold the hand button, and
 * `Wait` lets time pass. Reflection into private fields (`Ui.Get`, `Ui.Set`, `GetMethod`) reads
 * state such as the script's current step. Most tests start either with `StartLevel` or with
 * `Resume`. `Resume` writes saved level data between two boots, so Continue loads the level part
 * way through. Tests that change the culture, reachability or saved settings set them back or
 * check the saved result.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Sent = UnityEngine.Analytics.Analytics;

/// <summary>
/// The level scripts and what they drive: objectives, interactions, dialogue, checkpoints and the level's screens
/// (statistics and stars, game over, the end screen, pause, settings, tips).
/// </summary>
public class ScriptTests : GameTest
{
    /// <summary>
    /// Flags used with GetMethod to reach the non-public instance methods Parse, GetsStarsCount and
    /// UpdateUI.
    /// </summary>
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
    static StatisticsManager Stats { get { return StatisticsManager.GetInstance(); } }
    static ScriptEditor Script { get { return ScriptEditor.GetInstance(); } }
    /// <summary>
    /// Searches the scene again on every read, so the polling loops see zombies as they spawn; a
    /// test that needs the same set across kills keeps its own copy.
    /// </summary>
    static AI_Agent_Enemy[] Zombies { get { return Object.FindObjectsOfType<AI_Agent_Enemy>(); } }
    /// <summary>
    /// Looked up afresh on each read, so it reflects the button's current interactable state after
    /// every Place or Wait.
    /// </summary>
    static Button InteractButton { get { return Find("GameUI/InGameUI/Interact").GetComponent<Button>(); } }

    /// <summary>The method of the step the script is on (or waits in).</summary>
    static string Step
    {
        get
        {
            // Reads the editor's private step list and cursor; the cursor can equal the list's
            // length once the last step has run.
            var steps = Ui.Get<List<ScriptEditor.ScriptEntry>>(Script, "LevelScript");
            int index = Ui.Get<int>(Script, "index");
            // An index at or past the end reads as "end", e.g. five entries with index 5;
            // otherwise it is the method of the entry at the cursor.
            return index < steps.Count ? steps[index].Method : "end";
        }
    }

    static string Text(string path) { return Find(path).GetComponent<Text>().text; }
    /// <summary>
    /// GetFloat's boolean result is discarded; only the out value is returned.
    /// </summary>
    static float Mixer(string name) { Assets.Mixer.GetFloat(name, out float v); return v; }
    /// <summary>
    /// The height 1.6 is the one the position checks below expect. The three steps let the move
    /// register before callers read trigger or interaction state; the checks at the terminal rely
    /// on this, because they run right after Place with no Wait.
    /// </summary>
    static void Place(float x, float z) { Player.position = new Vector3(x, 1.6f, z); StandIn.Step(3); }
    /// <summary>
    /// Compares by distance with a 0.01 tolerance; the failure message prints both vectors.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual); }

    /// <summary>The menu's Continue on a level whose last saved checkpoint is Checkpoint(id + 1), with 60 health.</summary>
    void Resume(string level, int checkpoint)
    {
        Boot();
        // A single saved checkpoint with health 60, marked as the last level played; the second
        // Boot starts from this data.
        var data = new LevelData();
        data.Checkpoints.Add(new LevelData.Checkpoint { CheckpointID = checkpoint, Health = 60 });
        PlayerBinaryDataManager.SetLevelData(level, data);
        PlayerBinaryDataManager.LastLevelID = level;
        Boot();
        // Continue loads the level named by LastLevelID, and WaitLoaded holds until that scene has
        // finished loading.
        Run("click Canvas/MainUI/MenuButtons/Continue");
        WaitLoaded();
    }

    /// <summary>Stands in a target's trigger and holds the hand button until it has filled.</summary>
    void Use(float x, float z, float hold = 1.2f)
    {
        // Place comes first so the target's trigger already offers the interaction when the button
        // is clicked; callers pass a longer hold, such as 2.2 or 2.7 seconds, for targets that
        // take longer to fill.
        Place(x, z);
        Run("click GameUI/InGameUI/Interact");
        Wait(hold);
    }

    [Fact]
    public void G3_TheScriptRunsStepByStepFromThePlayersFirstAction()
    {
        StartLevel();
        Assert.False(Shown("LevelUI/Blackout"));
        Assert.True(Find("LabDoor").GetComponent<InteractionTarget_Door>().isLocked);
        // The first step waits for the player, and two seconds of idling must not move it on.
        Assert.Equal("WaitForAction", Step);
        Wait(2f);
        Assert.Equal("WaitForAction", Step);
        // The terminal's trigger is at (4, -14); using it lets the script run on to the first
        // dialogue.
        Use(4f, -14f);
        Assert.True(Shown("Lights/Emergency") && !Shown("Lights/Regular"));
        Assert.True(Find("Alarm").GetComponent<AudioSource>().isPlaying);
        Assert.Equal("ShowDialogue", Step);
        Assert.Empty(Errors);
        // Each CSV line is split at the quote-comma-quote separator; only two-field lines are
        // kept, taking the second field without its closing quote. For example
        // "\"t\",\"LockDoorLabDoor\"" gives "LockDoorLabDoor".
        var log = LogCsv().Select(l => l.Split(new[] { "\",\"" }, System.StringSplitOptions.None)).Where(f => f.Length == 2).Select(f => f[1].TrimEnd('"')).ToList();
        // Earlier log lines are skipped up to the blackout's removal, then exactly the next seven
        // entries must match in this order.
        Assert.Equal(new[] { "ScriptEditor Blackout remove", "LockDoorLabDoor", "WaitForAction", "SwitchToLMEmergency", "PlayLoopAlarm", "ShowDialogue0", "ShowDialogue3" },
            log.SkipWhile(l => l != "ScriptEditor Blackout remove").Take(7));
    }

    [Fact]
    public void ScriptParametersAreReadAsBoolsNumbersVectorsOrNamesAndFourPartsAreDropped()
    {
        Boot();
        var go = new GameObject("Script");
        // Deactivating the object before AddComponent keeps Unity from calling the editor's Awake,
        // so only Parse fills the step list.
        go.SetActive(false);
        var editor = go.AddComponent<ScriptEditor>();
        var parse = typeof(ScriptEditor).GetMethod("Parse", Private);
        // Numbers are read the same on a device whose locale writes a decimal comma.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        parse.Invoke(editor, new object[] { ScriptEditor.Methods.Comment, "a note" });
        // Nine GoTo parameters follow one Comment. The Comment and the four-part vector add no
        // entry, so eleven calls leave nine steps.
        foreach (var p in new[] { "", "true", "TrueGate", "Gate", "2.5", "-1", "1,2", "1, 2, 3", "1,2,3,4" })
            parse.Invoke(editor, new object[] { ScriptEditor.Methods.GoTo, p });
        // A LockDoor step, used below to compare its replay flag with the GoTo steps.
        parse.Invoke(editor, new object[] { ScriptEditor.Methods.LockDoor, "Gate" });
        var steps = Ui.Get<List<ScriptEditor.ScriptEntry>>(editor, "LevelScript");
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // "" gives null and "true" gives true, while "TrueGate" stays a name; "2.5" gives a float
        // even under the comma locale, but "-1" stays a string. "1,2" gives a Vector2 and "1, 2,
        // 3" a Vector3, spaces and all.
        Assert.Equal(new object[] { null, true, "TrueGate", "Gate", 2.5f, "-1", new Vector2(1f, 2f), new Vector3(1f, 2f, 3f), "Gate" }, steps.Select(s => s.Data));
        // Only steps that change the world are replayed when a checkpoint loads.
        Assert.Equal(new[] { true, true, true, true, true, true, true, true, false }, steps.Select(s => s.isSkippable));
    }

    [Fact]
    public void G4_M14_ContinueResumesAtTheCheckpointAndReplayingFromTheStartClearsIt()
    {
        // Checkpoint 0 of the Lab, with 60 health saved.
        Resume("L1", 0);
        // Placed at the checkpoint's point with its health; the steps that change the world were replayed, no dialogue.
        Near(new Vector3(0f, 1.6f, -8f), Player.position);
        Assert.Equal(60, Agent.Health);
        Assert.True(Shown("Lights/Emergency"));
        Assert.False(Find("LabDoor").GetComponent<InteractionTarget_Door>().isLocked);
        Assert.False(Shown("Dialogue/DialogueBox"));
        Assert.Equal("GoTo", Step);
        // Resuming at a saved checkpoint leaves the saved list at one entry rather than adding a
        // second.
        var saved = Assert.Single(PlayerBinaryDataManager.GetLevelData("L1").Checkpoints);
        Assert.Equal(0, saved.CheckpointID);
        Assert.Equal(60, saved.Health);
        // Reaching the checkpoint queues the "Checkpoint" message.
        Assert.Contains(Ui.Get<List<MessageBox.Message>>(MessageBox.GetInstance(), "Messages"), m => m.MessageText == "Checkpoint");

        // The end screens' signals have no listener in a level (no UI_Control there): nothing happens.
        Dispather.GetInstance().Signal.Dispatch(Signal.E_ReplayLevel);
        Wait(1f);
        Assert.Equal("GoTo", Step);
        // Pause, then Exit, then the end screen's Menu button returns to the main menu; the
        // 1.5-second wait lets the menu load before the signal is sent.
        Run("click GameUI/InGameUI/PauseButton");
        Run("click GameUI/Pause/Exit");
        Run("click EndUI/EndGame/Menu");
        Wait(1.5f);
        // In the menu they reach Levels_Manager: replaying from the start keeps only the level-start checkpoints.
        Dispather.GetInstance().Signal.Dispatch(Signal.E_ReplayLevel);
        WaitLoaded();
        // The checkpoint list is empty and the player stands at the level start, (0, -15), with
        // the script back on its first step.
        Assert.Empty(PlayerBinaryDataManager.GetLevelData("L1").Checkpoints);
        Near(new Vector3(0f, 1.6f, -15f), Player.position);
        Assert.Equal("WaitForAction", Step);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G4_ACheckpointGivesBackTheMedkitsAndGrenadesHeldInHandAndInReserve()
    {
        Resume("L1", 0);
        // The script gives a medkit and two grenades at the exit; Checkpoint2 follows the assistant's death.
        Place(0f, -2f);
        Place(-14f, -2f);
        Wait(3f);
        Run("click Dialogue/DialogueBox/OK");
        Wait(1f);
        Assert.Equal(1, PlayerBinaryDataManager.GetLevelData("L1").Checkpoints.Last().CheckpointID);
        // A fresh boot, then Continue, so the medkits and grenades come only from the saved
        // checkpoint.
        Restart();
        Run("click Canvas/MainUI/MenuButtons/Continue");
        WaitLoaded();
        // The tuple reads clip then reserve for each item: one medkit in hand, and one grenade in
        // hand plus one in reserve.
        Assert.Equal((1, 0, 1, 1), (Agent.Medkit.Clip, Agent.Medkit.Ammo, Agent.Grenade.Clip, Agent.Grenade.Ammo));
        // The HUD counts show in hand plus reserve: the grenade's 1 + 1 reads "2".
        Assert.Equal(("1", "2"), (Text("GameUI/InGameUI/Medkit/Count"), Text("GameUI/InGameUI/Grenade/Count")));
        // Using the medkit must bring health from the saved 60 up to 100 within five seconds.
        Run("click GameUI/InGameUI/Medkit");
        Wait(5f);
        Assert.Equal(100, Agent.Health);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G8_TheScriptShakesTheViewThenTurnsItToTheGate()
    {
        // Checkpoint 2 of L2, where the screen shake runs while the script waits for its timer.
        Resume("L2", 2);
        var look = CharacterMoveAndLook.GetInstance();
        Assert.Equal("WaitForTimer", Step);
        Assert.True(Ui.Get<bool>(look, "shake"));
        // After 1.1 seconds the shake has stopped and the LookAt step has taken input away.
        Wait(1.1f);
        Assert.False(Ui.Get<bool>(look, "shake"));
        Assert.Equal("LookAt", Step);
        Assert.False(InputAxisWrapper.EnableInput);
        Wait(0.8f);
        // Faces the gate (straight ahead, 4 m off, below the eyes) and moves on; no slow motion for a plain look.
        Assert.Equal(0f, Mathf.DeltaAngle(0f, Player.eulerAngles.y), 1);
        // The gate is 4 m ahead with the eyes 1.6 m above it, so the camera pitches down by
        // atan2(1.6, 4), about 21.8 degrees.
        Assert.Equal(Mathf.Atan2(1.6f, 4f) * Mathf.Rad2Deg, Find("Player/Camera").transform.localEulerAngles.x, 1);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(InputAxisWrapper.EnableInput);
        Assert.Equal("GoTo", Step);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G8_G34_TheBossIsShownInSlowMotionAndKilledByTheDroppedContainerWhichMovesTheScriptOnOnce()
    {
        // Checkpoint 1 of L2 opens on a dialogue whose OK reveals the boss.
        Resume("L2", 1);
        Assert.Equal("Brian Jones", Text("Dialogue/DialogueBox/Name"));
        Run("click Dialogue/DialogueBox/OK");
        Assert.True(Shown("05_Interaction/Boss"));
        Wait(0.3f);
        // Part way through slowing down: below normal speed but not yet at its low point.
        Assert.InRange(Time.timeScale, 0.2f, 0.9f);
        Wait(1f);
        // By 1.3 seconds time has settled at 0.1, checked to three decimal places, and the script
        // waits for the player's action.
        Assert.Equal(0.1f, Time.timeScale, 3);
        Assert.Equal("WaitForAction", Step);
        Wait(3f);
        // Three seconds later normal speed is back.
        Assert.Equal(1f, Time.timeScale);

        Place(-6.5f, 10f);
        // Standing at the container offers its own interaction text before the hand is held.
        Assert.Equal("Drop the container", Text("GameUI/InGameUI/Interact/Description"));
        // The container needs a longer hold than the default, so 2.7 seconds are given.
        Use(-6.5f, 10f, 2.7f);
        var boss = Find("05_Interaction/Boss").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
        // Compared by full path hash: layer name "Base" plus state "Death1".
        Assert.Equal(Animator.StringToHash("Base.Death1"), boss.fullPathHash);
        // The container has come down to about 3 m, checked to one decimal place.
        Assert.Equal(3f, Find("Container").transform.position.y, 1);
        // One step on: the Tanker blew up and went, the checkpoint was saved and the shake waits for its timer.
        Assert.Equal("WaitForTimer", Step);
        Assert.Null(Find("Tanker"));
        // The checkpoint saved on the way is number 2, the one the shake test resumes from.
        Assert.Equal(2, PlayerBinaryDataManager.GetLevelData("L2").Checkpoints.Last().CheckpointID);
        Assert.True(Ui.Get<bool>(CharacterMoveAndLook.GetInstance(), "shake"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void G30_StandingAtATargetOffersItAndHoldingTheHandFillsTheRingThenUsesIt()
    {
        StartLevel();
        // At the level start no target is in reach, so the hand button is disabled.
        Assert.False(InteractButton.interactable);
        Place(4f, -14f);
        Assert.True(InteractButton.interactable && Shown("GameUI/InGameUI/Interact/Hand"));
        Assert.Equal("Use the terminal", Text("GameUI/InGameUI/Interact/Description"));
        // Stepping back to the start point withdraws the offer and clears its text.
        Place(0f, -15f);
        Assert.False(InteractButton.interactable);
        Assert.Equal("", Text("GameUI/InGameUI/Interact/Description"));

        Place(4f, -14f);
        Run("click GameUI/InGameUI/Interact");
        // Half way through the hold: the button is disabled, a cog replaces the hand, and the ring
        // is partly filled.
        Wait(0.5f);
        Assert.False(InteractButton.interactable);
        Assert.True(Shown("GameUI/InGameUI/Interact/Cog") && !Shown("GameUI/InGameUI/Interact/Hand"));
        Assert.InRange(Find("GameUI/InGameUI/Interact/Progress").GetComponent<Image>().fillAmount, 0.3f, 0.7f);
        // After 1.2 seconds in all the terminal is used up and removed, Find returns null, and the
        // script has moved on to its dialogue.
        Wait(0.7f);
        Assert.Null(Find("Terminal"));
        Assert.False(InteractButton.interactable);
        Assert.Equal("ShowDialogue", Step);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G31_ADoorOpensAndClosesOnlyWhileUnlockedAndLockingClosesIt()
    {
        Resume("L1", 0);
        var door = Find("LabDoor").GetComponent<InteractionTarget_Door>();
        var leaf = Find("LabDoor/Leaf").transform;
        var obstacle = door.GetComponent<NavMeshObstacle>();
        // (0, -6) is inside the Lab door's trigger. The door is unlocked here because the resumed
        // checkpoint replayed the script's steps.
        Place(0f, -6f);
        Assert.Equal("Open the door", Text("GameUI/InGameUI/Interact/Description"));
        Assert.Equal("DoorUnlocked", door.Buttons[0].sharedMaterial.name);
        Run("click GameUI/InGameUI/Interact");
        Wait(0.5f);
        // While the leaf is sliding it sits between 0.5 and 1.8 on x, and the navmesh obstacle is
        // still on.
        Assert.InRange(leaf.localPosition.x, 0.5f, 1.8f);
        Assert.True(obstacle.enabled);
        Wait(0.7f);
        // Fully open, the leaf is at x 2.2 and the obstacle is off; the interaction is now to
        // close the door.
        Assert.Equal(new Vector3(2.2f, 1.5f, 0f), leaf.localPosition);
        Assert.False(obstacle.enabled);
        Assert.Equal("Close the door", Text("GameUI/InGameUI/Interact/Description"));

        // LockDoor's message: the open door closes, turns red and is no longer offered.
        Run("call LabDoor InteractionTarget_Door.Lock");
        Assert.True(obstacle.enabled);
        Assert.False(door.Interactable || InteractButton.interactable);
        Assert.Equal("DoorLocked", door.Buttons[0].sharedMaterial.name);
        Wait(1.1f);
        Assert.Equal(new Vector3(0f, 1.5f, 0f), leaf.localPosition);
        // A player's interaction on a locked door leaves the leaf where it is.
        door.Interact();
        Wait(0.5f);
        Assert.Equal(new Vector3(0f, 1.5f, 0f), leaf.localPosition);
        // A script may still open a locked door.
        door.Interact(true);
        Wait(1.1f);
        Assert.Equal(new Vector3(2.2f, 1.5f, 0f), leaf.localPosition);
        // Unlock restores both the offer and the green material.
        Run("call LabDoor InteractionTarget_Door.Unlock");
        Assert.True(door.Interactable);
        Assert.Equal("DoorUnlocked", door.Buttons[0].sharedMaterial.name);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G31_BothLeavesOfASwingDoorTurnOpenAndItsPortalStaysOpenUntilItHasClosed()
    {
        Resume("L1", 0);
        var door = Find("LabDoor").GetComponent<InteractionTarget_Door>();
        var portal = door.GetComponent<OcclusionPortal>();
        // Two bare transforms are given to the door in place of its own moving parts.
        var leaves = new[] { new GameObject("Left").transform, new GameObject("Right").transform };
        door.RotatingObjects = leaves;
        // Closed rotations all default to zero; the two open angles turn the leaves in opposite
        // directions.
        door.RotatingObjectsClosed = new Vector3[2];
        door.RotatingObjectsOpen = new[] { new Vector3(0f, 90f, 0f), new Vector3(0f, -90f, 0f) };
        Place(0f, -6f);
        Run("click GameUI/InGameUI/Interact");
        // The occlusion portal opens as soon as the door starts moving.
        Assert.True(portal.open);
        Wait(1.2f);
        Assert.InRange(Quaternion.Angle(Quaternion.Euler(0f, 90f, 0f), leaves[0].localRotation), 0f, 0.1f);
        Assert.InRange(Quaternion.Angle(Quaternion.Euler(0f, -90f, 0f), leaves[1].localRotation), 0f, 0.1f);
        // Closing: half way through the portal is still open, and it shuts only once the leaves
        // are back at their closed rotation.
        Run("click GameUI/InGameUI/Interact");
        Wait(0.5f);
        Assert.True(portal.open);
        Wait(0.7f);
        Assert.False(portal.open);
        Assert.InRange(Quaternion.Angle(Quaternion.identity, leaves[0].localRotation), 0f, 0.1f);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G31_CallingTheLiftMovesTheScriptOnAndItOpensAfterItsDelay()
    {
        StartLevel(1);
        var lift = Find("Lift").GetComponent<InteractionTarget_Door>();
        Place(4.5f, -15f);
        Assert.Equal("Call the lift", Text("GameUI/InGameUI/Interact/Description"));
        Run("click GameUI/InGameUI/Interact");
        // Calling the lift moves the script on at once to its timer step, and the lift shows the
        // waiting material and cannot be used meanwhile.
        Assert.Equal("WaitForTimer", Step);
        Assert.Equal("DoorWait", lift.Buttons[0].sharedMaterial.name);
        Assert.False(lift.Interactable);
        // At 2.5 seconds the leaf is still closed at y 1.5; by 4.3 seconds it has risen to 4.5,
        // and the script has gone on to GoTo.
        Wait(2.5f);
        Assert.Equal(new Vector3(0f, 1.5f, 0f), Find("Lift/Leaf").transform.localPosition);
        Wait(1.8f);
        Assert.Equal(new Vector3(0f, 4.5f, 0f), Find("Lift/Leaf").transform.localPosition);
        Assert.Equal("DoorUnlocked", lift.Buttons[0].sharedMaterial.name);
        Assert.Equal("GoTo", Step);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G32_TheArenasBarricadeIsBuiltAndPulledDownByHoldingTheHand()
    {
        // The third arena, where the barricade starts at zero health, shown destroyed.
        StartLevel(2, "Arenas");
        var barricade = Find("YardBarricade").GetComponent<AI_Agent_Barricade>();
        Assert.Equal(0, barricade.Health);
        Assert.True(Shown("YardBarricade/Destroyed"));
        Place(-8f, -14f);
        Assert.Equal("Build the barricade", Text("GameUI/InGameUI/Interact/Description"));
        // A 2.2-second hold builds it to 100 health and swaps in the full model; the offer then
        // becomes pulling it down.
        Use(-8f, -14f, 2.2f);
        Assert.Equal(100, barricade.Health);
        Assert.True(Shown("YardBarricade/Full") && !Shown("YardBarricade/Destroyed"));
        Assert.Equal("Destroy the barricade", Text("GameUI/InGameUI/Interact/Description"));
        // Pulling it down brings it back to zero. After that it is no longer offered, although it
        // is destroyed again.
        Use(-8f, -14f, 2.2f);
        Assert.Equal(0, barricade.Health);
        Assert.True(Shown("YardBarricade/Destroyed"));
        Assert.False(Find("YardBarricade").GetComponent<InteractionTarget_Barricade>().Interactable || InteractButton.interactable);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G33_AScriptedUseOfAnInteractableOrALiftMovesTheScriptOnOnce()
    {
        StartLevel();
        // As an Interact step does: the terminal moves the script on itself, so the step adds no second move.
        Find("ScriptEditor").SendMessage("Interact", "Terminal");
        StandIn.Step(1);
        Assert.Null(Find("Terminal"));
        Assert.StartsWith("Sarah, can you hear me?", Text("Dialogue/DialogueBox/Message"));
        // Skip closes the dialogue before the next StartLevel.
        Run("click Dialogue/DialogueBox/Skip");

        StartLevel(1);
        // The lift is triggered by the script this time, not by the player.
        Find("ScriptEditor").SendMessage("Interact", "Lift");
        Assert.Equal("WaitForTimer", Step);
        // After 3.2 seconds the timer has moved the script to GoTo, and two seconds more must
        // leave it there, so it moved on only once.
        Wait(3.2f);
        Assert.Equal("GoTo", Step);
        Wait(2f);
        Assert.Equal("GoTo", Step);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G35_AGoToGoalMarksTheGroundUnderItsTargetAndReachingItMovesOn()
    {
        Resume("L1", 0);
        var sign = Find("TriggerSign").transform;
        // The Lab's current goal target is LabExit, and its sign stands 0.1 above the ground at
        // the origin with every renderer on.
        Assert.Equal("LabExit", ObjectiveManager.Target.name);
        Assert.True(sign.gameObject.activeSelf);
        Near(new Vector3(0f, 0.1f, 0f), sign.position);
        Assert.All(sign.GetComponentsInChildren<MeshRenderer>(), r => Assert.True(r.enabled));
        // At (0, -3.5) the goal is not yet reached; at (0, -2) it is.
        Place(0f, -3.5f);
        Assert.Equal("GoTo", Step);
        Place(0f, -2f);
        // Reached: on to the next goal, the assistant, whose sign moves with him.
        Assert.Equal("GoToAIAgent", Step);
        Assert.Equal("Civilian", ObjectiveManager.Target.name);
        // The sign is parented to the new target so it follows him.
        Assert.Same(Find("Civilian").transform, sign.parent);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G36_TheArenaStartsItsWavesFromThePostWithACountdownAndAKillGoal()
    {
        // The wave counter is static, so it is reset before booting to keep an earlier test's
        // value out.
        ObjectiveManager.WaveCounter = 0;
        Boot();
        // No tips before the countdown, and only the player's own kills (no auto-fire).
        PlayerBinaryDataManager.SettingsData.Tutorial = PlayerBinaryDataManager.SettingsData.AutoFire = false;
        Run("click Canvas/MainUI/MenuButtons/Arenas");
        // The third arena in the list, the one with the night lighting.
        Run("click Canvas/MainUI/LevelSelect/Levels/Level(Clone)[2]");
        WaitLoaded();
        // The night variant (a battery given) still leaves the script waiting for the post.
        Assert.True(Shown("Lights/Night"));
        Assert.Equal("WaitForAction", Step);
        Assert.Empty(Zombies);
        // Using the post at (4, -14) starts a countdown from "10", shown big and played as the
        // clip named "10".
        Use(4f, -14f);
        Assert.Equal("SetFragGoal", Step);
        Assert.True(Shown("GameUI/InGameUI/Messages/BigMessage"));
        Assert.Equal("10", Text("GameUI/InGameUI/Messages/BigMessage/Text"));
        Assert.Contains(Find("Player/Camera").GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == "10");
        // After the 11.5-second countdown the kill goal reads 5.
        Wait(11.5f);
        Assert.Equal("5", Text("GameUI/InGameUI/Goals/KillText"));
        // Polls for up to five seconds, 50 × 0.1, until five zombies exist.
        for (int i = 0; i < 50 && Zombies.Length < 5; i++) Wait(0.1f);
        // A snapshot, so zombies[4] is the same zombie after the first four die.
        var zombies = Zombies;
        foreach (var zombie in zombies.Take(4)) zombie.Die();
        Wait(0.5f);
        // Four kills out of five leave the goal open.
        Assert.Equal("SetFragGoal", Step);
        zombies[4].Die();
        Wait(0.5f);
        // The fifth kill meets the goal: arena mode, a horde, and the next wave's countdown.
        Assert.Equal("SetTimerGoal", Step);
        Assert.True(RespawnManagerMain.GetInstance().ArenaMode);
        Assert.Contains(Ui.Get<List<MessageBox.Message>>(MessageBox.GetInstance(), "Messages"), m => m.MessageText == "Kill the rest of them");
        Assert.Empty(Errors);
    }

    [Fact]
    public void G36_ASurvivalGoalCountsDownItsSecondsThenMovesOn()
    {
        // Checkpoint 0 of L2 starts on a survival goal.
        Resume("L2", 0);
        Assert.Equal("SetTimerGoal", Step);
        Wait(3f);
        // A range rather than one value, to allow for frame timing in the three seconds counted.
        Assert.InRange(int.Parse(Text("GameUI/InGameUI/Goals/TimeText")), 6, 8);
        Assert.True(Shown("GameUI/InGameUI/Goals/TimeText"));
        Wait(8f);
        Assert.Equal("ShowDialogue", Step);
        // When the survival goal ends, checkpoint 1 is saved and the script reaches a dialogue.
        Assert.Equal(1, PlayerBinaryDataManager.GetLevelData("L2").Checkpoints.Last().CheckpointID);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G37_M46_DialogueShowsEachChunkPausedAndOkOrSkipGoesOnAndAnUnknownActorIsLogged()
    {
        StartLevel();
        Use(4f, -14f);
        Assert.Equal("Dr. Higgs", Text("Dialogue/DialogueBox/Name"));
        // The first chunk keeps its trailing space, so it must match exactly.
        Assert.Equal("Sarah, can you hear me? The emergency power is back, well done. The containment failed an hour ago and the east wing is overrun, so I sealed every door on this floor. ", Text("Dialogue/DialogueBox/Message"));
        Assert.True(Shown("Dialogue/DialogueBox/Next") && Shown("Dialogue/DialogueBox/Skip") && !Shown("Dialogue/DialogueBox/OK"));
        // The game is frozen while a dialogue chunk is shown.
        Assert.Equal(0f, Time.timeScale);
        Run("click Dialogue/DialogueBox/Next");
        Assert.StartsWith("Stay where you are", Text("Dialogue/DialogueBox/Message"));
        Run("click Dialogue/DialogueBox/Next");
        // The last chunk belongs to another actor, and it offers OK in place of Next.
        Assert.Equal("Sarah", Text("Dialogue/DialogueBox/Name"));
        Assert.True(Shown("Dialogue/DialogueBox/OK") && !Shown("Dialogue/DialogueBox/Next"));
        Run("click Dialogue/DialogueBox/OK");
        Assert.False(Shown("Dialogue/DialogueBox"));
        Assert.Equal(1f, Time.timeScale);
        // Closing the dialogue restores normal speed and moves the script on.
        Assert.Equal("LookAtAndBack", Step);

        var dialogue = Dialogue.GetInstance();
        // Removing the Logo actor makes the next call ask for an actor that no longer exists.
        dialogue.ActorList.RemoveAll(a => a.ActorID == Dialogue.Actors.Logo);
        dialogue.ShowDialogue(Dialogue.Actors.Logo, "Hello");
        // No box opens and time is not frozen; the call is only logged.
        Assert.False(Shown("Dialogue/DialogueBox"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Errors);
        Assert.Contains(LogCsv(), l => l.Contains("Cannot find Logo actor"));
    }

    [Fact]
    public void G38_M13_M15_ClearingTheLabShowsItsStatisticsAndStarsSavesItAndUnlocksTheStreet()
    {
        // Checkpoint 1 of L1 waits on a kill goal of three.
        Resume("L1", 1);
        Assert.Equal("SetFragGoal", Step);
        // Polls for up to five seconds for three zombies.
        for (int i = 0; i < 50 && Zombies.Length < 3; i++) Wait(0.1f);
        foreach (var zombie in Zombies.Take(3)) zombie.Die();
        Wait(0.5f);
        // The exit sign is shown and marked without its pointer.
        Assert.Equal("GoToHidden", Step);
        // The exit goal is hidden: its sign's renderers are all off, unlike the plain GoTo goal.
        Assert.All(Find("TriggerSign").GetComponentsInChildren<MeshRenderer>(), r => Assert.False(r.enabled));
        Place(0f, 16f);
        Assert.Equal("EndOfLevel", Step);
        // Reaching (0, 16) ends the level with time slowed to 0.2.
        Assert.Equal(0.2f, Time.timeScale);
        // After 5.5 seconds the level-complete and statistics screens replace the HUD; nine more
        // seconds let the numbers fill in.
        Wait(5.5f);
        Assert.True(Shown("EndUI/LevelComplete") && Shown("EndUI/Statistics") && !Shown("GameUI"));
        Wait(9f);
        Assert.Equal("3", Text("EndUI/Statistics/Kills"));
        Assert.Equal("30", Text("EndUI/Statistics/XP"));
        // No bites taken: "Untouched" and three stars, as in the stars table below.
        Assert.Equal("Untouched", Text("EndUI/Statistics/TopText"));
        // 30 XP earned plus 970 still needed makes 1000 for the next level.
        Assert.Equal("970 XP to the next level!", Text("EndUI/Statistics/BottomText"));
        Assert.True(Shown("EndUI/Statistics/Stars/YellowStar3") && !Shown("EndUI/Statistics/Stars/BlackStar3"));
        var lab = PlayerBinaryDataManager.GetLevelData("L1");
        Assert.True(lab.isCompleted);
        Assert.Equal(3, lab.Stars);
        Assert.Equal(30, PlayerBinaryDataManager.PlayerData.XP);
        // What the player carries is saved as the next level's start.
        var next = PlayerBinaryDataManager.GetLevelData("L2").Checkpoints.Single();
        // The carried state is saved for L2 as checkpoint -1, with the 60 health taken from the
        // resume.
        Assert.Equal(-1, next.CheckpointID);
        Assert.Equal(60, next.Health);

        Run("click EndUI/LevelComplete/Menu");
        Wait(1.5f);
        Run("click Canvas/MainUI/MenuButtons/Levels");
        // The second entry in the level list is no longer locked.
        Assert.False(Shown("Canvas/MainUI/LevelSelect/Levels/Level(Clone)[1]/Lock"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void StarsAreThreeForUpToFiveBitesTwoForUpToTwentyThenOneAndNoneAfterDeath()
    {
        Boot();
        var go = new GameObject("Statistics");
        // Inactive, so the component's Awake and Start do not run; TopText is set by hand and the
        // star count is invoked directly.
        go.SetActive(false);
        var loader = go.AddComponent<Statistic_Loader>();
        var top = go.AddComponent<Text>();
        Ui.Set(loader, "TopText", top);
        var count = typeof(Statistic_Loader).GetMethod("GetsStarsCount", Private);
        // The cases sit on the band edges: 5 and 6 bites, then 20 and 21. -999, the value Bites
        // holds after the level is aborted as the death test checks, gives no stars and "Try
        // again".
        foreach (var (bites, stars, text) in new[] { (0, 3, "Untouched"), (5, 3, "Untouched"), (6, 2, "Well done"), (20, 2, "Well done"), (21, 1, "Survived"), (-999, 0, "Try again") })
        {
            Stats.Bites = bites;
            Assert.Equal(stars, count.Invoke(loader, null));
            Assert.Equal(text, top.text);
        }
    }

    [Fact]
    public void G38_EachHitZoneIsShownAsItsShareOfTheShots()
    {
        Boot();
        var go = new GameObject("Statistics");
        go.SetActive(false);
        var loader = go.AddComponent<Statistic_Loader>();
        // Every text field UpdateUI writes to is given a component so that its first part can run.
        foreach (var field in new[] { "Time", "Shots", "Accuracy", "Kills", "Headshots", "Legshots", "Armshots", "XP" })
            Ui.Set(loader, field, new GameObject(field).AddComponent<Text>());
        (Stats.Shots, Stats.HeadShots, Stats.ArmShots, Stats.LegShots) = (8, 1, 2, 4);
        ((System.Collections.IEnumerator)typeof(Statistic_Loader).GetMethod("UpdateUI", Private).Invoke(loader, null)).MoveNext();
        // With 8 shots, one head shot is 12.5%, shown as "12%"; 2 arm shots make "25%" and 4 leg
        // shots make "50%".
        Assert.Equal(new[] { "12%", "25%", "50%" }, new[] { "Headshots", "Armshots", "Legshots" }.Select(f => Ui.Get<Text>(loader, f).text));
    }

    [Fact]
    public void G39_DeathEndsInGameOverWithoutStarsAndAbortingShowsTheEndScreen()
    {
        StartLevel();
        var body = Find("Player").transform;
        Quaternion standing = body.rotation;
        // A 30-point hit counts as one bite; the 80 after it kills the player.
        Agent.TakeDamage(30);
        Assert.Equal(1, Stats.Bites);
        Agent.TakeDamage(80);
        Wait(0.2f);
        // Within 0.2 seconds the death screen is shown and the weapon camera is hidden.
        Assert.True(Shown("GameUI/DieUI"));
        Assert.False(Shown("Player/Camera/WeaponCamera"));
        Wait(5f);
        // The dead body rests on the Lab's floor (its top at y 0, the body's feet 1.6 below its root), turned by the push.
        Assert.InRange(body.position.y, 1.55f, 1.65f);
        // The body has turned away from how it stood, so the push rotated it.
        Assert.True(Quaternion.Angle(standing, body.rotation) > 0f);
        Assert.True(Shown("EndUI/GameOver") && Shown("EndUI/Statistics") && !Shown("GameUI"));
        Wait(3f);
        // A game over shows no stars or top text and saves zero stars.
        Assert.False(Shown("EndUI/Statistics/Stars") || Shown("EndUI/Statistics/TopText"));
        Assert.Equal(0, PlayerBinaryDataManager.GetLevelData("L1").Stars);
        // The death sent a "Die" analytics event.
        Assert.Contains(Sent.Sent, e => e.Key == "Die");

        // Replay reloads the level; Pause, then Exit, aborts it and opens the end screen.
        Run("click EndUI/GameOver/Replay");
        Wait(1.5f);
        WaitLoaded();
        Run("click GameUI/InGameUI/PauseButton");
        Run("click GameUI/Pause/Exit");
        Assert.True(Shown("EndUI/EndGame") && Shown("EndUI/Statistics"));
        // Aborting leaves Bites at -999, which the stars table maps to no stars, and sends an
        // "Interrupt" event.
        Assert.Equal(-999, Stats.Bites);
        Assert.Contains(Sent.Sent, e => e.Key == "Interrupt");
        Assert.Empty(Errors);
    }

    [Fact]
    public void G40_M15_TheEndScreenGoesOnToTheNextLevelAfterAnAdOrReplaysWithoutOneOffline()
    {
        StartLevel();
        // The level is completed by dispatching the signal directly, with no play.
        Dispather.GetInstance().Signal.Dispatch(Signal.G_LevelComplete);
        Wait(5.5f);
        Run("click EndUI/LevelComplete/Next");
        // Next shows the loading overlay and logs that an interstitial was shown before the Street
        // loads.
        Assert.True(Shown("PlayServices/Loader/Overlay"));
        Assert.Contains(Log, l => l.Contains("interstitial") && l.Contains("shown"));
        Wait(1.5f);
        WaitLoaded();
        Assert.Equal("Street", Loader.gameObject.scene.name);

        // Unreachable network for the replay; the finally block sets the reachability back even if
        // a check fails.
        StandIn.Reachability = NetworkReachability.NotReachable;
        try
        {
            Run("click GameUI/InGameUI/PauseButton");
            Run("click GameUI/Pause/Exit");
            // Replaying offline still reloads the Street, from its first step, and logs "No
            // internet".
            Run("click EndUI/EndGame/Replay");
            Wait(0.5f);
            WaitLoaded();
            Assert.Equal("Street", Loader.gameObject.scene.name);
            Assert.Equal("WaitForAction", Step);
        }
        finally { StandIn.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
        Assert.Empty(Errors);
        Assert.Contains(LogCsv(), l => l.Contains("No internet"));
    }

    [Fact]
    public void G41_AnExplosionIsLentFromItsPoolAtTheObjectAndGoesBackAfterThreeSeconds()
    {
        StartLevel(1);
        // The effect is taken from its pool and placed at the Tanker.
        Find("ScriptEditor").SendMessage("Explode", "Tanker");
        var effect = Object.FindObjectsOfType<EffectController>().Single(e => e.name.StartsWith("Explosion"));
        Assert.Equal(Find("Tanker").transform.position, effect.transform.position);
        // Still active at 2.8 seconds and gone by 3.2, so it returns to the pool after about three
        // seconds.
        Wait(2.8f);
        Assert.True(effect.gameObject.activeSelf);
        Wait(0.4f);
        Assert.False(effect.gameObject.activeSelf);
        Find("ScriptEditor").SendMessage("Explode", "Lift");
        // The same pooled object, still held in `effect`, is reused for the next explosion, at the
        // Lift.
        Assert.True(effect.gameObject.activeSelf);
        Assert.Equal(Find("Lift").transform.position, effect.transform.position);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G42_ARadarMarkFadesWithDistanceAndAStoryLevelDropsTheArenaMarker()
    {
        StartLevel();
        var mark = Find("Terminal/RadarMark");
        var material = mark.GetComponent<MeshRenderer>().material;
        // Close to the start the mark is fully opaque and tilted 90 degrees to lie flat.
        Assert.True(material.GetFloat("_Alpha") > 0.99f);
        Assert.Equal(90f, mark.transform.eulerAngles.x, 1);
        Place(0f, 10f);
        // At (0, 10) it has faded out entirely.
        Assert.Equal(0f, material.GetFloat("_Alpha"));
        // Two steps on, the arena marker under the terminal has been removed in this story level.
        StandIn.Step(2);
        Assert.Null(Find("Terminal/Marker"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void G43_TheAlarmLoopsAfterItsIntroAndEndsWithItsOutroAndTheDialogueSetsTimeAndPitch()
    {
        StartLevel();
        Use(4f, -14f);
        var sources = Find("Alarm").GetComponents<AudioSource>();
        // The first source plays the intro and the second plays the looping part.
        Assert.Equal("AlarmIntro", sources[0].clip.name);
        Assert.Equal("AlarmLoop", sources[1].clip.name);
        Assert.True(sources[1].loop && sources[1].isPlaying);
        Assert.Contains(Find("Player/Camera").GetComponents<AudioSource>(), s => s.clip != null && s.clip.name == "Bell");
        // While the dialogue is frozen the mixer pitch is 0.
        Assert.Equal(0f, Mixer("Pitch"));
        // Skip restores time and pitch, loads the outro into the first source and stops the loop.
        Run("click Dialogue/DialogueBox/Skip");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1f, Mixer("Pitch"));
        Assert.Equal("AlarmOut", sources[0].clip.name);
        Assert.True(sources[0].isPlaying && !sources[1].isPlaying);
        Assert.Equal("LookAtAndBack", Step);
        Assert.Empty(Errors);
    }

    [Fact]
    public void M17_M18_PauseFreezesTheGameAndOpensTheSettingsBuiltFromTheTemplates()
    {
        StartLevel();
        Run("click GameUI/InGameUI/PauseButton");
        // Pause freezes time and mixer pitch, and hides the HUD and radar.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(0f, Mixer("Pitch"));
        Assert.True(Shown("GameUI/Pause") && !Shown("GameUI/InGameUI") && !Shown("GameUI/RadarUI"));
        Run("click GameUI/Pause/Settings");
        Assert.True(Shown("GameUI/Settings") && !Shown("GameUI/Pause"));
        var list = Find("GameUI/Settings/List").transform;
        // Only active rows count, in list order, each read from its first Text.
        var labels = Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i)).Where(c => c.gameObject.activeSelf).Select(c => c.GetComponentInChildren<Text>().text);
        // Section headers sit between the rows: Graphics, Audio, Controls and Game.
        Assert.Equal(new[] { "Graphics", "Quality", "Antialiasing", "Audio", "Music volume", "Sound volume", "Controls", "Sensitivity", "Auto fire", "Game", "Radar", "Tutorial mode" }, labels);
        // Rows come from one template holding both a slider and a toggle; Quality shows only its
        // slider.
        Assert.True(Shown("GameUI/Settings/List/Row(Clone)[0]/Slider") && !Shown("GameUI/Settings/List/Row(Clone)[0]/Toggle"));
        Run("click GameUI/Settings/Close");
        Assert.True(Shown("GameUI/Pause") && !Shown("GameUI/Settings"));
        Run("click GameUI/Pause/Resume");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Shown("GameUI/InGameUI") && Shown("GameUI/RadarUI") && !Shown("GameUI/Pause"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void M19_M26_EachSettingTakesEffectAtOnceAndIsKeptForTheNextLevel()
    {
        StartLevel();
        Run("click GameUI/InGameUI/PauseButton");
        Run("click GameUI/Pause/Settings");
        // Cloned rows exclude the headers: [0] quality, [1] antialiasing, [2] music, [3] sound,
        // [4] sensitivity, [5] auto fire, [6] radar, [7] tutorial.
        const string row = "GameUI/Settings/List/Row(Clone)";
        Run("slider " + row + "[0]/Slider 1");
        Assert.Equal(1, QualitySettings.masterTextureLimit);
        Run("toggle " + row + "[1]/Toggle on");
        Assert.Equal(4, QualitySettings.antiAliasing);
        Run("slider " + row + "[2]/Slider -10");
        Assert.Equal(-10f, Mixer("Music"));
        Run("slider " + row + "[3]/Slider -5");
        Assert.Equal(-5f, Mixer("Sounds"));
        Run("slider " + row + "[4]/Slider 2");
        // A sensitivity of 2 is applied as 200, that is × 100.
        Assert.Equal(200f, Find("Player").GetComponent<CharacterMoveAndLook>().Sensitivity);
        Run("toggle " + row + "[5]/Toggle off");
        // Turning auto fire off shows the right fire button and clears the agent's private flag.
        Assert.True(Find("GameUI/InGameUI/FireButton_Right").activeSelf);
        Assert.False(Ui.Get<bool>(Agent, "AutoFireLocal"));
        Run("toggle " + row + "[6]/Toggle off");
        Assert.False(Find("Player/RadarCamera").activeSelf);
        Run("toggle " + row + "[7]/Toggle off");

        // After a fresh boot the saved settings must hold every value set above.
        Restart();
        var settings = PlayerBinaryDataManager.SettingsData;
        Assert.Equal((1, true, -10f, -5f, 2f, false, false, false), (settings.QualityLevel, settings.AA, settings.MusicLevel, settings.SoundLevel, settings.SensitivityLevel, settings.AutoFire, settings.Radar, settings.Tutorial));
        Run("click Canvas/MainUI/MenuButtons/Levels");
        Run("click Canvas/MainUI/LevelSelect/Levels/Level(Clone)[0]");
        WaitLoaded();
        // The first level loaded afterwards applies the saved fire button, radar and volumes when
        // it starts.
        Assert.True(Find("GameUI/InGameUI/FireButton_Right").activeSelf);
        Assert.False(Find("Player/RadarCamera").activeSelf);
        Assert.Equal(-10f, Mixer("Music"));
        Assert.Equal(-5f, Mixer("Sounds"));
        Run("click GameUI/InGameUI/PauseButton");
        Run("click GameUI/Pause/Settings");
        // Reopened, the settings show the saved sensitivity slider at 2.
        Assert.Contains("[slider 2]", Run("print"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void M27_TipsShowOneAtATimeAndNoneOnceTheTutorialIsOff()
    {
        StartLevel();
        // The first tip appears at the level start as an Info message.
        Assert.Equal("Stand still to aim better.", Text("GameUI/InGameUI/Messages/Handler/Text"));
        Assert.True(Shown("GameUI/InGameUI/Messages/Handler/Info"));
        // Polls for up to three seconds until the first tip leaves, then allows 0.35 seconds for
        // the next tip to appear.
        for (int i = 0; i < 30 && Text("GameUI/InGameUI/Messages/Handler/Text").StartsWith("Stand"); i++) Wait(0.1f);
        Wait(0.35f);
        Assert.Equal("Look around with the right side of the screen.", Text("GameUI/InGameUI/Messages/Handler/Text"));

        PlayerBinaryDataManager.SettingsData.Tutorial = false;
        var box = MessageBox.GetInstance();
        var queue = Ui.Get<List<MessageBox.Message>>(box, "Messages");
        int queued = queue.Count;
        // With the tutorial off, asking for a tip queues nothing.
        box.ShowInteractTip(true);
        Assert.Equal(queued, queue.Count);
        box.ShowMessage("Hold on", MessageBox.MessageType.Warning, 1f, 0f);
        // The warning waits behind any tip already showing, so this polls for up to 15 seconds.
        for (int i = 0; i < 150 && Text("GameUI/InGameUI/Messages/Handler/Text") != "Hold on"; i++) Wait(0.1f);
        Assert.True(Shown("GameUI/InGameUI/Messages/Handler/Warning") && !Shown("GameUI/InGameUI/Messages/Handler/Info"));
        Wait(1.1f);
        // About a second after the warning appeared, the handler is hidden and the queue is empty.
        Assert.False(Shown("GameUI/InGameUI/Messages/Handler"));
        Assert.Empty(queue);
        // One queued while the one before it still waits to start comes after it.
        foreach (var text in new[] { "One", "Two", "Three" })
        {
            // Queued at 0, 0.5 and 1.1 seconds; all three must be shown in that order, ending on
            // "Three".
            box.ShowMessage(text, MessageBox.MessageType.Info, 1f, 0.2f);
            Wait(text == "One" ? 0.5f : 0.6f);
        }
        // Polls for up to four seconds for the last message to come up.
        for (int i = 0; i < 40 && Text("GameUI/InGameUI/Messages/Handler/Text") != "Three"; i++) Wait(0.1f);
        Assert.Equal("Three", Text("GameUI/InGameUI/Messages/Handler/Text"));
        Assert.Empty(Errors);
    }
}
