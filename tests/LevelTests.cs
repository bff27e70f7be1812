/*
 * Plays levels through the same host commands a player would use. StartLevel boots the game,
 * clicks a list entry and waits for the loader; each test then drives axes, pointers and keys with
 * Run and lets time pass with Wait, before reading positions, health, HUD objects and input state.
 * Hold sets an axis, waits, then zeroes it, so each movement lasts a known time and the next step
 * starts from rest. The touch test puts static input state back in a finally block, because the
 * engine and its statics live on across tests in the process.
 */
using Host;
using UnityEngine;
using Xunit;
using Sent = UnityEngine.Analytics.Analytics;

/// <summary>Starting a level (list, New game, Continue) and the player's body in it: moving, looking, falls.</summary>
public class LevelTests : GameTest
{
    /// <summary>
    /// The camera is a child of the player: yaw turns the body (Player), and pitch turns this
    /// transform, which the mouse test reads separately.
    /// </summary>
    static Transform Camera { get { return Find("Player/Camera").transform; } }

    /// <summary>Holds an axis for a while, then lets it go.</summary>
    void Hold(string axis, float value, float seconds)
    {
        Run("axis " + axis + " " + value);
        Wait(seconds);
        // Zeroing the axis is what stops the movement; without it the input would keep acting
        // through later waits.
        Run("axis " + axis + " 0");
    }

    [Fact]
    public void G1_M10_ALevelEntryStartsTheLevelWithThePlayerOnTheGroundAndReady()
    {
        StartLevel();
        Assert.True(Loader.isLoaded);
        // The spawn is at (0, 1.6, -15); 1.6 is the body centre's height over the ground, the same
        // offset the spawn-point test adds.
        Assert.True(Vector3.Distance(new Vector3(0f, 1.6f, -15f), Player.position) < 0.01f);
        Assert.True(Find("Player").GetComponent<CharacterController>().isGrounded);
        Assert.Equal(100, Agent.Health);
        Assert.False(Find("PlayServices/Loader/Overlay").activeSelf);
        Assert.Null(Find("MenuCamera"));
        // Analytics events are matched by key; starting the first level sends one named after its
        // scene in angle brackets.
        Assert.Contains(Sent.Sent, e => e.Key == "Level<Lab>");
        Assert.Equal("100", Find("GameUI/InGameUI/Health").GetComponent<UnityEngine.UI.Text>().text);
        // Play is on: the HUD's next-weapon button switches to the heavy weapon.
        Run("click GameUI/InGameUI/Weapon/Next");
        Wait(1.5f);
        // WeaponSlots[1] holds the heavy weapon, and the check comes after 1.5 s of play.
        Assert.Same(Agent.WeaponSlots[1].SlotWeapon, Agent.CurrentWeapon);
        Assert.Empty(Errors);
        // LogCsv ends the game, so it has to be the last step that touches game objects.
        Assert.Contains(LogCsv(), l => l.Contains("RespawnManager Initialization done"));
    }

