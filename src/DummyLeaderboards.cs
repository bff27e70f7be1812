/*
 * Simulates a leaderboard service. The load, post and top-score requests each start a coroutine
 * that waits two seconds of scaled time and then runs the success callback, if one was given.
 * Score, rank and id are constants. GetTop builds a table whose first row is the current player,
 * taken from the dispatcher's player services.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DummyLeaderboards : Singleton<DummyLeaderboards>, ILeaderboadrs
{
    #region ILeaderboards

    /// <summary>
    /// OnFailed is accepted but not invoked here; only the success callback runs.
    /// </summary>
    public void LoadLeaderboards(Action onLoad, Action OnFailed)
    {
        StartCoroutine(LoadingLeaderboards(onLoad));
    }

    IEnumerator LoadingLeaderboards(Action onLoad)
    {
        // WaitForSeconds uses scaled time, so the callback is delayed further while the game's
        // time scale is reduced.
        yield return new WaitForSeconds(2);
        if (onLoad != null)
            onLoad();
    }

    public int GetCurrentPlayerScore(LeaderboardID LeaderboardID)
    {
        return 100500;
    }

    public void PostScore(int score, LeaderboardID LeaderboardID, Action OnPost)
    {
        StartCoroutine(PostingScore(OnPost));
    }

    IEnumerator PostingScore(Action onPost)
    {
        yield return new WaitForSeconds(2);
        if (onPost != null)
            onPost();
    }

    public void LoadTopScores(LeaderboardID LeaderboardID, int count, Action OnLoad, string TimeSpan = null, string Group = null)
    {
        StartCoroutine(LoadingTopLeaderboards(OnLoad));
    }

    IEnumerator LoadingTopLeaderboards(Action onLoad)
    {
        yield return new WaitForSeconds(2);
        if (onLoad != null)
            onLoad();
    }

    public int GetCurrentPlayerRank(LeaderboardID LeaderboardID)
    {
        return 1;
    }

    /// <summary>
    /// Row 0 is the player with score 100500; each later row i is SampleStudio with 10000 * (count
    /// - i). Example with count 3: the player at 100500, then 20000, then 10000. A count of zero or
    /// less returns an empty array.
    /// </summary>
    public LeaderboardEntry[] GetTop(LeaderboardID LeaderboardID, int count, string TimeSpan = null, string Group = null)
    {
        var _Top = new List<LeaderboardEntry>();

        for (var i = 0; i < count; i++)
        {
            var _TopEntry = new LeaderboardEntry();
            if (i == 0)
            {
                _TopEntry.Name = Singleton<Dispather>.GetInstance().PlayerServices.GetPlayerName();
                _TopEntry.Score = GetCurrentPlayerScore(LeaderboardID);
            }
            else
            {
                _TopEntry.Name = "SampleStudio";
                _TopEntry.Score = 10000 * (count - i);
            }
            _Top.Add(_TopEntry);
        }
        return _Top.ToArray();
    }

    #endregion

    public string GetLeaderboardId(LeaderboardID id)
    {
        return "Leadeboard";
    }
}
