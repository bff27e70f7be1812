using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: each test plays the game afresh from the host's start, with its own save folder and the same
/// random numbers, and sees the log. The engine is one per process, so tests run one at a time.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string Dir = Path.Combine(Path.GetTempPath(), "gametests", Guid.NewGuid().ToString("N"));
    protected readonly List<string> Log = new List<string>();

    protected GameTest()
    {
        StandIn.LogToConsole = false;
        Application.logMessageReceived += OnLog;
        UnityEngine.Analytics.Analytics.Sent.Clear();
        Intro.shown = true;
        UnityEngine.Random.InitState(0);
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        Log.Add(type == LogType.Log ? condition : type + ": " + condition);
    }

    /// <summary>Starts the game (scene 0) with this test's save folder.</summary>
    protected void Boot() { Game.Boot(Dir); }

    /// <summary>Runs a host command (click, press, print...) and returns what it prints.</summary>
    protected string Run(string command) { return Commands.Run(command); }

    protected void Wait(float seconds) { StandIn.RunSeconds(seconds); }

    protected static GameObject Find(string path) { return Ui.Find(path); }
    protected static bool Shown(string path) { var go = Find(path); return go != null && go.activeInHierarchy; }
    protected static Transform Player { get { return Find("Player").transform; } }
    protected static Agent_Human Agent { get { return Find("Player/Camera").GetComponent<Agent_Human>(); } }
    protected static LoadGameplayComponent Loader { get { return LoadGameplayComponent.GetInstance(); } }

    /// <summary>
    /// Starts the game, picks entry i of the menu's level list (or the "Arenas" list) and waits until the level is loaded;
    /// the Street (entry 1) as a player who has completed the Lab, which unlocks it.
    /// </summary>
    protected void StartLevel(int entry = 0, string list = "Levels")
    {
        Boot();
        if (entry == 1)
        {
            var lab = PlayerBinaryDataManager.GetLevelData("L1");
            lab.isCompleted = true;
            PlayerBinaryDataManager.SetLevelData("L1", lab);
            Boot();
        }
        Run("click Canvas/MainUI/MenuButtons/" + list);
        Run("click Canvas/MainUI/LevelSelect/Levels/Level(Clone)[" + entry + "]");
        WaitLoaded();
    }

    /// <summary>Waits until the level's LoadGameplayComponent reports it loaded, then one frame more.</summary>
    protected void WaitLoaded()
    {
        for (int i = 0; i < 60 && (LoadGameplayComponent.GetInstance() == null || !LoadGameplayComponent.GetInstance().isLoaded); i++) Wait(0.1f);
        Wait(0.1f);
    }

    /// <summary>Ends the game (its objects are destroyed, so Log.csv is closed) and returns Log.csv's lines.</summary>
    protected string[] LogCsv()
    {
        System.Threading.Thread.Sleep(50);
        StandIn.Reset();
        return File.ReadAllLines(Path.Combine(Dir, "Log.csv"));
    }

    /// <summary>Quits and starts the game again on the same save folder, as a new process would (nothing kept in memory).</summary>
    protected void Restart()
    {
        StandIn.Reset();
        typeof(PlayerBinaryDataManager).GetField("prefs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        Boot();
    }

    /// <summary>Exceptions and errors the game logged; a passing job logs none unless it means to.</summary>
    protected IEnumerable<string> Errors { get { return Log.Where(l => l.StartsWith("Exception") || l.StartsWith("Error")); } }

    public void Dispose()
    {
        System.Threading.Thread.Sleep(20);
        StandIn.Reset();
        Application.logMessageReceived -= OnLog;
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }
}
