using System.Collections.Generic;
using System.Reflection;
using SVGImporter;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Weapon prefabs under Resources "Weapons" (one per weapon key, with the legacy Animation clips and events their
    /// code waits for), and the Weapons data rows. Effects and projectiles are in Effects.cs.
    /// </summary>
    public static class WeaponPrefabs
    {
        /// <summary>Registers this part's scenes and assets (once per process).</summary>
        public static void Register()
        {
            using (StandIn.AssetScope())
            {
                var reload = new[] { "PlayClipOutSound", "PlayClipInSound", "PlaySlidePullSound", "PlaySlideReleaseSound", "ReloadDone" };
                var pistol = Gun<WeaponPistol>("Pistol", IAPid.defaultLightWeapon, "Muzzle", Clip("Fire", 0.3f), Clip("ReloadEmpty", 1.5f, reload));
                Extras(pistol, new[] { Weapon.SightType.iron }, Weapon.AttachmentType.Silencer, Weapon.AttachmentType.Laser);
                var rifle = Gun<WeaponRifle>("Rifle", IAPid.defaultHeavyWeapon, "Muzzle", Clip("Fire", 0.3f), Clip("ReloadEmpty", 2f, reload));
                Extras(rifle, new[] { Weapon.SightType.iron, Weapon.SightType.acog }, Weapon.AttachmentType.Silencer, Weapon.AttachmentType.Laser, Weapon.AttachmentType.GrenadeLauncher);
                var dual = Gun<WeaponPistolDouble>("DualPistols", IAPid.weapon_pt_dual, "Muzzle", Clip("FireLeft", 0.3f), Clip("FireRight", 0.3f), Clip("ReloadEmpty", 2f, reload));
                dual.SecondaryMuzzle = Node("SecondaryMuzzle", dual.transform, -0.3f, 0.05f, 0.4f);
                var smg = Gun<WeaponSubMashineGun>("SMG", IAPid.weapon_smg_compact, "Muzzle", Clip("Fire", 0.2f), Clip("ReloadEmpty", 1.8f, reload));
                smg.SecondaryMuzzle = Node("SecondaryMuzzle", smg.transform, -0.3f, 0.05f, 0.4f);
                Extras(smg, new[] { Weapon.SightType.iron }, Weapon.AttachmentType.Silencer, Weapon.AttachmentType.Laser);
                var mg = Gun<WeaponMashineGun>("MachineGun", IAPid.weapon_mg_l86a1, "Muzzle", Clip("Fire", 0.2f),
                    Clip("ReloadEmpty", 3f, "PlayOpenSound", "PlayClipOutSound", "PlayClipInSound", "PlayCloseSound", "PlaySlidePullSound", "ReloadDone"));
                Extras(mg, new[] { Weapon.SightType.iron, Weapon.SightType.cp70301 });
                var sniper = Gun<WeaponSniperRifle>("SniperRifle", IAPid.weapon_sr_sr25, "Muzzle", Clip("Fire", 1f, "PlaySlidePullSound", "PlaySlideReleaseSound"), Clip("ReloadEmpty", 2.5f, reload));
                Extras(sniper, new[] { Weapon.SightType.pdp2st, Weapon.SightType.acog }, Weapon.AttachmentType.Silencer);
                Gun<WeaponBrust>("Shotgun", IAPid.weapon_sg_pump, "Muzzle", Clip("Fire", 0.8f, "PlayPumpPullSound", "PlayPumpPushSound"),
                    Clip("ReloadStart", 0.4f, "ReloadOneBullet"), Clip("ReloadLoop", 0.3f, "PlayAmmoInSound", "ReloadOneBullet"),
                    Clip("ReloadFinish", 0.4f, "PlayPumpPullSound", "PlayPumpPushSound", "ReloadEnd"));
                Gun<WeaponMelee>("Machete", IAPid.weapon_ml_machete, "Flesh", Clip("FireLeft", 0.6f, "DealDamage"), Clip("FireRight", 0.6f, "DealDamage"));
                var idle = Clip("IdleLoop", 1f);
                idle.wrapMode = WrapMode.Loop;
                var saw = Gun<WeaponChainsaw>("Chainsaw", IAPid.weapon_ml_chainsaw, "Flesh", idle, Clip("Fire01", 1f, "AnimationDone"),
                    Clip("Fire02", 1f, "AnimationDone"), Clip("Fire03", 1f, "AnimationDone"));
                saw.GetComponent<Animation>().clip = idle;
                saw.smoke = Node("Smoke", saw.transform, 0f, 0f, 0f).gameObject.AddComponent<ParticleSystem>();
                saw.chain = Node("Chain", saw.transform, 0f, 0f, 0.3f).gameObject.AddComponent<ParticleSystem>();
                saw.idlesound = Node("Engine", saw.transform, 0f, 0f, 0f).gameObject.AddComponent<AudioSource>();
                saw.idlesound.clip = Assets.Clip("Chainsaw_Idle", 1f);
                saw.idlesound.loop = true;
                saw.Muzzle02 = Node("Muzzle02", saw.transform, 0f, 0f, 0.6f);
                saw.Muzzle03 = Node("Muzzle03", saw.transform, 0f, 0f, 0.8f);
                var bow = Gun<WeaponProjectile>("Bow", IAPid.weapon_ex_bow, null, Clip("Fire", 1f, "PlayPullSound", "ThrowProjectile"), Clip("ReloadEmpty", 1f, "PlayAmmoInSound", "ReloadDone"));
                bow.Projectile = Material("Arrow");
                bow.Emitter = bow.MuzzlePivot;
                var grenade = Gun<WeaponGrenade>("Grenade", IAPid.defaultGrenade, null, Clip("Throw", 1f, "PlayRingOutSound", "ThrowProjectile", "PlayThrowSound"));
                grenade.Projectile = Material("HandGrenade");
                grenade.Emitter = grenade.MuzzlePivot;
                Stock(grenade, Weapon.AmmoType.Grenades, 1, 5);
                Stock(Gun<Weapon_Medkit>("Medkit", IAPid.defaultMedkit, null), Weapon.AmmoType.Medkits, 1, 3);
                Gun<WeaponAttachment>("Silencer", IAPid.attachment_silencer, null);
                Gun<WeaponAttachment>("LaserPointer", IAPid.attachment_laser_pointer, null);
                Gun<WeaponAttachment>("GrenadeLauncher", IAPid.attachment_grenade_launcher, null);
            }
            Effects.Register();
        }

        /// <summary>Adds this part's objects to a level scene while it is built: breakable crates ahead of the start.</summary>
        public static void AddTo(string scene)
        {
            foreach (var x in new[] { -4f, 4f })
                Crate(new Vector3(x, 0.3f, -8f));
        }

        /// <summary>A wooden crate on layer 19: a bullet or a blast hides it and shows its material's effect.</summary>
        public static GameObject Crate(Vector3 position)
        {
            var crate = new GameObject("Crate");
            crate.layer = 19;
            crate.transform.position = position;
            var box = crate.AddComponent<BoxCollider>();
            box.size = new Vector3(0.6f, 0.6f, 0.6f);
            box.sharedMaterial = Material("Wood");
            return crate;
        }

        /// <summary>
        /// Writes the Weapons data file: one row per gun and attachment key. The medkit and the grenade have none: a row
        /// would turn their pickup type into heavy ammo and give them a fire rate (Weapon.LoadCSVData, StartFire).
        /// </summary>
        public static void WriteData()
        {
            BinarySerializer.SerializeToResources(Rows(), "Weapons");
        }

        static List<BinaryWeaponItem> Rows()
        {
            return new List<BinaryWeaponItem>
            {
                Row(IAPid.defaultLightWeapon, "P226", "Switzerland", Weapon.WeaponClassType.Pistol, 9f, 8f, 50f, 300, 12, 0, 1.5f, 1f),
                Row(IAPid.defaultHeavyWeapon, "M4A1", "USA", Weapon.WeaponClassType.AssaultRifle, 5.56f, 4f, 100f, 600, 30, 4, 2f, 3.5f),
                Row(IAPid.weapon_pt_dual, "Dual P226", "Switzerland", Weapon.WeaponClassType.Pistol, 9f, 12f, 50f, 400, 24, 0, 2f, 2f),
                Row(IAPid.weapon_smg_compact, "MP5K", "Germany", Weapon.WeaponClassType.SMG, 9f, 19f, 60f, 800, 40, 0, 1.8f, 2f),
                Row(IAPid.weapon_sg_pump, "M870", "USA", Weapon.WeaponClassType.Shotgun, 12f, 33f, 30f, 60, 6, 4, 3f, 3.6f),
                Row(IAPid.weapon_mg_l86a1, "L86A1", "UK", Weapon.WeaponClassType.Mashinegun, 5.56f, 4f, 120f, 700, 100, 3, 3f, 5.4f),
                Row(IAPid.weapon_sr_sr25, "SR-25", "USA", Weapon.WeaponClassType.SniperRifle, 7.62f, 9.7f, 300f, 60, 10, 3, 2.5f, 4.9f),
                Row(IAPid.weapon_ex_bow, "Compound bow", "USA", Weapon.WeaponClassType.Projectile, 10f, 30f, 80f, 40, 1, 10, 1f, 2f),
                Row(IAPid.weapon_ml_machete, "Machete", "Brazil", Weapon.WeaponClassType.Melee, 0f, 0f, 2f, 100, 1, 1, 1f, 0.8f),
                Row(IAPid.weapon_ml_chainsaw, "Chainsaw", "USA", Weapon.WeaponClassType.Melee, 0f, 0f, 2.5f, 600, 1, 1, 1f, 6f),
                Row(IAPid.attachment_silencer, "Silencer", "", Weapon.WeaponClassType.Attachment, 0f, 0f, 0f, 0, 0, 0, 0f, 0.3f),
                Row(IAPid.attachment_laser_pointer, "Laser pointer", "", Weapon.WeaponClassType.Attachment, 0f, 0f, 0f, 0, 0, 0, 0f, 0.205f),
                Row(IAPid.attachment_grenade_launcher, "Grenade launcher", "", Weapon.WeaponClassType.Attachment, 0f, 0f, 0f, 0, 0, 0, 0f, 1.205f),
            };
        }

        static BinaryWeaponItem Row(IAPid sku, string name, string country, Weapon.WeaponClassType type, float caliber, float weight,
            float range, int rpm, int clip, int clips, float reload, float mass)
        {
            return new BinaryWeaponItem
            {
                SKU = sku, Name = name, Country = country, Type = type, Caliber = caliber, ProjectileWeight = weight, Range = range,
                RPM = rpm, ClipSize = clip, ClipCount = clips, ReloadTime = reload, Weight = mass, Description = "",
            };
        }

        /// <summary>
        /// A weapon prefab: the Weapon on a root with a Pivot (the eye point, put on the camera when loaded), a Muzzle,
        /// an icon, silent clips for its shot and every AudioClip field, and an Animation holding the given clips.
        /// </summary>
        static T Gun<T>(string name, IAPid key, string effect, params AnimationClip[] clips) where T : Weapon
        {
            var go = new GameObject(name);
            var w = go.AddComponent<T>();
            w.GoogleIAPKey = key;
            w.WeaponName = name;
            w.Pivot = Node("Pivot", go.transform, 0.12f, 0.15f, -0.3f);
            w.MuzzlePivot = Node("Muzzle", go.transform, 0f, 0.05f, 0.4f);
            w.Effect = effect == null ? null : Material(effect);
            w.WeaponIcon = new SVGAsset { name = name };
            w.WeaponShopIcon = new Sprite { name = name };
            w.ShotSound = clips.Length == 0 ? new AudioClip[0] : new[] { Assets.Clip(name + "_Shot1", 0.5f), Assets.Clip(name + "_Shot2", 0.5f) };
            for (var t = typeof(T); t != typeof(Weapon); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (f.FieldType == typeof(AudioClip)) f.SetValue(w, Assets.Clip(name + "_" + f.Name, 0.5f));
            if (clips.Length > 0)
            {
                var anim = go.AddComponent<Animation>();
                foreach (var c in clips) anim.AddClip(c, c.name);
            }
            StandIn.RegisterResource("Weapons/" + name, go);
            return w;
        }

        /// <summary>A clip of the given length whose events are spread evenly over it, in order.</summary>
        static AnimationClip Clip(string name, float length, params string[] events)
        {
            var clip = new AnimationClip { name = name, length = length, legacy = true };
            for (int i = 0; i < events.Length; i++)
                clip.AddEvent(new AnimationEvent { functionName = events[i], time = length * (i + 1) / (events.Length + 1) });
            return clip;
        }

        /// <summary>The sights (each with a ZoomPivot behind it, on the line of sight) and attachments a gun can carry.</summary>
        static void Extras(Weapon w, Weapon.SightType[] sights, params Weapon.AttachmentType[] attachments)
        {
            foreach (var type in sights)
            {
                var sight = Node("Sight_" + type, w.transform, 0f, 0.1f, 0f);
                w.Sights.Add(new Weapon.Sight { Type = type, SightObject = sight.gameObject, ZoomPivot = Node("ZoomPivot", sight, 0f, 0.02f, -0.2f) });
            }
            foreach (var type in attachments)
                w.Attachments.Add(new Weapon.Attachment { Type = type, AttachmentObject = Node(type.ToString(), w.transform, 0f, -0.05f, 0.3f).gameObject });
        }

        /// <summary>What the inspector holds for a weapon without a data row: its pickup type and reserve size.</summary>
        static void Stock(Weapon w, Weapon.AmmoType type, int clip, int clips)
        {
            w.CollectableClipID = type;
            w.ClipSize = clip;
            w.MaxClips = clips;
        }

        static Transform Node(string name, Transform parent, float x, float y, float z)
        {
            var t = new GameObject(name).transform;
            t.SetParent(parent, false);
            t.localPosition = new Vector3(x, y, z);
            return t;
        }

        static readonly Dictionary<string, PhysicMaterial> s_Materials = new Dictionary<string, PhysicMaterial>();

        /// <summary>
        /// The physic material of a name; EffectManager picks the "Effects" pool whose name contains it (Effects.cs lists
        /// them), so surfaces, weapons and zombie parts name their effect this way.
        /// </summary>
        public static PhysicMaterial Material(string name)
        {
            PhysicMaterial m;
            if (!s_Materials.TryGetValue(name, out m)) s_Materials[name] = m = new PhysicMaterial(name);
            return m;
        }

        internal static readonly string[] Texts = { "<Overheal>", "Overheal!" };
    }
}
