/*
 * A service-locator singleton: each property resolves one interface to a fixed concrete singleton,
 * for example the logger to FileLogger and ads to AdMediator. Swapping an implementation therefore
 * means changing one getter. InitOnAwake logs each service with a scene object of its type as
 * context, then initializes analytics and records the main menu view.
 */
using UnityEngine;


public class Dispather : Singleton<Dispather>
{
    #region RegistrationServices

    /// <summary>
    /// Each Debug.Log passes the first scene object of that service's runtime type as context.
    /// FindObjectOfType returns null when none exists, and the message still prints.
    /// </summary>
    protected void InitOnAwake()
    {
        Debug.Log("Respawner - OK\n\n", FindObjectOfType(Respawner.GetType()));
        Debug.Log("Logger - OK\n\n", FindObjectOfType(Logger.GetType()));
        Debug.Log("Native - OK\n\n", FindObjectOfType(Native.GetType()));
        Debug.Log("Ad - OK\n\n", FindObjectOfType(Ad.GetType()));
        Debug.Log("Analytics - OK\n\n", FindObjectOfType(Analytics.GetType()));
        Debug.Log("Leaderboards - OK\n\n", FindObjectOfType(Leaderboards.GetType()));
        Debug.Log("PlayServices - OK\n\n", FindObjectOfType(PlayerServices.GetType()));
        Debug.Log("Achievements - OK\n\n", FindObjectOfType(Achievements.GetType()));
        Debug.Log("Shop - OK\n\n", FindObjectOfType(Shop.GetType()));
        Debug.Log("Signals - OK\n\n", FindObjectOfType(Signal.GetType()));

        // Analytics is initialized before the first SendView call that follows.
        Analytics.Init();
        Analytics.SendView("Main Menu");
    }
    #endregion
    public IRespawner Respawner { get { return Singleton<RespawnManagerMain>.GetInstance(); } }
    public ILogger Logger { get { return Singleton<FileLogger>.GetInstance(); } }

    public INativeWrapper Native { get { return Singleton<DummyNativeWrapper>.GetInstance(); } }
    public IAdProvider Ad { get { return Singleton<AdMediator>.GetInstance(); } }
    public IAnalytics Analytics { get { return Singleton<UnityAnalytics>.GetInstance(); } }
    public ILeaderboadrs Leaderboards { get { return Singleton<DummyLeaderboards>.GetInstance(); } }
    public IPlayerServices PlayerServices { get { return Singleton<DummyPlayServices>.GetInstance(); } }
    public IAchievements Achievements { get { return Singleton<DummyAchievements>.GetInstance(); } }
    public IShop Shop { get { return Singleton<UnityShop>.GetInstance(); } }

    /// <summary>
    /// Signals come from SingletonTemporary rather than Singleton, unlike every other service here.
    /// </summary>
    public ISignals Signal { get { return SingletonTemporary<Signals>.GetInstance(); } }


}
