/*
 * Implements ILeaderboadrs as a singleton that returns fixed defaults: scores and ranks are zero
 * and leaderboard ids are empty strings. The load and post methods accept callbacks, but their
 * bodies do not run them. A public list of XmlNode resources sits beside a private loader that
 * returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class AndroidGPSLeaderboards : Singleton<AndroidGPSLeaderboards>, ILeaderboadrs
{
    #region ILeaderboads
    private Action _onLeaderboardsLoaded;
    private Action _onLeaderboardsFailed;
    private Action _onScorePosted;
    private Action _onTopLeaderBoardsLoaded;

    public void LoadLeaderboards(Action onLoad, Action onFailed)
    {
    }

    public int GetCurrentPlayerScore(LeaderboardID leaderboardId)
    {
        return 0;
    }

    public int GetCurrentPlayerRank(LeaderboardID leaderboardId)
    {
        return 0;
    }

    public void PostScore(int score, LeaderboardID leaderboardId, Action onPost)
    {
    }


    public void LoadTopScores(LeaderboardID leaderboardId, int count, Action onLoad, string timeSpan = null,
        string group = null)
    {
    }

    /// <summary>
    /// Allocates an array of count slots with every element null, so callers must null-check
    /// entries. A negative count throws OverflowException.
    /// </summary>
    public LeaderboardEntry[] GetTop(LeaderboardID leaderboardId, int count, string timeSpan = null,
        string group = null)
    {

        return new LeaderboardEntry[count];
    }

    public string GetLeaderboardId(LeaderboardID id)
    {
        return string.Empty;
    }

    #endregion


    #region Resources


    public List<XmlNode> Resources;

    private List<XmlNode> LoadResources()
    {
        return new List<XmlNode>();

    }

    /// <summary>
    /// Virtual, so a subclass can supply its own XML text; the base returns an empty string.
    /// </summary>
    protected virtual string GetXmlRes()
    {
        return string.Empty;
    }
    #endregion


}
