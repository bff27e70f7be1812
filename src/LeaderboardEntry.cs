/// <summary>
/// A plain holder for one leaderboard row: a display name and an integer score.
/// </summary>
public class LeaderboardEntry
{
    public string Name;
    public int Score;
}
