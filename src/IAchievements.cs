/// <summary>
/// Online achievements.
/// </summary>
public interface IAchievements
{
    /// <summary>
    /// Unlocks every achievement already earned.
    /// </summary>
    void UnlockAchievements();

    void UnlockAchievement(AchievementListZD1 achievement);
}
