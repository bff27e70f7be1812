using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void BootShowsTheMenuAfterServicesIntroAndGenuineCheck()
    {
        Intro.showen = false;
        Boot();
        Assert.Contains(Log, l => l.StartsWith("Respawner - OK"));
        Assert.Contains(Log, l => l.StartsWith("Signals - OK"));
        Assert.Contains("Main Menu", UnityEngine.Analytics.Analytics.Sent.Select(e => e.Key));
        Assert.True(Find("Canvas/LogoBack").activeSelf);
        Wait(7f);
        Assert.False(Find("Canvas/LogoBack").activeSelf);
        Assert.Contains(Log, l => l.StartsWith("Show Message Not genuine"));
        Assert.Contains("Genuine", UnityEngine.Analytics.Analytics.Sent.Select(e => e.Key));
        Assert.Contains("Canvas/MainUI/MenuButtons/NewGame/Text = \"New game\"", Run("print"));
        Assert.Empty(Errors);
    }
}
