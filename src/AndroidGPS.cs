/*
 * Implements the player-services contract with inert members: sign-in, logout and achievement
 * calls do nothing, AlreadyConnected always reports false, and both player name and ID come back
 * empty, so Connected and Disconnected are stored but never raised here.
 */
using UnityEngine;
using System;

public class AndroidGPS : Singleton<AndroidGPS>, IPlayerServices
{
    #region IGPServices implementation

    public System.Action Connected
    {
        get;
        set;
    }
    public System.Action Disconnected
    {
        get;
        set;
    }
    public bool AlreadyConnected()
    {
        return false;
    }

    protected void InitOnAwake()
    {
    }

	public void Login()
	{
	}

	private static void ShowErrorCode(int resultcode)
	{
    }

    public void Logout()
    {
    }


    public void ShowAchievements()
    {
    }


    public void LoginLogout()
    {
    }

    
    #endregion
    #region IPlayerServices implementation


    public string GetPlayerName()
    {
        return string.Empty;
    }

    public string GetPlayerID()
    {
        return string.Empty;
    }

    #endregion
}
