/// <summary>
/// Names the two leaderboards, the players' top and the arena top.
/// </summary>
public enum LeaderboardID
{
    PlayersTop,
    ArenaTop
}
