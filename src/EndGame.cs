/*
 * Handles the end-of-level buttons. Each resets time scale, then a coroutine shows the loader and,
 * when online, an ad before loading the chosen destination. The choice is kept in nextLevel
 * because the ad close callback takes no arguments. Both the ad callback and the coroutine can
 * trigger loading, and isLoading lets only the first through.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class EndGame : MonoBehaviour
{
    enum LoadNext
    {
        ThisLevel,
        NextLevel,
        Menu
    }

    private LoadNext nextLevel;
    private bool isLoading;

    [SuppressMessage("ReSharper", "ArrangeTypeMemberModifiers")]
    [SuppressMessage("ReSharper", "UnusedMember.Local")]
    public void toMenu()
    {
        // Time scale is reset first so the one-second wait in ADChecker is not stretched by slow
        // motion left over from gameplay.
        Singleton<TimeController>.GetInstance().SetTimeScale(1f);
        if (isActiveAndEnabled)
        {
            StartCoroutine(ADChecker(LoadNext.Menu));
        }
    }

    [SuppressMessage("ReSharper", "UnusedMember.Local")]
    [SuppressMessage("ReSharper", "ArrangeTypeMemberModifiers")]
    public void Replay()
    {
        Singleton<TimeController>.GetInstance().SetTimeScale(1f);
        if (isActiveAndEnabled)
        {
            StartCoroutine(ADChecker(LoadNext.ThisLevel));
        }
    }

    [SuppressMessage("ReSharper", "ArrangeTypeMemberModifiers")]
    [SuppressMessage("ReSharper", "UnusedMember.Local")]
    public void Next()
    {
        Singleton<TimeController>.GetInstance().SetTimeScale(1f);
        if (isActiveAndEnabled)
        {
            StartCoroutine(ADChecker(LoadNext.NextLevel));    
        }
    }

    /// <summary>
    /// If an ad is already loading, only a load is requested and no ad is shown. Either way the
    /// level loads within about one second, and with no connection it loads without waiting.
    /// </summary>
    IEnumerator ADChecker(LoadNext next)
    {
        nextLevel = next;

        yield return null;
        Singleton<PlayServices>.GetInstance().ShowLoader();
        if  (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (!Singleton<Dispather>.GetInstance().Ad.isAdLoading)
            {
                Singleton<Dispather>.GetInstance().Ad.ShowAD(onAdClose);    
            }
            else
            {
                Singleton<Dispather>.GetInstance().Ad.LoadAD();
            }

            yield return new WaitForSeconds(1);
        }
        else
        {
            Singleton<Dispather>.GetInstance().Logger.WriteLog("No internet");
        }
        // Also runs after the ad callback; only the first of the two loads the level.
        onAdClose();
    }

    void onAdClose()
    {
        if (isLoading)
        {
            return;
        }
        isLoading = true;
        Singleton<PlayServices>.GetInstance().HideLoader();
        LoadNextLevel(nextLevel);
    }

    static void LoadNextLevel(LoadNext next)
    {
        if (next == LoadNext.NextLevel)
        {
            // A current level with no next ID sends the player to the menu instead.
            if (!string.IsNullOrEmpty(Singleton<Levels_Manager>.GetInstance().currentLevel.NextLevelID))
            {
                Singleton<Levels_Manager>.GetInstance().LoadLevel(Singleton<Levels_Manager>.GetInstance().currentLevel.NextLevelID);    
            }
            else
            {
                Singleton<Levels_Manager>.GetInstance().LoadMenu();
            }
        }
        if (next == LoadNext.ThisLevel)
        {
            Singleton<Levels_Manager>.GetInstance().LoadLevel(Singleton<Levels_Manager>.GetInstance().currentLevel.ID);    
        }
        if (next == LoadNext.Menu)
        {
            Singleton<Levels_Manager>.GetInstance().LoadMenu();
        }
    }
}
