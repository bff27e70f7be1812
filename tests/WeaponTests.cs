using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The player's weapons in a level: the loadout and its stats, damage, firing, reloading, switching, zooming, grenades,
/// medkits, the flashlight and pickups.
/// </summary>
public class WeaponTests : GameTest
{
    static Weapon Gun { get { return Agent.CurrentWeapon; } }
    static Transform Eye { get { return Camera.main.transform; } }
    static StatisticsManager Stats { get { return StatisticsManager.GetInstance(); } }
    /// <summary>A weapon switch: the camera dips and comes back (0.5 s each), and fire is back 0.5 s later.</summary>
    const float Switch = 1.7f;

    /// <summary>
    /// Boots and starts the Lab from the level list, or resumes it from a saved checkpoint (the menu's Continue),
    /// with auto-fire off unless asked; then waits until the level is ready.
    /// </summary>
    void StartLab(bool autoFire = false, LevelData.Checkpoint checkpoint = null)
    {
        Boot();
        PlayerBinaryDataManager.SettingsData.AutoFire = autoFire;
        if (checkpoint != null)
        {
            var data = new LevelData();
            data.Checkpoints.Add(checkpoint);
            PlayerBinaryDataManager.SetLevelData("L1", data);
            PlayerBinaryDataManager.LastLevelID = "L1";
            Boot();
            Run("click Canvas/MainUI/MenuButtons/Continue");
        }
        else
        {
            Run("click Canvas/MainUI/MenuButtons/Levels");
            Run("click Canvas/MainUI/LevelSelect/Levels/Level(Clone)[0]");
        }
        WaitLoaded();
    }

    /// <summary>A zombie from the game's pool (its AI runs), placed so that its part T is straight ahead of the eye.</summary>
    static AI_Agent_Enemy Zombie<T>(float distance = 3f) where T : Zombie_Damager
    {
        var z = Pools.Enemies.EnemyPools[0].Borrow();
        z.SetActive(true);
        var part = z.GetComponentInChildren<T>().GetComponent<Collider>();
        z.transform.position += Eye.position + Eye.forward * distance - part.bounds.center;
        return z.GetComponent<AI_Agent_Enemy>();
    }

    /// <summary>Holds the HUD's fire button for a while (a tap by default), then lets the aim settle.</summary>
    void Shoot(float hold = 0f)
    {
        Run("pointer GameUI/InGameUI/FireButton_Left down");
        Wait(hold);
        Run("pointer GameUI/InGameUI/FireButton_Left up");
        Wait(0.7f);
    }

    /// <summary>Takes up a weapon as an extra one with clips of ammo, and waits until it is in hand and loaded.</summary>
    void Equip(IAPid key, int clips = 1)
    {
        Agent.AddExtraWeapon(key.ToString());
        Agent.AddExtraWeaponClip(clips);
        for (int i = 0; i < 40 && (Gun.GoogleIAPKey != key || Gun.Clip < Gun.ClipSize); i++) Wait(0.25f);
    }

    /// <summary>Shoots a fresh zombie's part T and returns its health after the shot; the zombie is put away.</summary>
    int HitZombie<T>(out Transform part) where T : Zombie_Damager
    {
        var z = Zombie<T>();
        part = z.GetComponentInChildren<T>().transform;
        Shoot();
        int health = z.Health;
        z.gameObject.SetActive(false);
        return health;
    }

    static string Text(string path) { return Find("GameUI/InGameUI/" + path).GetComponent<Text>().text; }

