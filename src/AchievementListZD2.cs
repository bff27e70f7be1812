/// <summary>
/// Achievements of the second game variant; this build has none.
/// </summary>
public enum AchievementListZD2
{
}
