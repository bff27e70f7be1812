/// <summary>
/// UI and game events. Prefixes: MM main menu, S shop, GPG player services, E end of level,
/// P pause, G gameplay. Scenes store these by number, so new values go at the end.
/// </summary>
public enum Signal
{
    MM_NewGame,
    MM_Continue,
    MM_LevelSelect,
    MM_ArenaSelect,
    MM_HideLevelSelect,
    MM_Shop,
    MM_OtherGames,
    MM_Exit,

    S_Exit,
    S_Next,
    S_Prev,
    S_BuyThisItem,
    S_BuySilencer,
    S_BuyLaser,
    S_BuyGrenade,
    S_BuyScope,
    S_EquipThisItem,
    S_BackToPrevItem,

    GPG_ShowInfo,
    GPG_LoginLogout,
    GPG_AchievementsShow,

    E_Menu,
    E_ReplayCheckpoint,
    E_ReplayLevel,
    E_NextLevel,

    P_Pause,
    P_Release,
    P_Settings,
    P_Settings_Close,

    G_PlayerAbortGame,
    G_PlayerDie,
    G_LevelComplete,
    G_PlayerUseMedkit,
    G_PlayerThrowGrenade,
    G_Weapon_Next,
    G_Weapon_Prev,
    G_Weapon_Reload,
    G_PlayerFlashlight_Toggle,
    G_PlayerInteract
}
