using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The rules the jobs rest on: singleton lookup and signal dispatch.</summary>
public class CoreTests : GameTest
{
    class Counter : MonoBehaviour { public int Calls; public void Count() { Calls++; } }

    [Fact]
    public void SingletonsAreFoundOrCreatedAndKeptWhileTemporaryOnesGoWithTheirScene()
    {
        Boot();
        var levels = Levels_Manager.GetInstance();
        Assert.Equal("Levels_Manager", levels.name);
        var dispather = Dispather.GetInstance();
        Assert.Equal("DontDestroyOnLoad", dispather.gameObject.scene.name);
        var signals = dispather.Signal as Signals;
        Assert.Equal("MainMenu", signals.gameObject.scene.name);
        SceneManager.LoadScene(0);
        StandIn.Step(2);
        Assert.Same(levels, Levels_Manager.GetInstance());
        Assert.Single(Object.FindObjectsOfType<Levels_Manager>());
        Assert.True(signals == null);
        Assert.NotNull(dispather.Signal);
        Assert.Null(SingletonTemporary<ScriptEditor>.GetInstance());
    }

    [Fact]
    public void ASignalRunsAListenerOnceAndSkipsOnesWhoseObjectIsGone()
    {
        Boot();
        var signal = Dispather.GetInstance().Signal;
        var counter = new GameObject("c").AddComponent<Counter>();
        signal.AddListener(Signal.P_Pause, counter.Count);
        signal.AddListener(Signal.P_Pause, counter.Count);
        signal.Dispatch(Signal.P_Pause);
        signal.Dispatch(Signal.P_Release);
        Assert.Equal(1, counter.Calls);
        Object.DestroyImmediate(counter.gameObject);
        signal.Dispatch(Signal.P_Pause);
        Assert.Equal(1, counter.Calls);
    }
}