    [Fact]
    public void G2_T17_TheLoadoutFallsBackToTheDefaultsAndTakesItsStatsFromTheDataFile()
    {
        Boot();
        PlayerBinaryDataManager.WeaponsData.LightWeapon = IAPid.weapon_pt_dual.ToString(); // not bought
        PlayerBinaryDataManager.WeaponsData.HeavyWeapon = "weapon_none";                   // no such weapon
        StartLab();
        var weapons = Eye.GetComponentsInChildren<Weapon>(true).Where(w => !(w is Weapon_Flashlight));
        Assert.Equal(new[] { IAPid.defaultLightWeapon, IAPid.defaultHeavyWeapon, IAPid.defaultMedkit, IAPid.defaultGrenade }, weapons.Select(w => w.GoogleIAPKey));
        Assert.Equal(new[] { true, false, false, false }, weapons.Select(w => w.gameObject.activeSelf));
        Assert.Equal(("P226", "12", "∞"), (Text("Weapon/Icon/Name"), Text("Weapon/Clip"), Text("Weapon/Ammo")));
        Assert.Equal(1f + (10f - 1f) / 10f * 4f, Find("Player").GetComponent<CharacterMoveAndLook>().Speed, 3);
        var rifle = Agent.WeaponSlots[1].SlotWeapon;
        Assert.Equal(("M4A1", 600f, 30, 4, 3.5f, Weapon.AmmoType.HeawyAmmo), (rifle.WeaponName, (float)rifle.FireRate, (int)rifle.ClipSize, (int)rifle.MaxClips, (float)rifle.Weight, rifle.CollectableClipID));
        Assert.Equal((0, Weapon.AmmoType.None), ((int)Gun.MaxClips, Gun.CollectableClipID)); // pistols keep no reserve
        // The medkit has no row: it keeps what its prefab holds.
        Assert.Equal((Weapon.AmmoType.Medkits, 3, 0f), (Agent.Medkit.CollectableClipID, (int)Agent.Medkit.MaxClips, (float)Agent.Medkit.FireRate));
        string assets = Application.dataPath;
        StandIn.SetDataPath(Dir);
        try { Gun.LoadCSVData(); }
        finally { StandIn.SetDataPath(assets); }
        Assert.Equal(new[] { "Error: Cannot find weapons list" }, Errors);
    }

    [Fact]
    public void G9_EachHitscanGunDamagesThePartItHitsByCaliberAndWeight()
    {
        StartLab();
        Transform part;
        Assert.Equal(0, HitZombie<Zombie_Head>(out part));           // a head shot kills
        Assert.Equal(25 - 17 / 4, HitZombie<Zombie_Pelvis>(out part)); // pistol: (9 + 8) / 4
        Assert.Equal(Vector3.one, part.localScale);                    // the pelvis never comes off
        Run("press E");
        Wait(Switch);
        Assert.Equal(25 - 3 * 4, HitZombie<Zombie_Leg>(out part));     // rifle: (5.56 + 4) / 2, legs take it three times
        Equip(IAPid.weapon_pt_dual);
        Assert.Equal(25 - 21 / 4, HitZombie<Zombie_Arm>(out part));
        Equip(IAPid.weapon_smg_compact);
        Assert.Equal(25 - 28 / 4, HitZombie<Zombie_Body>(out part));   // pistols and SMGs never blow the body
        Assert.Equal(Vector3.one, part.localScale);
        Equip(IAPid.weapon_mg_l86a1);
        Assert.Equal(25 - 4, HitZombie<Zombie_Arm>(out part));
        Assert.True(part.localScale.x < 0.001f);                       // a machine gun always takes the arm off
        Equip(IAPid.weapon_sr_sr25);
        Assert.True(HitZombie<Zombie_Body>(out part) < 0);             // a sniper blows the body apart (dead, then hit)
        Assert.Equal(new[] { 7, 7, 1, 1, 2, 2 }, new[] { Stats.Shots, Stats.Hits, Stats.HeadShots, Stats.LegShots, Stats.ArmShots, Stats.Kills });
        Assert.Empty(Errors);
    }

