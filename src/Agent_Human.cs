/*
 * Runs the player character of a first-person shooter. It keeps anti-cheat-obscured health with a
 * red damage flash and a timed overheal drain, owns the weapon slots, grenade, medkit and
 * flashlight, and answers dispatcher signals for switching, reloading, dying, aborting and
 * finishing a level. Init must run first: it subscribes the signals, fills slots 0 and 1 plus the
 * medkit and grenade from the loader, wires ammo pickups and the ammo UI, and picks the first
 * weapon. Weapon switches, grenade throws and medkit use run as coroutines that clear FireEnabled,
 * tilt the weapon camera down and back up through RotateTotarget, and set FireEnabled again at the
 * end. The signal handlers for these actions check FireEnabled first, so they do not start while
 * one is in progress.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using SVGImporter;
using Random = UnityEngine.Random;

public class Agent_Human : AI_Agent
{
    /// <summary>
    /// AutoFire compares the raycast hit's layer against this value to decide whether the thing in
    /// front is an enemy.
    /// </summary>
    private const int EnemyLayer = 11;

    public bool isInited;
    /// <summary>
    /// Filled by Collect with List.Add, so the same id can appear more than once.
    /// </summary>
    public List<string> Collected;
    public bool isTarget;

    [Header("Weapons")]
    public Material Gloves;
    /// <summary>
    /// Init expects at least two entries and fills them from the loaded weapons. AddExtraWeapon
    /// appends slots named "Extra", and RemoveExtraWeapons deletes them again.
    /// </summary>
    public List<WeaponSlot> WeaponSlots;
    public Camera WeaponCamera;
    Weapon _CurrentWeapon;
    /// <summary>
    /// Position in WeaponSlots of the weapon in hand. ChangeWeapon wraps it at both ends.
    /// </summary>
    int WeaponIndex;

    [Header("Weapons UI")]
    public Text Clip;
    public Text Ammo;
    public Slider ClipSlider;
    public Button GrenadeThrow;
    public Button MedkitUse;
    [Serializable]
    public class WeaponSlot
    {
        public string SlotName;
        public Weapon SlotWeapon;
    }

    [Header("Grenade")]
    public Weapon Grenade;

    [Header("Medkit")]
    public Weapon Medkit;

    [Header("Flashlight")]
    public Weapon_Flashlight Flashlight;

    [Header("UI")]
    public SVGImage WeaponIcon;

    public GameObject DamageUI;
    Image DamageImage;
    Material DamageMaterial;
    public GameObject DieUI;
    public GameObject GameOverUI;
    public GameObject EndGameUI;
    public GameObject LevelCompleteUI;
    public GameObject Statistics;
    GameObject GunCamera;

    /// <summary>
    /// Set to 1 whenever health drops, then reduced by deltaTime in DamageAnimation and used as the
    /// overlay's alpha. The value -999 marks the idle state, so the hide-and-reset branch runs only
    /// once per flash.
    /// </summary>
    float DamageAnimationValue;

    public void Collect(string id)
    {
        Collected.Add(id);
    }

    //HP
    ObscuredInt _PlayerHealth;
    /// <summary>
    /// Each write calls UpdateUI and onPlayerHealthChanged, which includes CheckDie, so any change
    /// of health can end the game. Example: at 80 health, TakeDamage(30) stores 50 and starts the
    /// flash. Writing 1200 stores 999.
    /// </summary>
    public override int Health
    {
        get { return _PlayerHealth; }
        set
        {
            // Compares the unclamped value, so lowering health from 10 to -5 still flashes even
            // though 0 is stored.
            if (value < _PlayerHealth)
                DamageAnimationValue = 1f;

            // Healing above BaseHealth starts a drain back down. Every heal that exceeds the base
            // starts another drain coroutine; damage that leaves health above the base starts none.
            if(value > BaseHealth && value > _PlayerHealth)
            {
                if(isActiveAndEnabled)
                    StartCoroutine(OverHeal());
            }

            _PlayerHealth = Mathf.Clamp(value, 0, 999);
            PlayerBinaryDataManager.UpdateUI();
            if(onPlayerHealthChanged != null)
                onPlayerHealthChanged();
        }
    }
    /// <summary>
    /// Every start unlocks the same achievement. Each tick also fires onPlayerHealthChanged, so
    /// CheckDie sees the drained values too.
    /// </summary>
    IEnumerator OverHeal()
    {
        Singleton<Dispather>.GetInstance().Achievements.UnlockAchievement(AchievementListZD1.achievement_i_do_not_know_when_i_die);
        // Runs 21 times, one second apart, so an overheal loses 21 points in about 21 seconds, never
        // below 0. It writes the backing field directly, so it never triggers the damage flash.
        for (int i = 0; i <= 20; i++)
        {
            _PlayerHealth = Mathf.Max(_PlayerHealth - 1, 0);
            PlayerBinaryDataManager.UpdateUI();
            if (onPlayerHealthChanged != null)
                onPlayerHealthChanged();

            yield return new WaitForSeconds(1f);
        }
    }
    /// <summary>
    /// Multicast callback run after every health write. Init adds CheckDie to it.
    /// </summary>
    public Action onPlayerHealthChanged;

    /// <summary>
    /// FireEnabled gates auto-fire, grenades, the medkit and weapon switching. GameEnabled gates
    /// TakeDamage and CheckDie. Die, InterruptGame and LevelComplete clear both.
    /// </summary>
    bool FireEnabled;
    bool GameEnabled;

    /// <summary>
    /// The order of steps matters. rigid and controller come from the parent before anything uses
    /// them, and CurrentWeapon is assigned before UpdatePlayerSpeed and SetUI read it. isInited
    /// stays false until every step has finished.
    /// </summary>
    public override void Init()
    {
        isInited = false;
        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.G_PlayerAbortGame, InterruptGame);
        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.G_PlayerDie, Die);
        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.G_LevelComplete, LevelComplete);
        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.G_PlayerUseMedkit, UseMedkit);
        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.G_PlayerThrowGrenade, ThrowGrenade);
        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.G_Weapon_Next, NextWeapon);
        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.G_Weapon_Prev, PrevWeapon);
        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.G_Weapon_Reload, Reload);
        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.G_PlayerFlashlight_Toggle, FlashlightToggle);

        Singleton<NewAI>.GetInstance().RegisterHuman(Camera.main.gameObject);

        Weapon[] loadedWeapons = Singleton<LoadWeapons>.GetInstance().Load();
        // The loader's array must hold at least four weapons in this order: two slot weapons, the
        // medkit, the grenade.
        WeaponSlots[0].SlotWeapon = loadedWeapons[0];
        WeaponSlots[1].SlotWeapon = loadedWeapons[1];
        Medkit = loadedWeapons[2];
        Grenade = loadedWeapons[3];
        Medkit.gameObject.SetActive(false);
        Grenade.gameObject.SetActive(false);

        Gloves.SetColor("_Color", GetGlovesColor());

        // Removing the handler before adding it again later in Init keeps a single subscription if
        // Init runs more than once on the same StatisticsManager.
        Singleton<StatisticsManager>.GetInstance().OnFrag -= KillsByWeapon;

        Singleton<Dispather>.GetInstance().Ad.LoadAD();

        rigid = transform.parent.gameObject.GetComponent<Rigidbody>();
        controller = transform.parent.gameObject.GetComponent<CharacterController>();

        GunCamera = GameObject.FindGameObjectWithTag("GunCamera");

        Singleton<StatisticsManager>.GetInstance().Reset();

        onPlayerHealthChanged += CheckDie;

        InputAxisWrapper.EnableInput = true;
        GameEnabled = FireEnabled = true;

        // The body stays kinematic while the CharacterController moves it. Explosion and DiePlayer
        // turn this off so physics forces can act.
        rigid.isKinematic = true;

        // The direct AutoFireToggle call reads the current setting once. The subscriptions re-read
        // it and stop firing whenever the player data updates.
        PlayerBinaryDataManager.UpdateData += EndFire;
        PlayerBinaryDataManager.UpdateData += AutoFireToggle;
        AutoFireToggle();

        WeaponIndex = 0;
        CurrentWeapon = WeaponSlots[WeaponIndex].SlotWeapon;
        WeaponIcon.vectorGraphics = CurrentWeapon.WeaponIcon as SVGAsset;
        WeaponIcon.GetComponentInChildren<Text>().text = CurrentWeapon.WeaponName;

        UpdatePlayerSpeed();

        // Every slot weapon is hidden here and only the current one is shown below. Each weapon is
        // also subscribed to OnAmmoPickup, so a pickup id reaches every subscribed weapon. Extra
        // weapons added later are not subscribed.
        foreach (WeaponSlot WS in WeaponSlots)
        {
            WS.SlotWeapon.gameObject.SetActive(false);
            OnAmmoPickup += WS.SlotWeapon._CollectAmmo;
        }
        OnAmmoPickup += Flashlight._CollectAmmo;

        CurrentWeapon.gameObject.SetActive(true);
        SetUI();

        OnAmmoPickup += Grenade._CollectAmmo;
        OnAmmoPickup += Medkit._CollectAmmo;

        Singleton<StatisticsManager>.GetInstance().OnFrag += KillsByWeapon;

        CheatingDetectionStart();
        isInited = true;
    }
    /// <summary>
    /// True only when both slot weapons, the grenade and the medkit each hold Ammo equal to
    /// ClipSize * MaxClips. Example: ClipSize 30 and MaxClips 4 require 120.
    /// </summary>
    void CheckAllAmmo(int type)
    {
        if (WeaponSlots[0].SlotWeapon.Ammo == WeaponSlots[0].SlotWeapon.ClipSize * WeaponSlots[0].SlotWeapon.MaxClips &&
            WeaponSlots[1].SlotWeapon.Ammo == WeaponSlots[1].SlotWeapon.ClipSize * WeaponSlots[1].SlotWeapon.MaxClips &&
            Grenade.Ammo == Grenade.ClipSize * Grenade.MaxClips &&
            Medkit.Ammo == Medkit.ClipSize * Medkit.MaxClips)
        {
            Singleton<Dispather>.GetInstance().Achievements.UnlockAchievement(AchievementListZD1.achievement_now_lets_play);
        }
    }

    void CheatingDetectionStart()
    {
    }
    void CheatingDetectionStop()
    {
    }

    void Cheater()
    {

    }
    /// <summary>
    /// The setter also hands the weapon to ZoomControl, so zooming always follows the weapon in
    /// hand.
    /// </summary>
    public Weapon CurrentWeapon
    {
        get { return _CurrentWeapon; }
        set
        {
            _CurrentWeapon = value;
            SingletonTemporary<ZoomControl>.GetInstance().CurrentWeapon = CurrentWeapon;
        }
    }

    /// <summary>
    /// The keys work only while keyboard input is enabled. Auto-fire and the damage flash update
    /// every frame regardless.
    /// </summary>
    void Update()
    {
        if (InputAxisWrapper.DisableKeyboardInput == false)
        {
            if (Input.GetKeyDown(KeyCode.R))
            {
                Reload();
            }
            if (Input.GetKeyDown(KeyCode.E))
            {
                NextWeapon();
            }
            if (Input.GetKeyDown(KeyCode.Q))
            {
                PrevWeapon();
            }
            if (Input.GetKeyDown(KeyCode.Space))
            {
                ThrowGrenade();
            }
            if (Input.GetKeyDown(KeyCode.F))
            {
                SingletonTemporary<ZoomControl>.GetInstance().ZoomToggle();
            }
        }

        AutoFire();
        DamageAnimation();
    }

    /// <summary>
    /// Finds the overlay image and material on first use. After a hit the alpha falls from 1 by
    /// deltaTime, so the fade takes about one second. At 60 fps that is about 60 frames of roughly
    /// 0.0167 each. When the alpha runs out, the -999 marker makes the else branch clear and hide
    /// the overlay exactly once.
    /// </summary>
    void DamageAnimation()
    {
        if (DamageImage == null)
        {
            DamageImage = DamageUI.GetComponent<Image>();
        }
        if (DamageImage != null && DamageImage.material != null)
        {
            DamageMaterial = DamageImage.material;
        }
        if (DamageAnimationValue > Mathf.Epsilon)
        {
            if (!DamageUI.activeSelf)
            {
                DamageUI.SetActive(true);
            }
            DamageAnimationValue -= Time.deltaTime;
            DamageMaterial.SetColor("_Color", new Color(0.5f, 0f, 0f, DamageAnimationValue));
        }
        else if (DamageAnimationValue > -1f)
        {
            DamageMaterial.SetColor("_Color", new Color(0.5f, 0f, 0f, 0f));
            DamageAnimationValue = -999;
            if (DamageUI.activeSelf)
            {
                DamageUI.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The hit result is reused on every auto-fire raycast.
    /// </summary>
    RaycastHit CheckFire;
    Rigidbody rigid;
    CharacterController controller;

    Action<int> OnAmmoPickup;

    bool AutoFireLocal;
    /// <summary>
    /// With auto-fire on and firing allowed, it casts a ray forward from this transform up to the
    /// weapon's MaxRange. Hitting the enemy layer starts fire. Hitting anything else, or nothing,
    /// ends it. StartFire ignores a weapon that is already firing, so calling it every frame does
    /// not restart the shot.
    /// </summary>
    void AutoFire()
    {
        if(AutoFireLocal && FireEnabled)
        {
            if (Physics.Raycast(gameObject.transform.position, gameObject.transform.forward, out CheckFire, CurrentWeapon.MaxRange))
            {
                if (CheckFire.collider.gameObject.layer == EnemyLayer)
                {
                    StartFire();
                }
                else
                {
                    EndFire();
                }
            }
            else
            {
                EndFire();
            }
        }
    }
    /// <summary>
    /// The UpdateData handlers are static events, so they must be removed here or they would keep
    /// calling into this destroyed component.
    /// </summary>
    void OnDestroy()
    {
        if (Singleton<NewAI>.GetInstance() != null)
            Singleton<NewAI>.GetInstance().RemoveNeutralUnit(gameObject);

        PlayerBinaryDataManager.UpdateData -= EndFire;
        PlayerBinaryDataManager.UpdateData -= AutoFireToggle;

        CheatingDetectionStop();
    }
    /// <summary>
    /// Subscribes to the weapon's change events and raises them at once, so the text and slider
    /// show the new weapon immediately. ChangeWeapon removes the handlers from the old weapon
    /// before calling this.
    /// </summary>
    void SetUI()
    {
        CurrentWeapon.onClipChanged += ClipChanged;
        CurrentWeapon.onAmmoChanged += AmmoChanged;
        ClipSlider.maxValue = CurrentWeapon.ClipSize;
        if (CurrentWeapon.onClipChanged != null)
            CurrentWeapon.onClipChanged();
        if (CurrentWeapon.onAmmoChanged != null)
            CurrentWeapon.onAmmoChanged();
    }
    /// <summary>
    /// Ignored once the game has ended. Each accepted hit also counts one bite in the statistics.
    /// </summary>
    public override void TakeDamage(int DamageValue)
    {
        if (!GameEnabled)
            return;

        Health -= DamageValue;
        Singleton<StatisticsManager>.GetInstance().Bites++;
    }

    /// <summary>
    /// Waits one frame, then fades the overlay alpha from 1 toward 0 at deltaTime per frame, about
    /// one second in all, and hides the overlay.
    /// </summary>
    IEnumerator DamageUICoroutine()
    {
        yield return null;
        DamageUI.SetActive(true);
        if (DamageImage == null)
        {
            DamageImage = DamageUI.GetComponent<Image>();
        }
        if (DamageImage != null && DamageImage.material != null)
        {
            DamageMaterial = DamageImage.material;
        }
        float alpha = 1f;
        while (alpha > Mathf.Epsilon)
        {
            alpha -= Time.deltaTime;
            DamageMaterial.SetColor("_Color", new Color(0.5f, 0f, 0f, alpha));
            yield return null;
        }
        DamageMaterial.SetColor("_Color", new Color(0.5f, 0f, 0f, 0f));
        DamageUI.SetActive(false);
    }

    /// <summary>
    /// The damage lies between BaseHealth - BaseHealth/10 (integer division) and BaseHealth - 1.
    /// For BaseHealth 100 that is 90 to 99, with the bounds as Utils.RandomRange treats them. A
    /// fatal blast switches the body to physics and throws and spins it.
    /// </summary>
    public void Explosion(Vector3 position)
    {
        TakeDamage(Utils.RandomRange(BaseHealth - BaseHealth / 10, BaseHealth - 1));

        if (Health <= 0)
        {
            Singleton<Dispather>.GetInstance().Achievements.UnlockAchievement(AchievementListZD1.achievement_i_believe_i_can_fly);
            InputAxisWrapper.EnableInput = false;
            // Falls back to a Rigidbody on this object if none was cached from the parent.
            if (rigid == null)
            {
                rigid = GetComponent<Rigidbody>();
            }
            controller.enabled = false;
            rigid.isKinematic = false;
            rigid.AddExplosionForce(50000f, position, 10f, 10f);
            rigid.AddTorque(Vector3.one * 5f);
        }
    }

    /// <summary>
    /// Runs after every health write. The GameEnabled check lets Die run only once, because Die
    /// clears the flag.
    /// </summary>
    void CheckDie()
    {
        if (Health <= 0)
        {
            if(GameEnabled)
                Die();
        }
    }

    public override void Die()
    {
        // The achievement is unlocked when the player dies with the medkit stock still full.
        if (Medkit.Ammo == Medkit.ClipSize * Medkit.MaxClips)
        {
            Singleton<Dispather>.GetInstance().Achievements.UnlockAchievement(AchievementListZD1.achievement_it_does_not_change_anything);
        }

        Singleton<StatisticsManager>.GetInstance().Bites = -999;
        Singleton<Dispather>.GetInstance().Analytics.SendEvent("Player", "Die");
        GameEnabled = false;
        GunCamera.SetActive(false);
        InputAxisWrapper.EnableInput = false;
        FireEnabled = false;
        EndFire();
        Singleton<StatisticsManager>.GetInstance().StopAllCoroutines();
        DieUI.SetActive(true);
        if(isActiveAndEnabled)
            StartCoroutine(DiePlayer());
    }

    /// <summary>
    /// Waits one frame after turning the body non-kinematic before zeroing its velocity, and
    /// another before pushing it backward and spinning it. The game-over screens appear five
    /// seconds later.
    /// </summary>
    IEnumerator DiePlayer()
    {
        controller.enabled = false;
        rigid.isKinematic = false;

        yield return null;
        rigid.velocity = Vector3.zero;
        yield return null;

        rigid.AddForce(-transform.forward * 5f);
        rigid.AddTorque(Vector3.one * 5f);
        yield return new WaitForSeconds(5);

        UIManager.SetSprite(GameOverUI);
        ChangeUI();
        GameOverUI.SetActive(true);
        Statistics.SetActive(true);
    }

    /// <summary>
    /// Unlike Die, it resets the time scale to 1 and shows the end screen at once, with no death
    /// animation.
    /// </summary>
    public void InterruptGame()
    {
        Singleton<StatisticsManager>.GetInstance().Bites = -999;
        Singleton<Dispather>.GetInstance().Analytics.SendEvent("Player", "Interrupt");
        Singleton<TimeController>.GetInstance().SetTimeScale(1f, true);
        InputAxisWrapper.EnableInput = false;
        FireEnabled = false;
        EndFire();
        GameEnabled = false;
        Singleton<StatisticsManager>.GetInstance().StopAllCoroutines();

        UIManager.SetSprite(EndGameUI);
        ChangeUI();
        EndGameUI.SetActive(true);
        Statistics.SetActive(true);
    }
    public void LevelComplete()
    {
        Singleton<Dispather>.GetInstance().Analytics.SendEvent("Player", "Complete");
        InputAxisWrapper.EnableInput = false;
        FireEnabled = false;
        EndFire();
        GameEnabled = false;
        Singleton<StatisticsManager>.GetInstance().StopAllCoroutines();
        // Marks the level complete before the slow-motion pause and the result screens.
        Singleton<Levels_Manager>.GetInstance().CompleteLevel();
        if(isActiveAndEnabled)
            StartCoroutine(LevelCompleteCoroutine());
    }

    IEnumerator LevelCompleteCoroutine()
    {
        // Slows time to 0.2 for the pause, then sets it back to 1 once the screens are shown.
        Singleton<TimeController>.GetInstance().SetTimeScale(0.2f, true);

        yield return new WaitForSeconds(1f);

        UIManager.SetSprite(LevelCompleteUI);
        ChangeUI();
        LevelCompleteUI.SetActive(true);
        Statistics.SetActive(true);
        Singleton<TimeController>.GetInstance().SetTimeScale(1f, true);
    }

    /// <summary>
    /// Hides the whole hierarchy that holds DieUI and shows the hierarchy that holds Statistics.
    /// </summary>
    void ChangeUI()
    {
        DieUI.transform.root.gameObject.SetActive(false);
        Statistics.transform.root.gameObject.SetActive(true);
    }

    void KeyInput()
    {
    }

    public void FlashlightToggle()
    {
        if (!Flashlight.isFiring)
        {
            Flashlight.FlashlightOn();
        }
        else
        {
            Flashlight.FlashlightOff();
        }
    }

    /// <summary>
    /// With no grenades in clip or stock, it offers a rewarded ad with Reward as the payout and
    /// throws nothing. A weapon with a grenade launcher fires that instead of a hand throw.
    /// </summary>
    public void ThrowGrenade()
    {
        if (FireEnabled)
        {
            if (Grenade.Ammo + Grenade.Clip == 0)
            {
                Singleton<Dispather>.GetInstance().Ad.ShowRewardedAD(null, Reward);
                return;
            }

            if (CurrentWeapon.HasGrenade)
            {
                FireGrenade();
                return;
            }
            if(isActiveAndEnabled)
                StartCoroutine(_ThrowGrenade());
        }
    }

    /// <summary>
    /// Blocked while the clip is empty, the weapon is reloading or the 2-second cooldown runs.
    /// Example: Clip 1, Ammo 3 becomes Clip 1, Ammo 2 after refilling from stock. Clip 1, Ammo 0
    /// becomes Clip 0. Ammo -1 refills the clip to ClipSize. The projectile spawns one unit in
    /// front of the launcher attachment.
    /// </summary>
    void FireGrenade()
    {
        if (Grenade.Clip <= 0 || CurrentWeapon.Reloading || GrenadeLauncherCD)
            return;

        if(isActiveAndEnabled)
            StartCoroutine(GrenadeLauncherCooldown());

        Grenade.Clip--;
        if (Grenade.Ammo > 0)
        {
            Grenade.Ammo--;
            Grenade.Clip++;
        }
        if (Grenade.Ammo == -1)
        {
            Grenade.Clip = Grenade.ClipSize;
        }
        PlayerBinaryDataManager.UpdateUI();
        SingletonTemporary<EffectManager>.GetInstance().InstantiateEffect(
            GrenadeFromLauncher,
            CurrentWeapon.Attachments.Find(query => query.Type == Weapon.AttachmentType.GrenadeLauncher).AttachmentObject.transform.position + transform.forward,
            transform.forward,
            null, 1.5f);
    }
    bool GrenadeLauncherCD;

    [Space(10)]
    public PhysicMaterial GrenadeFromLauncher;

    IEnumerator GrenadeLauncherCooldown()
    {
        GrenadeLauncherCD = true;
        yield return new WaitForSeconds(2);
        GrenadeLauncherCD = false;
    }

    public GameObject GrenadeIcon;
    public GameObject GrenadeLauncherIcon;
    /// <summary>
    /// Tilts the camera down, swaps to the grenade and throws, tilts up, waits 0.8 s, then reverses
    /// the swap before firing is allowed again.
    /// </summary>
    IEnumerator _ThrowGrenade()
    {
        FireEnabled = false;
        EndFire();
        if(isActiveAndEnabled)
            yield return StartCoroutine(RotateTotarget(Quaternion.Euler(-85f, 0f, 0f), 2f));

        CurrentWeapon.gameObject.SetActive(false);
        Grenade.AnimatorRewind();
        Grenade.gameObject.SetActive(true);
        Grenade.StartFire();
        if(isActiveAndEnabled)
            yield return StartCoroutine(RotateTotarget(Quaternion.Euler(0f, 0f, 0f), 2f));


        yield return new WaitForSeconds(0.8f);

        if(isActiveAndEnabled)
            yield return StartCoroutine(RotateTotarget(Quaternion.Euler(-85f, 0f, 0f), 2f));
        CurrentWeapon.gameObject.SetActive(true);
        Grenade.gameObject.SetActive(false);
        if(isActiveAndEnabled)
            yield return StartCoroutine(RotateTotarget(Quaternion.Euler(0f, 0f, 0f), 2f));

        FireEnabled = true;
    }

    /// <summary>
    /// Starts only while the component is active. An empty medkit stock offers the same rewarded ad
    /// as grenades.
    /// </summary>
    public void UseMedkit()
    {
        if (FireEnabled && isActiveAndEnabled)
        {
            if (Medkit.Ammo + Medkit.Clip == 0)
            {
                Singleton<Dispather>.GetInstance().Ad.ShowRewardedAD(null, Reward);
                return;
            }
            StartCoroutine(_UseMedkit());
        }
    }

    /// <summary>
    /// Broadcasts one medkit pickup and three grenade pickups to every weapon subscribed to
    /// OnAmmoPickup.
    /// </summary>
    void Reward()
    {
        CollectAmmo((int)Weapon.AmmoType.Medkits);
        CollectAmmo((int)Weapon.AmmoType.Grenades);
        CollectAmmo((int)Weapon.AmmoType.Grenades);
        CollectAmmo((int)Weapon.AmmoType.Grenades);
    }

    /// <summary>
    /// The medkit is shown for 1.2 s between the camera tilts, and firing is blocked throughout.
    /// </summary>
    IEnumerator _UseMedkit()
    {
        FireEnabled = false;
        EndFire();
        if(isActiveAndEnabled)
            yield return StartCoroutine(RotateTotarget(Quaternion.Euler(-85f, 0f, 0f), 2f));

        Medkit.gameObject.SetActive(true);
        Medkit.StartFire();
        yield return new WaitForSeconds(1.2f);
        Medkit.gameObject.SetActive(false);

        if(isActiveAndEnabled)
            yield return StartCoroutine(RotateTotarget(Quaternion.Euler(0f, 0f, 0f), 2f));

        FireEnabled = true;
    }

    /// <summary>
    /// While set, NextWeapon and PrevWeapon do nothing, so the player stays on the extra weapon.
    /// </summary>
    public bool HasExtraWeapon;
    /// <summary>
    /// If the key matches a weapon already in a slot, the weapon_mg_l86a1 key is loaded instead.
    /// The new weapon starts hidden, and running out of ammo removes it again.
    /// </summary>
    public void AddExtraWeapon(string key)
    {
        for (int i = 0; i < WeaponSlots.Count; i++)
        {
            if (WeaponSlots[i].SlotWeapon.GoogleIAPKey.ToString() == key)
            {
                key = IAPid.weapon_mg_l86a1.ToString();
            }
        }
        WeaponSlots.Add(new WeaponSlot());
        WeaponSlots[WeaponSlots.Count - 1].SlotName = "Extra";
        WeaponSlots[WeaponSlots.Count - 1].SlotWeapon = Singleton<LoadWeapons>.GetInstance().LoadWeaponForce(key);
        WeaponSlots[WeaponSlots.Count - 1].SlotWeapon.gameObject.SetActive(false);
        WeaponSlots[WeaponSlots.Count - 1].SlotWeapon.OutOfAmmo += RemoveExtraWeapons;
    }
    /// <summary>
    /// Assumes the last slot is the extra weapon. It adds the given number of clip pickups to it,
    /// then switches to it.
    /// </summary>
    public void AddExtraWeaponClip(int clips)
    {
        for (int i = 0; i < clips; i++)
        {
            WeaponSlots[WeaponSlots.Count - 1].SlotWeapon._CollectAmmo((int)WeaponSlots[WeaponSlots.Count - 1].SlotWeapon.CollectableClipID);
        }
        if (isActiveAndEnabled)
            StartCoroutine(ChangeWeapon(WeaponSlots.Count - 1, false));
        HasExtraWeapon = true;
    }
    /// <summary>
    /// The switch coroutine sets WeaponIndex to 0 before its first yield, so that happens before
    /// the Extra slots are removed. The actual swap to slot 0 comes after the camera tilt.
    /// </summary>
    public void RemoveExtraWeapons()
    {
        if (isActiveAndEnabled)
            StartCoroutine(ChangeWeapon(0, false));
        WeaponSlots.RemoveAll(query => query.SlotName == "Extra");
        HasExtraWeapon = false;
    }
    void ClipChanged()
    {
        Clip.text = CurrentWeapon.Clip.ToString();
        ClipSlider.value = CurrentWeapon.Clip;
    }
    void AmmoChanged()
    {
        // A CollectableClipID of 0 marks unlimited stock, which is shown as an infinity sign.
        Ammo.text = CurrentWeapon.CollectableClipID == 0 ? "∞" : CurrentWeapon.Ammo.ToString();
    }

    public void CollectAmmo(int id)
    {
        if(OnAmmoPickup != null)
            OnAmmoPickup(id);
    }

    void KillsByWeapon()
    {
    }

    public void StartFire()
    {
        if(CurrentWeapon != null && !CurrentWeapon.isFiring)
        {
            CurrentWeapon.StartFire();
            // Each time firing starts, a noise beacon is placed at the player's position with the
            // weapon's loudness.
            Singleton<NewAI>.GetInstance().AddBeacon(transform.position, CurrentWeapon.Loudness);
        }
    }
    public void EndFire()
    {
        if (CurrentWeapon != null && CurrentWeapon.isFiring)
        {
            CurrentWeapon.EndFire();
        }
    }
    void AutoFireToggle()
    {
        AutoFireLocal = PlayerBinaryDataManager.SettingsData.AutoFire;
    }

    public void Reload()
    {
        CurrentWeapon.Reload();
    }

    /// <summary>
    /// Moves one slot forward. Both this and PrevWeapon are blocked while firing is disabled or an
    /// extra weapon is held.
    /// </summary>
    public void NextWeapon()
    {
        if (FireEnabled && !HasExtraWeapon)
        {
            if(isActiveAndEnabled)
                StartCoroutine(ChangeWeapon(1));
        }
    }
    public void PrevWeapon()
    {
        if (FireEnabled && !HasExtraWeapon)
        {
            if(isActiveAndEnabled)
                StartCoroutine(ChangeWeapon(-1));
        }
    }

    /// <summary>
    /// Adds the step when increment is true, otherwise jumps to the index, then wraps. With two
    /// slots: 1 + 1 gives 2, which wraps to 0, and 0 - 1 gives -1, which wraps to 1. The old
    /// weapon's reload is cancelled, and firing comes back 0.5 s after the camera returns.
    /// </summary>
    IEnumerator ChangeWeapon(int index, bool increment = true)
    {
        SingletonTemporary<ZoomControl>.GetInstance().ZoomOut();
        FireEnabled = false;
        CurrentWeapon.Reloading = false;

        if (increment)
        {
            WeaponIndex += index;
        }
        else
        {
            WeaponIndex = index;
        }
        if (WeaponIndex > WeaponSlots.Count - 1)
        {
            WeaponIndex = 0;
        }
        if (WeaponIndex < 0)
        {
            WeaponIndex = WeaponSlots.Count - 1;
        }

        if(isActiveAndEnabled)
            yield return StartCoroutine(RotateTotarget(Quaternion.Euler(-85f, 0f, 0f), 2f));
        CurrentWeapon.gameObject.SetActive(false);

        CurrentWeapon.onClipChanged -= ClipChanged;
        CurrentWeapon.onAmmoChanged -= AmmoChanged;

        CurrentWeapon = WeaponSlots[WeaponIndex].SlotWeapon;
        WeaponIcon.vectorGraphics = CurrentWeapon.WeaponIcon as SVGAsset;
        WeaponIcon.GetComponentInChildren<Text>().text = CurrentWeapon.WeaponName;

        CurrentWeapon.gameObject.SetActive(true);
        GrenadeIcon.SetActive(!CurrentWeapon.HasGrenade);
        GrenadeLauncherIcon.SetActive(CurrentWeapon.HasGrenade);
        SetUI();

        UpdatePlayerSpeed();

        if(isActiveAndEnabled)
            yield return StartCoroutine(RotateTotarget(Quaternion.Euler(0f, 0f, 0f), 2f));

        yield return new WaitForSeconds(0.5f);
        FireEnabled = true;
    }

    /// <summary>
    /// Speed is 1 + (10 - Weight) * 0.4. Weight 0 gives 5, weight 5 gives 3, weight 10 gives 1, and
    /// weights above 12.5 give a negative speed.
    /// </summary>
    void UpdatePlayerSpeed()
    {
        transform.parent.GetComponent<CharacterMoveAndLook>().Speed = 1f + (10f - CurrentWeapon.Weight) / 10f * 4f;
    }

    /// <summary>
    /// t grows by deltaTime * speed, so speed 2 takes about half a second. Lerping from the current
    /// rotation moves an ever larger share of the way, and Quaternion.Lerp clamps t, so the last
    /// step lands exactly on the target.
    /// </summary>
    IEnumerator RotateTotarget(Quaternion target, float speed)
    {
        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime * speed;
            WeaponCamera.transform.localRotation = Quaternion.Lerp(WeaponCamera.transform.localRotation, target, t);
            yield return null;
        }
    }

    /// <summary>
    /// Expects at least nine digits, three per channel from 0 to 255. For example "255128000" gives
    /// (1, about 0.502, 0). A shorter or non-numeric string throws.
    /// </summary>
    Color GetGlovesColor()
    {
        string ColorRGB = PlayerBinaryDataManager.PlayerData.GlovesColor;
        float R = Convert.ToSingle(ColorRGB.Substring(0, 3)) / 255;
        float G = Convert.ToSingle(ColorRGB.Substring(3, 3)) / 255;
        float B = Convert.ToSingle(ColorRGB.Substring(6, 3)) / 255;
        return new Color(R, G, B);
    }
}
