/*
 * A singleton implementation of IAchievements with paired public overloads for the
 * AchievementListZD2 and AchievementListZD1 enums, plus private string-keyed overloads beside
 * them. The method bodies shown are empty, so calls return without effect, and no shared state is
 * read or written.
 */
using UnityEngine;

public class AchievementsGPS : Singleton<AchievementsGPS>, IAchievements
{
    private bool _achievementsReady = false;

    public AchievementsGPS()
    {

    }

    #region IAchievements

    public void LoadAchievements()
    {
    }

    static void LoadAchievementsInternal()
    {
    }

    void CheckZD1()
    {

    }

    public void UnlockAchievements()
    {
    }

    void UnlockAchievementsInternal()
    {

    }

    public void UnlockAchievement(AchievementListZD2 achievement)
    {

    }

    public void UnlockAchievement(AchievementListZD1 achievement)
    {
    }

    void UnlockAchievement(string achievementName)
    {
 
    }

    public void IncrementAchievement(AchievementListZD2 achievement, int value)
    {
    }

    public void IncrementAchievement(AchievementListZD1 achievement, int value)
    {
    }

    void IncrementAchievement(string achievementName, int value)
    {
 
    }

    /// <summary>
    /// Returns false for every name, so a caller treats every achievement as locked.
    /// </summary>
    bool IsAchievementUnlocked(string achievementName)
    {
        return false;
    }

    #endregion
}
