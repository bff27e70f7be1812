/*
 * Implements IAchievements by logging only. Load logs on the calling thread, while each unlock and
 * increment call starts a new thread that writes one line through the dispatcher's logger. Because
 * of those threads, log lines may appear out of call order, and the logger is reached off the main
 * thread.
 */
using UnityEngine;
using System.Threading;

public class DummyAchievements : Singleton<DummyAchievements>, IAchievements
{
    #region IAchievements

    public void LoadAchievements()
    {
        Singleton<Dispather>.GetInstance().Logger.WriteLog("Achievements Loaded");
    }

    public void UnlockAchievements()
    {
        new Thread(() => { Singleton<Dispather>.GetInstance().Logger.WriteLog("Check all Achievements"); }).Start();
    }

    public void UnlockAchievement(AchievementListZD2 achievement)
    {
        new Thread(() => { Singleton<Dispather>.GetInstance().Logger.WriteLog("Unlock " + achievement.ToString()); }).Start();
    }

    public void UnlockAchievement(AchievementListZD1 achievement)
    {
        new Thread(() => { Singleton<Dispather>.GetInstance().Logger.WriteLog("Unlock " + achievement.ToString()); }).Start();
    }

    public void IncrementAchievement(AchievementListZD2 achievement, int value)
    {
        // The logged number is the value argument as given. For example, IncrementAchievement(x,
        // 3) logs "Increment x to 3", with the enum member's name in place of x.
        new Thread(() => { Singleton<Dispather>.GetInstance().Logger.WriteLog("Increment " + achievement.ToString() + " to " + value.ToString()); }).Start();
    }

    public void IncrementAchievement(AchievementListZD1 achievement, int value)
    {
        new Thread(() => { Singleton<Dispather>.GetInstance().Logger.WriteLog("Increment " + achievement.ToString() + " to " + value.ToString()); }).Start();
    }

    #endregion
}
