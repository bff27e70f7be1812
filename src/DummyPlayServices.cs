/*
 * Simulates a sign-in service with a two-second coroutine delay: Login and Logout show the
 * PlayServices loader and start a timed coroutine that sets the stored connection flag and then
 * raises Connected or Disconnected, whose HideLoader handler closes the loader again. LoginLogout
 * picks Login or Logout from that flag, and the player identity is fixed demo text.
 */
using UnityEngine;
using System.Collections;
using System;

public class DummyPlayServices : Singleton<DummyPlayServices>, IPlayerServices
{
    #region IGPServices implementation

    public Action Connected
    {
        get;
        set;
    }
    public Action Disconnected
    {
        get;
        set;
    }
    #endregion

    /// <summary>
    /// Changes only when Connecting or Disconnecting finishes, not when Login or Logout is called,
    /// so AlreadyConnected keeps its old value for the two seconds in between.
    /// </summary>
    bool _connectionState;
    #region IGPServices implementation

    public bool AlreadyConnected()
    {
        return _connectionState;
    }

    /// <summary>
    /// The HideLoader handler is added once, however often this is called.
    /// </summary>
    public void Login()
    {
        Singleton<PlayServices>.GetInstance().ShowLoader();
        Connected -= HideLoader;
        Connected += HideLoader;

        StartCoroutine(Connecting());
    }

    IEnumerator Connecting()
    {
        yield return new WaitForSeconds(2f);
        _connectionState = true;
        if (Connected != null) Connected();
    }

    public void Logout()
    {
        Singleton<PlayServices>.GetInstance().ShowLoader();
        // Removing before adding keeps a single HideLoader on Disconnected even after repeated
        // logouts, so the loader is hidden once per event.
        Disconnected -= HideLoader;
        Disconnected += HideLoader;

        StartCoroutine(Disconnecting());
    }

    IEnumerator Disconnecting()
    {
        yield return new WaitForSeconds(2f);
        _connectionState = false;
        if (Disconnected != null) Disconnected();
    }

    void HideLoader()
    {
        Singleton<PlayServices>.GetInstance().HideLoader();
    }

    public void LoginLogout()
    {
        // Because the flag lags by two seconds, a second call while a Login is still pending
        // starts another Login rather than a Logout.
        if (_connectionState)
        {
            Logout();
        }
        else
        {
            Login();
        }
    }

    public void ShowAchievements()
    {
        Singleton<Dispather>.GetInstance().Logger.WriteLog("Achievement UI");
    }

    #endregion
    #region IPlayerServices implementation


    public string GetPlayerName()
    {
        return "DemoPlayer";
    }

    public string GetPlayerID()
    {
        return "DEMO_0101001";
    }

    #endregion
}
