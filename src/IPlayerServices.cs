using System;

/// <summary>
/// Sign-in to the online player service.
/// </summary>
public interface IPlayerServices
{
    Action Connected { get; set; }

    Action Disconnected { get; set; }

    bool AlreadyConnected();

    void Logout();

    /// <summary>
    /// Logs out when connected, otherwise logs in.
    /// </summary>
    void LoginLogout();

    void ShowAchievements();

    string GetPlayerName();

    string GetPlayerID();
}
