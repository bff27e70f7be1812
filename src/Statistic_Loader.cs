/*
 * Runs the end-of-level results screen when its object is enabled. OnEnable shuts down spawning
 * and effects, mutes the sound group, posts XP to the leaderboards and unlocks achievements.
 * UpdateUI then fills in the stat texts and reveals them one at a time. It picks a star rating
 * from the bite count and passes it to ShowStars, which records the rating, shows level progress
 * and lights the stars in turn. All of this runs on scaled-time waits, so the time scale is reset
 * to 1.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class Statistic_Loader : MonoBehaviour
{
    [SerializeField] private Text Time;
    [SerializeField] private Text Shots;
    [SerializeField] private Text Accuracy;
    [SerializeField] private Text Kills;
    [SerializeField] private Text Headshots;
    [SerializeField] private Text Legshots;
    [SerializeField] private Text Armshots;
    [SerializeField] private Text XP;
    [SerializeField] private GameObject BlackStar1;
    [SerializeField] private GameObject BlackStar2;
    [SerializeField] private GameObject BlackStar3;
    [SerializeField] private GameObject YellowStar1;
    [SerializeField] private GameObject YellowStar2;
    [SerializeField] private GameObject YellowStar3;
    [SerializeField] private GameObject Explosion1;
    [SerializeField] private GameObject Explosion2;
    [SerializeField] private GameObject Explosion3;
    [SerializeField] private Text TopText;
    [SerializeField] private Text BottomText;
    [SerializeField] private GameObject StarsHolder;

    [SuppressMessage("ReSharper", "UnusedMember.Local")]
    [SuppressMessage("ReSharper", "ArrangeTypeMemberModifiers")]
    void OnEnable()
    {
        Singleton<Dispather>.GetInstance().Respawner.ArenaOff();
        Singleton<Dispather>.GetInstance().Respawner.StopSpawn();
        Singleton<Dispather>.GetInstance().Respawner.DespawnAll();

        Singleton<EffectManager>.GetInstance().PutAllBack();

        MuteSounds();

        // StartCoroutine fails on an inactive behaviour, hence the guard.
        if (isActiveAndEnabled)
        {
            StartCoroutine(UpdateUI());
        }

        // Scores are posted at once, without waiting for the UI reveal to finish.
        PostScores();

        Singleton<Dispather>.GetInstance().Achievements.UnlockAchievements();

        // WaitForSeconds counts scaled time, so a time scale of 0 would stall UpdateUI and
        // ShowStars. The coroutine's first wait only starts after OnEnable returns, so setting the
        // scale last still works.
        Singleton<TimeController>.GetInstance().SetTimeScale(1f);
    }

    void PostScores()
    {
        // Copies the session's total XP into the saved player data before posting it.
        PlayerBinaryDataManager.PlayerData.XP = Singleton<StatisticsManager>.GetInstance().XP;
        // Total XP goes to the players board; arena levels also post only the XP gained this
        // session to the arena board.
        Singleton<Dispather>.GetInstance().Leaderboards.PostScore(Singleton<StatisticsManager>.GetInstance().XP, LeaderboardID.PlayersTop);
        if (Singleton<Levels_Manager>.GetInstance().currentLevel.isArena)
        {
            Singleton<Dispather>.GetInstance().Leaderboards.PostScore(Singleton<StatisticsManager>.GetInstance().GetXPGained(), LeaderboardID.ArenaTop);
        }
    }

    void MuteSounds()
    {
        var mixerGroups = new List<AudioMixerGroup>();
        // FindObjectsOfTypeAll also returns loaded assets, so the mixer groups are found even
        // outside the scene. The exposed Sounds parameter of the Master group's mixer is set to
        // -80 dB, the mixer's lowest volume.
        mixerGroups.AddRange(Resources.FindObjectsOfTypeAll<AudioMixerGroup>());
        var masterGroup = mixerGroups.Find(query => query.name == "Master");
        masterGroup.audioMixer.SetFloat("Sounds", -80);
    }

    IEnumerator UpdateUI()
    {
        // Every text is filled in first, then the objects are switched on one by one at 0.2 second
        // intervals.
        Time.text = Singleton<StatisticsManager>.GetInstance().GetTimeAsString();
        Shots.text = Singleton<StatisticsManager>.GetInstance().Shots.ToString();
        // All four percentages use Shots as the denominator.
        Accuracy.text = GetPercentage(Singleton<StatisticsManager>.GetInstance().Hits, Singleton<StatisticsManager>.GetInstance().Shots);
        Kills.text = Singleton<StatisticsManager>.GetInstance().Kills.ToString();
        Headshots.text = GetPercentage(Singleton<StatisticsManager>.GetInstance().HeadShots, Singleton<StatisticsManager>.GetInstance().Shots);
        Armshots.text = GetPercentage(Singleton<StatisticsManager>.GetInstance().ArmShots, Singleton<StatisticsManager>.GetInstance().Shots);
        Legshots.text = GetPercentage(Singleton<StatisticsManager>.GetInstance().LegShots, Singleton<StatisticsManager>.GetInstance().Shots);
        XP.text = Singleton<StatisticsManager>.GetInstance().GetXPGained().ToString();

        yield return new WaitForSeconds(0.2f);
        Time.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.2f);
        Kills.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.2f);
        Shots.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.2f);
        Accuracy.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.2f);
        Headshots.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.2f);
        Legshots.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.2f);
        Armshots.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.2f);
        XP.gameObject.SetActive(true);

        // A one-second pause follows the last stat before the rating is computed; a rating of 0
        // starts no star animation.
        yield return new WaitForSeconds(1);

        var stars = GetsStarsCount();
        if (stars > 0 && isActiveAndEnabled)
        {
            StartCoroutine(ShowStars(stars));
        }
    }

    int GetsStarsCount()
    {
        // Each later check overrides the earlier ones, so the tightest matching band wins. For
        // example, 25 bites gives 1 star, 10 gives 2, 3 gives 3, and any negative count gives 0.
        // TopText is set to the matching localized message along the way.
        int stars = 1;
        TopText.text = Singleton<LocalizationManager>.GetInstance().Localize("<1STAR>");

        if (Singleton<StatisticsManager>.GetInstance().Bites <= 20)
        {
            stars = 2;
            TopText.text = Singleton<LocalizationManager>.GetInstance().Localize("<2STAR>");
        }

        if (Singleton<StatisticsManager>.GetInstance().Bites <= 5)
        {
            stars = 3;
            TopText.text = Singleton<LocalizationManager>.GetInstance().Localize("<3STAR>");
        }

        if (Singleton<StatisticsManager>.GetInstance().Bites < 0)
        {
            stars = 0;
            TopText.text = Singleton<LocalizationManager>.GetInstance().Localize("<0STAR>");
        }

        return stars;
    }

    IEnumerator ShowStars(int starcount)
    {
        // The rating is stored before any wait, so it is recorded even if the coroutine stops
        // partway through.
        Singleton<Levels_Manager>.GetInstance().SetStars(starcount);
        StarsHolder.SetActive(true);

        yield return new WaitForSeconds(0.5f);
        TopText.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        // The level at the start of the session is worked out from XP minus the XP gained. For
        // example, XP 1200 with 300 gained compares the level for 900 with the level for 1200.
        var PlayerLevelStart = Singleton<StatisticsManager>.GetInstance().GetLevelByXP(Singleton<StatisticsManager>.GetInstance().XP - Singleton<StatisticsManager>.GetInstance().GetXPGained());
        var PlayerLevelEnd = Singleton<StatisticsManager>.GetInstance().GetLevelByXP(Singleton<StatisticsManager>.GetInstance().XP);

        if (PlayerLevelEnd - PlayerLevelStart > 0)
        {
            // The message uses PlayerLevel, not PlayerLevelEnd.
            BottomText.text = Singleton<LocalizationManager>.GetInstance().Localize("<Level>") + " " + Singleton<StatisticsManager>.GetInstance().PlayerLevel + " " + Singleton<LocalizationManager>.GetInstance().Localize("<Reached>") + "!";
        }
        else
        {
            // The next level, PlayerLevelEnd + 1, starts at threshold PlayerLevelEnd.
            var PlayerLevelNext = Singleton<StatisticsManager>.GetInstance().GetLevelValue(PlayerLevelEnd);
            // Shows the XP still missing: with a next threshold of 1500 and XP of 1200, the text
            // reads 300 followed by the localized suffix.
            BottomText.text = (PlayerLevelNext - Singleton<StatisticsManager>.GetInstance().XP) + " " + Singleton<LocalizationManager>.GetInstance().Localize("<XPBefore>") + "!";
        }

        BottomText.gameObject.SetActive(true);

        // Stars light in order, each after a one-second wait: first the explosion, then 0.2
        // seconds later the black star is swapped for the yellow one. The nesting stops the
        // sequence at starcount.
        if (starcount >= 1)
        {
            yield return new WaitForSeconds(1);
            Explosion1.SetActive(true);
            yield return new WaitForSeconds(0.2f);
            BlackStar1.SetActive(false);
            YellowStar1.SetActive(true);
            if (starcount >= 2)
            {
                yield return new WaitForSeconds(1);
                Explosion2.SetActive(true);
                yield return new WaitForSeconds(0.2f);
                BlackStar2.SetActive(false);
                YellowStar2.SetActive(true);
                if (starcount >= 3)
                {
                    yield return new WaitForSeconds(1);
                    Explosion3.SetActive(true);
                    yield return new WaitForSeconds(0.2f);
                    BlackStar3.SetActive(false);
                    YellowStar3.SetActive(true);
                }
            }
        }
    }

    [SuppressMessage("ReSharper", "ArrangeTypeMemberModifiers")]
    [SuppressMessage("ReSharper", "UnusedMember.Local")]
    public void HideStars()
    {
        // Public entry point that hides the whole star block.
        StarsHolder.SetActive(false);
    }

    private string GetPercentage(int part, int full)
    {
        // Gives a truncated whole percent: 3 of 8 is 37.5, cast to 37, so "37%". Zero shots gives
        // "0%" instead of dividing by zero.
        return full != 0 ? (int) ((float) part/full*100) + "%" : "0%";
    }
}