    [Fact]
    public void G10_G11_TheShotgunHitsOnceAndReloadsShellByShellTheBladesKill()
    {
        StartLab();
        Equip(IAPid.weapon_sg_pump, 2);
        Assert.Equal((6, 6), (Gun.Clip, Gun.Ammo));                  // loaded shell by shell from two clips
        var z = Zombie<Zombie_Body>();
        Shoot();
        Assert.True(z.Health < 25);
        Assert.Equal((1, 1, 5), (Stats.Shots, Stats.Hits, Gun.Clip)); // fifteen pellets, one shot, one hit
        Run("press R");
        Wait(1.2f);
        Assert.Equal((6, 5, false), (Gun.Clip, Gun.Ammo, Gun.Reloading));
        z.gameObject.SetActive(false);
        Shoot();
        ((WeaponBrust)Gun).ReloadWholeClip();                          // a whole-clip reload fills only the free room
        Assert.Equal((6, 4), (Gun.Clip, Gun.Ammo));

        Equip(IAPid.weapon_ml_machete);
        Run("press R");                                                // a blade has nothing to reload and still swings
        z = Zombie<Zombie_Arm>(1.8f);
        Shoot();                                                       // the swing's DealDamage event strikes
        Assert.True(z.Health <= 0);
        Equip(IAPid.weapon_ml_chainsaw);
        Assert.True(((WeaponChainsaw)Gun).idlesound.isPlaying && ((WeaponChainsaw)Gun).chain.isPlaying);
        z = Zombie<Zombie_Body>(1.5f);
        Shoot(0.25f);                                                  // 10 a tick at 600 RPM
        Assert.True(z.Health <= 0);
        Assert.Equal(3, Stats.Kills);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G12_G13_AutoFireKillsAZombieInTheCrosshairReloadsRefillTheClip()
    {
        StartLab(autoFire: true);
        var z = Zombie<Zombie_Body>();
        for (int i = 0; i < 20 && z.Health > 0; i++) Wait(0.25f);
        Wait(0.3f);
        Assert.True(z.Health <= 0);
        Assert.False(Gun.isFiring);                                    // the crosshair is clear again
        Assert.Equal(12 - Stats.Shots, Gun.Clip);
        PlayerBinaryDataManager.SettingsData.AutoFire = false;          // as the settings screen turns it off
        Run("press R");
        Wait(0.6f);
        Run("press R");                                                // reloading again while reloading changes nothing
        Wait(0.8f);
        Assert.Equal((12, false), (Gun.Clip, Gun.Reloading));
        Shoot();
        Run("click GameUI/InGameUI/Weapon/Reload");
        Wait(1.4f);
        Assert.Equal("12", Text("Weapon/Clip"));

        // The fire rate holds back a shot sooner than 0.2 s after the last (300 RPM).
        int shots = Stats.Shots;
        Gun.StartFire();
        Gun.EndFire();
        Gun.StartFire();
        Gun.EndFire();
        Wait(0.25f);
        Gun.StartFire();
        Gun.EndFire();
        Assert.Equal(shots + 2, Stats.Shots);

        // Held fire empties the clip in 10 more shots, and the last one starts the reload.
        Wait(0.3f);
        Shoot(1.9f);
        Assert.Equal((shots + 12, 0, true), (Stats.Shots, Gun.Clip, Gun.Reloading));
        Wait(0.6f);
        Assert.Equal(12, Gun.Clip);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G13_APartReloadLoadsNoMoreThanTheReserveAndTwoGunsStopAtAnEmptyClip()
    {
        StartLab(checkpoint: new LevelData.Checkpoint
        {
            HeavyWeapon = IAPid.defaultHeavyWeapon, HeavyWeaponAmmoInClip = 10, HeavyWeaponAmmo = 5,
            hasExtraWeapon = true, ExtraWeapon = IAPid.weapon_mg_l86a1, ExtraWeaponAmmoInClip = 50, ExtraWeaponAmmo = 20,
        });
        Agent.AddExtraWeapon(IAPid.weapon_sr_sr25.ToString());        // restored as the checkpoint restores its extra weapon
        Agent.WeaponSlots[3].SlotWeapon.Clip = 4;
        Agent.WeaponSlots[3].SlotWeapon.Ammo = 2;
        var loaded = new System.Collections.Generic.List<(int, int)>();
        for (int i = 0; i < 3; i++)                                    // the rifle, the machine gun, the sniper rifle
        {
            Run("press E");
            Wait(Switch);
            Run("press R");
            Wait(3.2f);
            loaded.Add((Gun.Clip, Gun.Ammo));
        }
        Assert.Equal(new[] { (15, 0), (70, 0), (6, 0) }, loaded);

        Equip(IAPid.weapon_smg_compact);
        ((WeaponSubMashineGun)Gun).TwoHands = true;
        Gun.Clip = 1;
        Shoot();                                                       // one round left: one is spent
        Assert.Equal("0", Text("Weapon/Clip"));
        Run("press R");
        Wait(2f);
        Assert.Equal(40, Gun.Clip);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G14_G15_WeaponsSwitchByKeysAndButtonsAndTheSightZoomsInAndOut()
    {
        Boot();
        PlayerBinaryDataManager.WeaponsData.SetSight(IAPid.defaultHeavyWeapon.ToString(), (int)Weapon.SightType.iron);
        StartLab();
        var pistol = Gun;
        var rest = pistol.transform.localPosition;
        Run("press F");                                                // no sight chosen: no zoom
        Assert.Equal(rest, pistol.transform.localPosition);
        Run("press E");
        Wait(Switch);
        var rifle = Gun;
        Assert.Equal(("M4A1", "30", "30"), (Text("Weapon/Icon/Name"), Text("Weapon/Clip"), Text("Weapon/Ammo")));
        Assert.Equal(1f + (10f - 3.6f) / 10f * 4f, Find("Player").GetComponent<CharacterMoveAndLook>().Speed, 3); // the sight weighs 0.1
        Run("press F");
        Assert.True(Vector3.Distance(rifle.CurrentSight.ZoomPivot.position, Eye.position) < 0.001f);
        Run("press F");
        Assert.True(Vector3.Distance(rifle.Pivot.position, Eye.position) < 0.001f);
        Run("press F");
        Run("press R");                                                // a reload ends the zoom
        Assert.True(Vector3.Distance(rifle.Pivot.position, Eye.position) < 0.001f);
        Wait(2f);
        Run("press F");
        Run("click GameUI/InGameUI/Weapon/Prev");                      // so does a switch
        Wait(Switch);
        Assert.Same(pistol, Gun);
        Assert.True(Vector3.Distance(rifle.Pivot.position, Eye.position) < 0.001f);
        Run("press Q");                                                // the list wraps round
        Wait(Switch);
        Assert.Same(rifle, Gun);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G16_G21_G23_GrenadesBlastWhatIsNearMedkitsHealAndTheAdRestocksBoth()
    {
        StartLab(checkpoint: new LevelData.Checkpoint { Health = 50, Grenades = 1 });
        Run("press Space");
        Wait(2.1f);                                                    // the camera dips, the throw, 1.2 s of flight
        var grenade = Resources.FindObjectsOfTypeAll<Grenade>().Single(g => g.gameObject.activeInHierarchy);
        var z = Zombie<Zombie_Body>();
        z.transform.position = grenade.transform.position + new Vector3(1f, 0f, 0f);
        Wait(0.7f);                                                    // the fuse runs out with the pool's 1.5 s
        Assert.True(z.Health <= 0);                                    // the blast blows the body apart
        Assert.Equal(50, Agent.Health);                                // the player is out of reach
        Assert.Equal((0, 0), (Agent.Grenade.Clip, Agent.Grenade.Ammo));

        Wait(2f);
        Run("press Space");                                            // none left: the rewarded ad restocks
        Assert.Contains("Advertisement: rewardedVideo shown", Log);
        Assert.Equal((1, 2, 1), (Agent.Grenade.Clip, Agent.Grenade.Ammo, Agent.Medkit.Clip));
        Run("click GameUI/InGameUI/Medkit");
        Wait(2.5f);
        Assert.Equal(100, Agent.Health);
        Run("click GameUI/InGameUI/Medkit");                           // none left again: another ad
        Run("click GameUI/InGameUI/Medkit");                           // at full health it overheals
        Wait(2f);
        Assert.InRange(Agent.Health, 116, 120);
        Assert.Contains(Ui.Get<System.Collections.Generic.List<MessageBox.Message>>(MessageBox.GetInstance(), "Messages"), m => m.MessageText == "Overheal!");
        Agent.TakeDamage(5);                                           // a bite while overhealed starts no second drain
        int bitten = Agent.Health;
        Wait(3f);
        Assert.InRange(bitten - Agent.Health, 2, 4);

        // Looking down, the grenade lands at the player's feet: the blast takes 90 to 99, and the overheal
        // drains 1 a second meanwhile.
        int health = Agent.Health;
        Run("axis Mouse Y -1");
        Wait(2f);
        Run("axis Mouse Y 0");
        Run("press Space");
        Wait(4f);
        Assert.InRange(health - Agent.Health, 90, 99 + 8);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G19_G20_G44_TheLauncherAndTheBowKillAndBulletsAndBlastsHideBreakables()
    {
        Boot();
        PlayerBinaryDataManager.WeaponsData.SetGrenadeLaucher(IAPid.defaultHeavyWeapon.ToString(), true);
        StartLab();
        Run("press E");
        Wait(Switch);
        Assert.True(Gun.HasGrenade && Agent.GrenadeLauncherIcon.activeSelf);
        var crate = WeaponPrefabs.Crate(Eye.position + Eye.forward * 4f);
        Shoot();
        Assert.False(crate.activeSelf);                                // a bullet hides it

        Agent.CollectAmmo((int)Weapon.AmmoType.Grenades);             // a picked-up grenade is loaded
        var z = Zombie<Zombie_Body>(8f);
        crate = WeaponPrefabs.Crate(z.transform.position + new Vector3(1.5f, 0.3f, 0f));
        Run("press Space");                                            // the launcher fires on contact
        Wait(0.5f);
        Assert.True(z.Health <= 0);
        Assert.False(crate.activeSelf);                                // and the blast hides it too
        Assert.Equal(0, Agent.Grenade.Clip);

        Equip(IAPid.weapon_ex_bow);
        Assert.Equal((1, 4), (Gun.Clip, Gun.Ammo));                   // five arrows a pickup
        Run("pointer GameUI/InGameUI/FireButton_Left down");
        for (int i = 0; i < 60 && !Resources.FindObjectsOfTypeAll<Arrow>().Any(a => a.gameObject.activeInHierarchy); i++)
            StandIn.Step(1);                                           // till the ThrowProjectile event looses the arrow
        z = Zombie<Zombie_Body>();
        Run("pointer GameUI/InGameUI/FireButton_Left up");
        Wait(0.3f);
        Assert.True(z.Health <= 0);
        Assert.Equal(Vector3.one, z.GetComponentInChildren<Zombie_Body>().transform.localScale); // arrows take nothing off
        Wait(0.5f);
        Assert.Equal((1, 3), (Gun.Clip, Gun.Ammo));                   // the next one is nocked
        Assert.Empty(Errors);
    }

    [Fact]
    public void G22_G23_TheFlashlightDrainsAndPickupsRestockAnEmptyGun()
    {
        StartLab(checkpoint: new LevelData.Checkpoint
        {
            Batteries = 3, HeavyWeapon = IAPid.defaultHeavyWeapon, HeavyWeaponAmmoInClip = 1,
            hasExtraWeapon = true, ExtraWeapon = IAPid.weapon_mg_l86a1, ExtraWeaponAmmoInClip = 1, ExtraWeaponAmmo = 1,
        });
        var flashlight = Agent.Flashlight;
        Run("click GameUI/InGameUI/Flashlight");
        Assert.True(flashlight.Flashlight.enabled);
        Wait(3.2f);
        Assert.False(flashlight.Flashlight.enabled);                   // three charges, one a second
        Assert.False(flashlight.Progressbar.transform.parent.gameObject.activeSelf);
        Agent.CollectAmmo((int)Weapon.AmmoType.Batteries);
        Assert.Equal(1f, flashlight.Progressbar.fillAmount);

        Run("press E");
        Wait(Switch);
        Shoot();                                                       // the last round: no reserve left to load
        Shoot();                                                       // the empty clip does not fire
        Assert.Equal((1, "0", "0", false), (Stats.Shots, Text("Weapon/Clip"), Text("Weapon/Ammo"), Gun.Reloading));
        Agent.CollectAmmo((int)Weapon.AmmoType.HeawyAmmo);            // a clip's worth, loaded at once
        Wait(2.2f);
        Assert.Equal((30, 0), (Gun.Clip, Gun.Ammo));
        for (int i = 0; i < 5; i++) Agent.CollectAmmo((int)Weapon.AmmoType.HeawyAmmo);
        Assert.Equal(30 * 4, Gun.Ammo);                               // up to four clips in reserve

        Run("press E");
        Wait(Switch);
        Assert.Equal(IAPid.weapon_mg_l86a1, Gun.GoogleIAPKey);
        Shoot();
        Wait(3f);                                                      // its last round is loaded
        Shoot();                                                       // and once spent, the extra weapon is dropped
        Wait(Switch);
        Assert.Equal(2, Agent.WeaponSlots.Count);
        Assert.Same(Agent.WeaponSlots[0].SlotWeapon, Gun);
        Assert.Empty(Errors);
    }
}

