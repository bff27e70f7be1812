/*
 * Subscribes a handler to ObscuredPrefs' alteration-detected event that tells the player, sends an
 * analytics event and clears all saved player data.
 */
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using System.Diagnostics.CodeAnalysis;

public class CheatingProtection :MonoBehaviour
{
    [SuppressMessage("ReSharper", "ArrangeTypeMemberModifiers")]
    [SuppressMessage("ReSharper", "UnusedMember.Local")]
    private void OnEnable()
    {
        // Delegate equality matches the same method on the same instance, so re-enabling this
        // component does not add the handler twice.
        if ((ObscuredPrefs.onAlterationDetected == null) || ObscuredPrefs.onAlterationDetected.GetInvocationList().Cast<object>().All(a => !a.Equals(new Action(Cheater))))
	    {
	        ObscuredPrefs.onAlterationDetected += Cheater;
	    }
    }

    void Cheater()
    {
        Singleton<Dispather>.GetInstance().Native.ShowMessage("Cheating", "Cheating detected! Have fun!");
        Singleton<Dispather>.GetInstance().Analytics.SendEvent("Misc", "Cheating");
        PlayerBinaryDataManager.ClearAllData();
    }
}