    [Fact]
    public void G1_ASpawnPointWithNoGroundWithinTenMetresBelowPutsThePlayerAtIt()
    {
        StartLevel();
        Loader.transform.position = new Vector3(5f, 21f, -12f);
        // PlacePlayerOnGround is private, so reflection calls it after the spawn point is moved 21
        // m up, where nothing lies within ten metres below.
        typeof(LoadGameplayComponent).GetMethod("PlacePlayerOnGround", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(Loader, null);
        // The expected y is 21 + 1.6 = 22.6: with no ground found, the player stands at the spawn
        // point raised by the body height. The position is printed if the check fails.
        Assert.True(Vector3.Distance(new Vector3(5f, 22.6f, -12f), Player.position) < 0.01f, Player.position.ToString());
    }

    [Fact]
    public void G1_AnArenaEntryIsReportedAsAnArena()
    {
        // Entry 2 of the Arenas list loads the Yard scene, and its analytics key is "Arena
        // <Yard>", with a space, unlike the level key.
        StartLevel(2, "Arenas");
        Assert.Equal("Yard", Loader.gameObject.scene.name);
        Assert.Contains(Sent.Sent, e => e.Key == "Arena <Yard>");
        Assert.Empty(Errors);
    }

    [Fact]
    public void M11_NewGameReachesTheFirstLevel()
    {
        Boot();
        Run("click Canvas/MainUI/MenuButtons/NewGame");
        WaitLoaded();
        Assert.Equal("Lab", Loader.gameObject.scene.name);
        Assert.Equal(100, Agent.Health);
        Assert.Empty(Errors);
    }

    [Fact]
    public void M12_ContinueResumesTheSavedLevelEvenWithNoCheckpointSaved()
    {
        Boot();
        // Saving a last level that has no checkpoint and then booting again makes Continue resume
        // that level from its start.
        PlayerBinaryDataManager.LastLevelID = "L2";
        Assert.Empty(PlayerBinaryDataManager.GetLevelData("L2").Checkpoints);
        Boot();
        Run("click Canvas/MainUI/MenuButtons/Continue");
        WaitLoaded();
        Assert.Equal("Street", Loader.gameObject.scene.name);
        Assert.True(Loader.isLoaded);
        Assert.Equal(100, Agent.Health);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G5_KeysMoveThePlayerAndAFallOffTheBlockHurtsThroughTheBody()
    {
        StartLevel();
        // Speed is read from the component, so the expected distances follow it: one second
        // forward moves Speed metres along z, and half a second left moves Speed/2 along negative
        // x.
        float speed = Find("Player").GetComponent<CharacterMoveAndLook>().Speed;
        Hold("Vertical", 1f, 1f);
        // Precision 0 compares the values after rounding to whole metres, which leaves room for
        // acceleration and frame steps.
        Assert.Equal(-15f + speed, Player.position.z, 0);
        Hold("Horizontal", -1f, 0.5f);
        Assert.Equal(-speed / 2f, Player.position.x, 0);

        // From the top of the 4 m block: a fall of 5.6 m (from the body's centre) costs about 31.
        Player.position = new Vector3(10f, 5.6f, 12.5f);
        Hold("Vertical", 1f, 0.3f);
        Wait(1.5f);
        // Back on the ground the body centre is 1.6 m above it, checked to one decimal place; a
        // health of 65 to 72 brackets the expected loss of about 31.
        Assert.Equal(0f, Player.position.y - 1.6f, 1);
        Assert.InRange(Agent.Health, 65, 72);
        Assert.Empty(Errors);
    }

    [Fact]
    public void FallDamage_OnlyAFallOfMoreThanTwoAndAHalfMetresLastingHalfASecondHurts()
    {
        StartLevel();
        // Body-centre heights of 2.4 and 2.9 are drops of 0.8 m and 1.3 m to the 1.6 m standing
        // height. Both are under the threshold, so health stays 100.
        Player.position = new Vector3(0f, 2.4f, 0f);
        Wait(1f);
        Player.position = new Vector3(0f, 2.9f, 0f);
        Wait(1f);
        Assert.Equal(100, Agent.Health);
        // From 4.6 the drop is 3.0 m, over the threshold, and it costs 15 to 21 points.
        Player.position = new Vector3(0f, 4.6f, 0f);
        Wait(1.5f);
        Assert.InRange(Agent.Health, 79, 85);
    }

    [Fact]
    public void G5_G6_TheSticksMoveAndTurnThePlayerOnlyOnATouchDevice()
    {
        StartLevel();
        const string stick = "pointer GameUI/InGameUI/MoveStick ";
        try
        {
            // On a non-touch platform the stick gets the pointer events but sets neither LeftTouch
            // nor the vertical axis.
            Run(stick + "down 200 200");
            Run(stick + "drag 200 240");
            Assert.False(InputAxisWrapper.LeftTouch);
            Assert.Equal(0f, InputAxisWrapper.Vertical);
            Run(stick + "up 200 240");

            // A touch device: the sticks feed the axes and the keys are ignored.
            StandIn.MobilePlatform = true;
            Run(stick + "down 200 200");
            Run(stick + "drag 200 240");
            Assert.True(InputAxisWrapper.LeftTouch && Find("GameUI/InGameUI/MoveStick/Base/Knob").activeSelf);
            Assert.Equal(1f, InputAxisWrapper.Vertical);
            // The keyboard axis and the E key are fed while the stick is held, and both are
            // ignored. The player moves forward 3 to 6 m in the second and keeps weapon slot 0.
            Run("axis Vertical -1");
            Run("press E");
            Wait(1f);
            Assert.InRange(Player.position.z, -15f + 3f, -15f + 6f);
            Assert.Same(Agent.WeaponSlots[0].SlotWeapon, Agent.CurrentWeapon);
            Run(stick + "up 200 240");
            Assert.Equal(0f, InputAxisWrapper.Vertical);
            // Releasing the stick zeroes the axis and hides the stick's base.
            Assert.False(Find("GameUI/InGameUI/MoveStick/Base").activeSelf);
            Run("pointer GameUI/InGameUI/ViewStick down 600 300");
            Run("pointer GameUI/InGameUI/ViewStick drag 700 300");
            Wait(0.5f);
            // Dragging the view stick 100 px to the right turns the body to a yaw between 10 and
            // 90 degrees.
            Assert.InRange(Player.eulerAngles.y, 10f, 90f);
        }
        finally
        {
            // These statics outlive the test. Restoring them keeps later tests on the keyboard
            // path even when an assertion above failed.
            StandIn.MobilePlatform = false;
            InputAxisWrapper.LeftTouch = InputAxisWrapper.RightTouch = false;
            InputAxisWrapper.Vertical = InputAxisWrapper.MouseX = 0f;
        }
    }

    [Fact]
    public void G6_TheMouseTurnsTheBodyAndPitchesTheCameraUpToTheClamp()
    {
        StartLevel();
        Hold("Mouse X", 1f, 1f);
        // The expected yaw works out to about 39.55 degrees for one second of Mouse X at 1,
        // checked to one decimal place.
        Assert.Equal(30 * 45f / 1280f * 0.25f * 50f * 3f, Player.eulerAngles.y, 1);
        Hold("Mouse Y", -1f, 0.5f);
        // Half a second of Mouse Y at -1 pitches the camera down to about 23.44 degrees.
        Assert.Equal(15 * 30f / 720f * 0.25f * 50f * 3f, Camera.localEulerAngles.x, 1);
        Hold("Mouse Y", -1f, 2f);
        // Two more seconds at that rate would go far past 80, so reading exactly 80 shows the
        // clamp.
        Assert.Equal(80f, Camera.localEulerAngles.x, 1);
        Hold("Mouse Y", 1f, 4f);
        // Four seconds the other way reach the upper clamp, -80, which localEulerAngles reports as
        // 280.
        Assert.Equal(280f, Camera.localEulerAngles.x, 1);
    }

    [Fact]
    public void Crosshair_SpreadGrowsWithMovementUpToTwentyAndFeedsWeaponAccuracy()
    {
        StartLevel();
        var up = Find("GameUI/InGameUI/Crosshair/Up").GetComponent<RectTransform>();
        var left = Find("GameUI/InGameUI/Crosshair/Left").GetComponent<RectTransform>();
        // At rest the arms sit 8 from the centre. After 0.2 s of walking they are at 14, and after
        // a full second at 28, 20 further out, where the growth stops.
        Assert.Equal(new Vector2(0f, 8f), up.anchoredPosition);
        Run("axis Vertical 1");
        Wait(0.2f);
        Assert.Equal(new Vector2(0f, 14f), up.anchoredPosition);
        Wait(1f);
        Assert.Equal(new Vector2(-28f, 0f), left.anchoredPosition);
        // At full spread Weapon.AccuracyModifier is 10. Turning showsight off drops it to 0 and
        // hides the crosshair arms within 0.1 s.
        Assert.Equal(10f, Weapon.AccuracyModifier);
        Find("Player").GetComponent<CharacterMoveAndLook>().showsight = false;
        Wait(0.1f);
        Assert.Equal(0f, Weapon.AccuracyModifier);
        Assert.False(up.gameObject.activeSelf);
        Run("axis Vertical 0");
    }

    [Fact]
    public void G7_WalkingBobsTheCameraAndPlaysFootstepsAndStandingSettlesIt()
    {
        StartLevel();
        var sources = Camera.GetComponents<AudioSource>();
        // Forward, then forward and left at once: each bobs and steps, and standing settles it.
        foreach (int horizontal in new[] { 0, -1 })
        {
            // The clips are cleared on each pass, so the footstep check only sees clips assigned
            // during this walk.
            foreach (var s in sources) s.clip = null;
            Run("axis Vertical 1");
            Run("axis Horizontal " + horizontal);
            float highest = 0f;
            for (int i = 0; i < 30; i++)
            {
                Wait(1f / 30f);
                // The bob is the largest vertical camera offset seen over 30 frames spanning one
                // second of walking.
                highest = Mathf.Max(highest, Mathf.Abs(Camera.localPosition.y));
            }
            Assert.True(highest > 0.001f);
            Assert.Contains(sources, s => s.clip != null && s.clip.name.StartsWith("Step"));
            Run("axis Vertical 0");
            Run("axis Horizontal 0");
            Wait(1f);
            // One second of standing returns the camera exactly to its rest position.
            Assert.Equal(Vector3.zero, Camera.localPosition);
        }
    }
}
