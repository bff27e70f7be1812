using System;

/// <summary>
/// Online leaderboards.
/// </summary>
public interface ILeaderboadrs
{
    void LoadLeaderboards(Action onLoad, Action onFailed);

    int GetCurrentPlayerScore(LeaderboardID id);

    /// <summary>
    /// onPost runs once the score is posted; callers may leave it out.
    /// </summary>
    void PostScore(int score, LeaderboardID id, Action onPost = null);

    /// <summary>
    /// onLoad runs once the top count entries are loaded; GetTop then returns them.
    /// </summary>
    void LoadTopScores(LeaderboardID id, int count, Action onLoad, string timeSpan = null, string group = null);

    LeaderboardEntry[] GetTop(LeaderboardID id, int count, string timeSpan = null, string group = null);
}
