/*
 * Weapon base component that, on Awake, derives its slot, loads stats from the serialized
 * "Weapons" resource by matching GoogleIAPKey, adds audio sources, applies the stored sight and
 * attachments, lets the subclass compute its parameters, then scales animation speeds to fire rate
 * and reload time. StartFire calls the private Fire at once and then repeats it on a timer until
 * EndFire. Fire hands off to the subclass's FireNow while the clip holds rounds, and calls Reload
 * once it is empty. Subclasses use the protected helpers for raycast or spherecast hits, muzzle
 * flashes, sounds and animation. Clip and Ammo changes are broadcast through callbacks, and Awake
 * wires ammo changes to the subclass's ReloadIfEmpty.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public abstract class Weapon : MonoBehaviour
{
    public enum WeaponClassType
    {
        Attachment,
        AssaultRifle,
        Shotgun,
        Mashinegun,
        SMG,
        Pistol,
        SniperRifle,
        Melee,
        Projectile
    }

    /// <summary>
    /// Values are matched as integers against the type passed to _CollectAmmo, so the explicit
    /// numbers here must agree with whatever callers pass in.
    /// </summary>
    public enum AmmoType
    {
        None = 0,
        HeawyAmmo,
        Grenades = 9,
        Medkits = -1,
        Batteries = -2
    }

    protected const float rad = 0.01745f;



    [HideInInspector] public string WeaponName;
    [HideInInspector] public WeaponClassType WeaponClass;

    protected ObscuredInt BaseDamage;

    [HideInInspector] public ObscuredFloat Spread;

    [Space(10)] public Transform Pivot;

    /// <summary>
    /// Key for this weapon's record in the "Weapons" resource and for its stored sight and
    /// attachment flags in PlayerBinaryDataManager.
    /// </summary>
    [Space(10)] public IAPid GoogleIAPKey;

    [HideInInspector] public _Slot Slot;
    [HideInInspector] public ObscuredFloat Caliber;
    [HideInInspector] public ObscuredFloat ProjectileWeight;
    [HideInInspector] public ObscuredFloat Loudness;

    [HideInInspector] public ObscuredFloat FireRate;
    [HideInInspector] public ObscuredFloat ReloadTime = 3.0f;
    [HideInInspector] public ObscuredFloat Weight = 5.0f;
    [HideInInspector] public ObscuredFloat MaxRange;
    [HideInInspector] public AmmoType CollectableClipID;
    [HideInInspector] public ObscuredInt ClipSize;
    [HideInInspector] public ObscuredInt MaxClips;

    [Space(10)] public Transform MuzzlePivot;
    public PhysicMaterial Effect;

    [Space(10)] public UnityEngine.Object WeaponIcon;
    public Sprite WeaponShopIcon;

    /// <summary>
    /// Number of AudioSource components InitAudio adds. PlaySound cycles through them so that a new
    /// sound does not cut off the one still playing.
    /// </summary>
    private int AudioBuffersCount = 2;
    [Space(10)] public AudioClip[] ShotSound;

    private AudioSource[] AudioSources;

    private AudioSource CurrentAudio;

    private int AudioIndex;

    private ObscuredInt _Clip;

    public Action onClipChanged;

    /// <summary>
    /// The setter invokes onClipChanged on every assignment, even when the value does not change.
    /// </summary>
    public int Clip
    {
        get { return _Clip; }
        set
        {
            _Clip = value;
            if (onClipChanged != null)
                onClipChanged();
        }
    }

    private ObscuredInt _Ammo;

    public Action onAmmoChanged;

    /// <summary>
    /// Every assignment invokes onAmmoChanged. Awake subscribes ReloadIfEmpty to it, so setting
    /// Ammo can start a reload in the subclass.
    /// </summary>
    public int Ammo
    {
        get { return _Ammo; }
        set
        {
            _Ammo = value;
            if (onAmmoChanged != null)
                onAmmoChanged();
        }
    }

    private RaycastHit hit;


    protected Animation animator;

    private List<string> animations = new List<string>();

    private ObscuredFloat halfSpread;
    private Vector3 up, forward, right, Direction;

    [HideInInspector] public bool isFiring;

    /// <summary>
    /// Time.timeSinceLevelLoad of the last Fire call. StartFire compares against it to enforce the
    /// shot interval.
    /// </summary>
    [HideInInspector] public float time;

    [HideInInspector] public bool Reloading;

    public Action OutOfAmmo;

    /// <summary>
    /// Static, so it is shared by every weapon instance. It is added to halfSpread on each shot,
    /// widening (or, if negative, narrowing) the spread cone.
    /// </summary>
    public static float AccuracyModifier;
    private float HalfspreadModified;

    public List<Sight> Sights = new List<Sight>();
    [HideInInspector] public Sight CurrentSight = null;

    public List<Attachment> Attachments = new List<Attachment>();

    [HideInInspector] public bool HasSilencer;
    [HideInInspector] public bool HasLaser;
    [HideInInspector] public bool HasGrenade;

    [Serializable]
    public class Sight
    {
        public SightType Type;
        public GameObject SightObject;
        public Transform ZoomPivot;
    }

    /// <summary>
    /// These values are matched against the stored sight number. LoadExtra looks up numbers
    /// &gt;= optical (-1); with no sight stored the number is -999.
    /// </summary>
    public enum SightType
    {
        optical = -1,
        none = 0,
        iron = 1,
        cp70301 = 2,
        pdp2st = 3,
        acog = 4,
    }

    [Serializable]
    public class Attachment
    {
        public AttachmentType Type;
        public GameObject AttachmentObject;
    }

    public enum AttachmentType
    {
        Silencer = 1,
        Laser = 2,
        GrenadeLauncher = 3
    }

    public enum _Slot
    {
        None,
        LightWeapon,
        HeavyWeapon,
        Medkit = 9,
        Grenade = 10
    }

    protected abstract void LoadAmmoIntoClip(int count, int AmmoDecrement);
    protected abstract void Init();

    public abstract void CalculateWeaponParameters();
    protected abstract void AnimateStatAmmo();
    protected abstract void ReloadAnimation();
    protected abstract void FireNow();
    protected abstract void ReloadIfEmpty();

    /// <summary>
    /// Matches only when the given type equals CollectableClipID. It adds one clip (five for the
    /// bow key), capped at ClipSize*MaxClips. Example: ClipSize 30, MaxClips 4, Ammo 100 gives
    /// min(130, 120) = 120, which reaches the cap and unlocks the achievement.
    /// </summary>
    public void _CollectAmmo(int type)
    {
        if (type == (int) CollectableClipID)
        {
            var multiplier = 1;
            if (GoogleIAPKey == IAPid.weapon_ex_bow)
            {
                multiplier = 5;
            }

            Ammo = Mathf.Min(Ammo + ClipSize * multiplier, ClipSize * MaxClips);
            if (CollectableClipID != AmmoType.None && Ammo == ClipSize * MaxClips)
                Singleton<Dispather>.GetInstance().Achievements.UnlockAchievement(AchievementListZD1.achievement_i_need_more_ammo);
            if (this is WeaponGrenade)
                SingletonTemporary<MessageBox>.GetInstance().ShowGrenadeTip(false);
            if (this is Weapon_Medkit)
                SingletonTemporary<MessageBox>.GetInstance().ShowMedkitTip(false);
            if (this is Weapon_Flashlight)
                SingletonTemporary<MessageBox>.GetInstance().ShowFlashlightTip(false);
            OnAmmoCollected();
        }
    }

    protected virtual void OnAmmoCollected()
    {
    }

    /// <summary>
    /// The order matters. SetSlot and LoadCSVData must set the class, stats and ammo type before
    /// CalculateWeaponParameters runs. LoadExtra must set CurrentSight and the attachment flags
    /// before that as well, and halfSpread and the animation speeds are derived last from the final
    /// Spread, FireRate and ReloadTime.
    /// </summary>
    private void Awake()
    {
        onAmmoChanged += ReloadIfEmpty;
        Reloading = false;
        SetSlot();
        LoadCSVData();
        InitAudio();
        LoadExtra();

        CalculateWeaponParameters();

        // Half the spread is used as the per-axis angle range, clamped to 0..10 degrees. For
        // example, Spread 4 gives 2, and Spread 30 gives 10.
        halfSpread = Mathf.Clamp(Spread * 0.5f, 0f, 10f);

        SetAnimationSpeed();
    }

    /// <summary>
    /// Attachment (the default class) stays None. LoadCSVData overwrites Slot again whenever a
    /// matching record is found.
    /// </summary>
    public void SetSlot()
    {
        Slot = _Slot.None;
        if (WeaponClass == WeaponClassType.SMG || WeaponClass == WeaponClassType.Pistol ||
            WeaponClass == WeaponClassType.Melee) Slot = _Slot.LightWeapon;
        if (WeaponClass == WeaponClassType.AssaultRifle || WeaponClass == WeaponClassType.Shotgun ||
            WeaponClass == WeaponClassType.Mashinegun || WeaponClass == WeaponClassType.SniperRifle ||
            WeaponClass == WeaponClassType.Projectile) Slot = _Slot.HeavyWeapon;
    }

    /// <summary>
    /// If the resource is missing or has no record whose SKU equals GoogleIAPKey, the method
    /// returns and every stat keeps its inspector value.
    /// </summary>
    public void LoadCSVData()
    {
        List<BinaryWeaponItem> weaponItems = (BinarySerializer.DeserializeResources("Weapons", false) as List<BinaryWeaponItem>);
        if (weaponItems == null)
        {
            Debug.LogError("Cannot find weapons list");
            return;
        }

        var weaponItem = weaponItems.Find(query => { return query.SKU == GoogleIAPKey; });

        if (weaponItem == null) return;

        WeaponName = weaponItem.Name;
        Caliber = weaponItem.Caliber;
        ProjectileWeight = weaponItem.ProjectileWeight;
        FireRate = weaponItem.RPM;
        ReloadTime = weaponItem.ReloadTime;
        Weight = weaponItem.Weight;
        MaxRange = weaponItem.Range;
        ClipSize = weaponItem.ClipSize;
        MaxClips = weaponItem.ClipCount;
        WeaponClass = weaponItem.Type;

        // SMG and Pistol get no collectable ammo and zero spare clips. Every other class from the
        // record, Melee included, is put in the heavy slot with HeawyAmmo.
        if (WeaponClass == WeaponClassType.SMG || WeaponClass == WeaponClassType.Pistol)
        {
            CollectableClipID = AmmoType.None;
            Slot = _Slot.LightWeapon;
            MaxClips = 0;
        }
        else
        {
            Slot = _Slot.HeavyWeapon;
            CollectableClipID = AmmoType.HeawyAmmo;
        }
    }

    /// <summary>
    /// Sources play in 2D (spatialBlend 0) through the mixer group named "WeaponSound". If no such
    /// group is loaded, the Find returns null and the output group is left unset.
    /// </summary>
    private void InitAudio()
    {
        List<UnityEngine.Audio.AudioMixerGroup> mixer = new List<UnityEngine.Audio.AudioMixerGroup>();
        mixer.AddRange(Resources.FindObjectsOfTypeAll<UnityEngine.Audio.AudioMixerGroup>());

        for (int i = 0; i < AudioBuffersCount; i++)
        {
            var source = gameObject.AddComponent<AudioSource>();
            source.outputAudioMixerGroup = mixer.Find((query) => query.name == "WeaponSound");
            source.spatialBlend = 0.0f;
            source.loop = false;
            source.playOnAwake = false;
        }

        // GetComponents also returns any AudioSources already on the object, so PlaySound may
        // cycle through more than AudioBuffersCount sources.
        AudioSources = GetComponents<AudioSource>();

        if (ShotSound.Length > 0 && AudioSources.Length < 2)
            Singleton<Dispather>.GetInstance().Logger.WriteLog(gameObject.name, " must have minimum 2 AudioSource Component");
    }

    /// <summary>
    /// All sight and attachment objects are hidden first. Only the stored choices are then
    /// re-enabled, and the Has* flags are reset so that a repeated call reflects the current stored
    /// data.
    /// </summary>
    public void LoadExtra()
    {
        HasSilencer = false;
        HasLaser = false;
        HasGrenade = false;

        foreach (var sight in Sights)
        {
            if (sight.SightObject != null)
                sight.SightObject.SetActive(false);
        }

        foreach (var attachment in Attachments)
        {
            if (attachment.AttachmentObject != null)
                attachment.AttachmentObject.SetActive(false);
        }

        // A sight number below optical (-1), such as -999 when nothing is stored, skips the lookup
        // and leaves CurrentSight as it was. A stored number with no matching entry in Sights sets
        // CurrentSight to null.
        if (PlayerBinaryDataManager.WeaponsData.GetSight(GoogleIAPKey.ToString()) >= (int)SightType.optical)
        {
            var storedSight = PlayerBinaryDataManager.WeaponsData.GetSight(GoogleIAPKey.ToString());
            CurrentSight = Sights.Find(query => { return (int) query.Type == storedSight; });

            if (CurrentSight != null && CurrentSight.SightObject != null)
            {
                CurrentSight.SightObject.SetActive(true);
            }
        }

        // An attachment is enabled only when the weapon has an entry of that type and the stored
        // flag for this key is true. Its AttachmentObject is then activated without a null check.
        if (Attachments.Find((query) => query.Type == AttachmentType.Silencer) != null
            && PlayerBinaryDataManager.WeaponsData.GetSilencer(GoogleIAPKey.ToString()))
        {
            Attachments.Find((query) => query.Type == AttachmentType.Silencer).AttachmentObject.SetActive(true);
            HasSilencer = true;
        }

        if (Attachments.Find((query) => query.Type == AttachmentType.Laser) != null
            && PlayerBinaryDataManager.WeaponsData.GetLaser(GoogleIAPKey.ToString()))
        {
            Attachments.Find((query) => query.Type == AttachmentType.Laser).AttachmentObject.SetActive(true);
            HasLaser = true;
        }

        if (Attachments.Find((query) => query.Type == AttachmentType.GrenadeLauncher) != null
            && PlayerBinaryDataManager.WeaponsData.GetGrenadeLaucher(GoogleIAPKey.ToString()))
        {
            Attachments.Find((query) => query.Type == AttachmentType.GrenadeLauncher).AttachmentObject.SetActive(true);
            HasGrenade = true;
        }
    }

    /// <summary>
    /// In the scene with build index 0, only Init runs, and all ammo and reload handling is
    /// skipped.
    /// </summary>
    private void OnEnable()
    {
        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            Init();
            return;
        }

        animator = animator ?? GetComponent<Animation>();

        // Weapons without collectable ammo keep Ammo at 0. Reload skips the out-of-ammo check for
        // them, so they can reload an empty clip without reserve ammo.
        if (CollectableClipID == AmmoType.None)
        {
            Ammo = 0;
            if (Clip == 0)
                Reload();
        }

        if (Clip == 0 && Ammo > 0)
        {
            Reload();
        }

        // Replays the reload start and animation when the weapon is re-enabled during gameplay
        // while Reloading is still true.
        if (SingletonTemporary<LoadGameplayComponent>.GetInstance().isLoaded && Reloading)
        {
            ReloadStart();
            ReloadAnimation();
        }

        Init();
    }

    /// <summary>
    /// FireRate is in rounds per minute. For example, 600 RPM is 10 rounds per second, which gives
    /// a 0.1 s interval used both as the cooldown since the last shot and as the InvokeRepeating
    /// period. Fire is invoked by name.
    /// </summary>
    public void StartFire()
    {
        if (!isFiring && Time.timeSinceLevelLoad - time > 1f / (FireRate / 60f))
        {
            isFiring = true;
            Fire();
            InvokeRepeating("Fire", 1f / (FireRate / 60f), 1f / (FireRate / 60f));
        }
        // The default grenade and medkit keys call Fire directly, without the cooldown check.
        if (GoogleIAPKey == IAPid.defaultGrenade || GoogleIAPKey == IAPid.defaultMedkit)
        {
            isFiring = true;
            Fire();
        }
    }

    public void EndFire()
    {
        if (isFiring)
        {
            // CancelInvoke with no arguments stops every pending Invoke on this component, not
            // only the repeating Fire.
            CancelInvoke();
            isFiring = false;
        }
    }

    /// <summary>
    /// With collectable ammo and nothing in reserve, the method only raises OutOfAmmo. Otherwise a
    /// reload starts only once gameplay has loaded and no reload is already running.
    /// </summary>
    public void Reload()
    {
        if (CollectableClipID != AmmoType.None && Ammo == 0)
        {
            if (OutOfAmmo != null)
                OutOfAmmo();

            return;
        }

        if (SingletonTemporary<LoadGameplayComponent>.GetInstance().isLoaded && !Reloading)
        {
            ReloadStart();
            ReloadAnimation();
        }
    }

    /// <summary>
    /// Reloading stays true until ReloadEnd is called. While it is set, Fire neither shoots nor
    /// starts another reload.
    /// </summary>
    public void ReloadStart()
    {
        Reloading = true;

        SingletonTemporary<ZoomControl>.GetInstance().ZoomOut();
    }


    public void ReloadEnd()
    {
        Reloading = false;
    }

    private void Fire()
    {
        // The timestamp is recorded even when the object is inactive and Fire returns early.
        time = Time.timeSinceLevelLoad;

        if (!gameObject.activeSelf)
            return;

        if (Clip > 0 && !Reloading)
        {
            FireNow();
        }

        if (Clip <= 0 && !Reloading)
        {
            Reload();
        }
    }


    /// <summary>
    /// The effect spawns at the given muzzle, or at MuzzlePivot if none is given. MuzzlePivot is
    /// then rolled to a random angle around its local z axis.
    /// </summary>
    protected void MuzzleFlashShow(Transform muzzle = null)
    {
        muzzle = muzzle ?? MuzzlePivot;


        Singleton<EffectManager>.GetInstance().InstantiateEffect(Effect, muzzle.position, muzzle.forward, muzzle);

        MuzzlePivot.localRotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));
    }

    protected void GetLocalDirections()
    {
        up = transform.up;
        right = transform.right;
        forward = transform.forward;
    }

    /// <summary>
    /// Two random tilts of forward, around right and around up, each within ±(halfSpread +
    /// AccuracyModifier) degrees, are summed and then normalized to give the shot direction.
    /// GetLocalDirections must be called first so that the axes are current.
    /// </summary>
    protected bool RaycastShot()
    {
        var hitTarget = false;
        HalfspreadModified = halfSpread + AccuracyModifier;

        Direction = Quaternion.AngleAxis(Random.Range(-HalfspreadModified, HalfspreadModified), right) * forward;
        Direction += Quaternion.AngleAxis(Random.Range(-HalfspreadModified, HalfspreadModified), up) * forward;

        Ray ray = new Ray(Pivot.position, Vector3.Normalize(Direction));


        if (Physics.Raycast(ray, out hit, MaxRange))
        {
            if (hit.collider != null)
            {
                // Only colliders on layer 11 count as a target hit. They receive BaseDamage
                // through their Zombie_Damager component.
                if (hit.collider.gameObject.layer == 11)
                {
                    hitTarget = true;
                    hit.collider.GetComponent<Zombie_Damager>().Hit(BaseDamage);
                }

                // The impact effect is chosen from the collider's sharedMaterial and spawns for
                // any hit. Colliders on layer 19 are then deactivated.
                Singleton<EffectManager>.GetInstance().InstantiateEffect(hit.collider.sharedMaterial, hit.point, hit.normal);
                if (hit.collider.gameObject.layer == 19)
                {
                    hit.collider.gameObject.SetActive(false);
                }
            }
        }

        return hitTarget;
    }


    /// <summary>
    /// Uses the same spread as RaycastShot but sweeps a sphere of radius 1. The impact effect
    /// spawns only for layer 11 hits.
    /// </summary>
    protected bool SpherecastShot()
    {
        var hitTarget = false;

        HalfspreadModified = halfSpread + AccuracyModifier;
        Direction = Quaternion.AngleAxis(Random.Range(-HalfspreadModified, HalfspreadModified), right) * forward;
        Direction += Quaternion.AngleAxis(Random.Range(-HalfspreadModified, HalfspreadModified), up) * forward;

        Ray ray = new Ray(Pivot.position, Vector3.Normalize(Direction));

        if (Physics.SphereCast(ray, 1.0f, out hit, MaxRange))
        {
            if (hit.collider != null)
            {
                if (hit.collider.gameObject.layer == 11)
                {
                    hitTarget = true;
                    hit.collider.GetComponent<Zombie_Damager>().Hit(BaseDamage);
                    Singleton<EffectManager>.GetInstance().InstantiateEffect(hit.collider.sharedMaterial, hit.point, hit.normal);
                }
            }
        }

        return hitTarget;
    }

    protected void AnimatorChange(string newanimation)
    {
        if (animator == null)
        {
            animator = GetComponent<Animation>();
        }

        animator.Stop();

        animator.Play(newanimation);
    }

    public void AnimatorRewind()
    {
        if (animator == null)
        {
            animator = GetComponent<Animation>();
        }

        animator.Stop();
        animator.Rewind();
    }


    /// <summary>
    /// Rotates round-robin through AudioSources. The first call uses index 0, and later calls
    /// advance and wrap, so with two sources the pattern is 0, 1, 0, 1. The chosen source is
    /// stopped before the new clip plays.
    /// </summary>
    protected void PlaySound(AudioClip clip)
    {
        if (clip == null)
        {
            Singleton<Dispather>.GetInstance().Logger.WriteLog(gameObject.name, " try to play empty Audio Clip");
            return;
        }

        if (CurrentAudio == null)
        {
            AudioIndex = 0;
        }
        else
        {
            AudioIndex++;
        }

        if (AudioIndex > (AudioSources.Length - 1))
        {
            AudioIndex = 0;
        }


        CurrentAudio = AudioSources[AudioIndex];
        CurrentAudio.Stop();
        if (CurrentAudio.clip != clip)
        {
            CurrentAudio.clip = clip;
        }
        CurrentAudio.Play();
    }

    protected void PlayRandomShotSound()
    {
        if (ShotSound.Length == 0)
        {
            Singleton<Dispather>.GetInstance().Logger.WriteLog(gameObject.name, " has no Shot Sounds");
            return;
        }

        PlaySound(ShotSound[Utils.RandomRange(0, ShotSound.Length - 1)]);
    }

    /// <summary>
    /// Only clips found in the Animation component are adjusted. The "Fire", "FireLeft" and
    /// "FireRight" speeds are set so that one clip plays in exactly one shot interval. For example,
    /// a 0.5 s clip at 600 RPM (0.1 s interval) gets speed 5.
    /// </summary>
    private void SetAnimationSpeed()
    {
        animations.Clear();

        animator = animator ?? GetComponent<Animation>();

        if (animator != null)
        {
            foreach (AnimationState anim in animator)
            {
                animations.Add(anim.name);
            }
        }

        if (animations.Contains("Fire"))
        {
            animator["Fire"].speed = animator["Fire"].length / (1f / (FireRate / 60f));
        }

        if (animations.Contains("Fire01"))
        {
            animator["Fire01"].speed = 2.0f;
        }

        if (animations.Contains("Fire02"))
        {
            animator["Fire02"].speed = 3.0f;
        }
        if (animations.Contains("Fire03"))
        {
            animator["Fire03"].speed = 3.0f;
        }

        if (animations.Contains("FireLeft"))
        {
            animator["FireLeft"].speed = animator["FireLeft"].length / (1f / (FireRate / 60f));
        }

        if (animations.Contains("FireRight"))
        {
            animator["FireRight"].speed = animator["FireRight"].length / (1f / (FireRate / 60f));
        }

        if (animations.Contains("ReloadEmpty"))
        {
            animator["ReloadEmpty"].speed = (animator["ReloadEmpty"].length) / ReloadTime;
        }

        // The start, finish and per-round loop times (loop × ClipSize) are summed, and all three
        // reload clips get the same speed so that the full sequence fits ReloadTime. For example,
        // 0.5 + 0.5 + 0.2×5 = 2.0 s with ReloadTime 4 gives speed 0.5.
        var reloadLength = 0.0f;
        if (animations.Contains("ReloadStart"))
        {
            reloadLength += animator["ReloadStart"].length;
        }
        if (animations.Contains("ReloadFinish"))
        {
            reloadLength += animator["ReloadFinish"].length;
        }
        if (animations.Contains("ReloadLoop"))
        {
            reloadLength += animator["ReloadLoop"].length * ClipSize;
        }

        if (animations.Contains("ReloadStart"))
        {
            animator["ReloadStart"].speed = reloadLength / ReloadTime;
        }
        if (animations.Contains("ReloadFinish"))
        {
            animator["ReloadFinish"].speed = reloadLength / ReloadTime;
        }

        if (animations.Contains("ReloadLoop"))
        {
            animator["ReloadLoop"].speed = reloadLength / ReloadTime;
        }
    }

    /// <summary>
    /// Every change here reads the current field values, so the effects compound if the method runs
    /// more than once. Loudness is max(Caliber×3×class multiplier, 1). For example, a 7.62 caliber
    /// assault rifle gives 45.72, and a silencer cuts that to 13.716.
    /// </summary>
    protected void CalculateExtraParameters()
    {
        float Multiplier;

        switch (WeaponClass)
        {
            case WeaponClassType.AssaultRifle:
                Multiplier = 2f;
                break;
            case WeaponClassType.Mashinegun:
                Multiplier = 3f;
                break;
            case WeaponClassType.Pistol:
                Multiplier = 1f;
                break;
            case WeaponClassType.Shotgun:
                Multiplier = 2f;
                break;
            case WeaponClassType.SMG:
                Multiplier = 0.5f;
                break;
            case WeaponClassType.SniperRifle:
                Multiplier = 5f;
                break;
            default:
                Multiplier = 1f;
                break;
        }

        Loudness = Mathf.Max(Caliber * 3f * Multiplier, 1f);


        // Modifiers are applied in order: sight, then laser, then silencer, then grenade launcher.
        // Divisors above 1 shrink Spread, while the silencer's 1.3 widens it.
        if (CurrentSight != null)
        {
            if (CurrentSight.Type == SightType.optical)
            {
                Spread = Spread / 0.6f;
            }

            if (CurrentSight.Type == SightType.iron)
            {
                Weight = Weight + 0.1f;
            }

            if (CurrentSight.Type == SightType.cp70301)
            {
                Weight = Weight + 0.158f;
                Spread = Spread / 1.1f;
                FireRate = FireRate * 0.9f;
            }

            if (CurrentSight.Type == SightType.pdp2st)
            {
                Weight = Weight + 0.155f;
                Spread = Spread / 1.2f;
                FireRate = FireRate * 0.8f;
            }

            if (CurrentSight.Type == SightType.acog)
            {
                Weight = Weight + 0.51f;
                Spread = Spread / 1.7f;
                FireRate = FireRate * 0.65f;
            }
        }

        if (HasLaser)
        {
            Weight = Weight + 0.205f;
            Spread = Spread / 1.2f;
        }

        if (HasSilencer)
        {
            Loudness = Loudness * 0.3f;
            Spread = Spread * 1.3f;
            // The damage is truncated toward zero, so 50 becomes 40 and 7 becomes 5.
            BaseDamage = (int) (BaseDamage * 0.8f);
            Weight = Weight + 0.3f;
            FireRate = FireRate * 0.65f;
            // Replaces all shot sounds with the single "Silencer" clip from Resources.
            ShotSound = new[] {Resources.Load<AudioClip>("Silencer")};
            MuzzlePivot.localPosition += new Vector3(-0.5f, 0, 0);
        }

        if (HasGrenade)
        {
            Weight = Weight + 1.205f;
        }
    }
}
