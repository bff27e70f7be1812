using UnityEngine;

namespace Host
{
    /// <summary>
    /// The pooled effects under Resources "Effects", named "name_size_scale" as Pools.Effects parses them. EffectManager
    /// takes the first pool whose name contains a physic material's name, so each name below is no part of another.
    /// </summary>
    public static class Effects
    {
        /// <summary>
        /// Particle effects: Muzzle (guns' muzzle flash); bullet hits by surface material (Concrete, Wood, Metal, Dirt,
        /// Glass, and Flesh for zombie parts, which the blades, arrows and grenades also show on a hit); the zombie's
        /// Gore (a part blown off), Stump, HeadBlow and FireSparks (death); the grenade's Explosion and Scorch decal.
        /// Then the projectiles: the hand grenade, the launcher's grenade and the bow's arrow.
        /// </summary>
        internal static void Register()
        {
            using (StandIn.AssetScope())
            {
                foreach (var name in new[] { "Muzzle_10_1", "Concrete_10_1", "Wood_10_1", "Metal_10_1", "Dirt_10_1", "Glass_5_1", "Flesh_20_1",
                    "Gore_5_1", "Stump_5_1", "HeadBlow_5_1", "FireSparks_5_1", "Explosion_3_1", "Scorch_6_1" })
                    Add(new GameObject(name, typeof(ParticleSystem), typeof(EffectController)));
                Add(Thrown("HandGrenade_3_1", global::Grenade._ExplosionType.OnDestroy, 50f, 5f));
                Add(Thrown("LauncherGrenade_3_1", global::Grenade._ExplosionType.OnCollide, 200f, 4f));
                var arrow = Projectile<Arrow>("Arrow_10_1", new Vector3(0.05f, 0.05f, 0.6f));
                arrow.HitEffect = WeaponPrefabs.Material("Flesh");
                Add(arrow.gameObject);
            }
        }

        static void Add(GameObject go) { StandIn.RegisterResource("Effects/" + go.name, go); }

        /// <summary>A thrown or launched grenade: saved inactive, as one that explodes when disabled must be.</summary>
        static GameObject Thrown(string name, global::Grenade._ExplosionType type, float force, float radius)
        {
            var g = Projectile<global::Grenade>(name, new Vector3(0.08f, 0.08f, 0.08f));
            g.ExplosionType = type;
            g.Force = force;
            g.ExplosionRadius = radius;
            g.Explosion = WeaponPrefabs.Material("Explosion");
            g.ExplosionHole = WeaponPrefabs.Material("Scorch");
            g.HitEffect = WeaponPrefabs.Material("Flesh");
            g.gameObject.AddComponent<AudioSource>().clip = Assets.Clip(name + "_Bounce", 0.3f);
            return g.gameObject;
        }

        /// <summary>An inactive body of 0.1 kg with a box collider, carrying the given script.</summary>
        static T Projectile<T>(string name, Vector3 size) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.AddComponent<Rigidbody>().mass = 0.1f;
            go.AddComponent<BoxCollider>().size = size;
            return go.AddComponent<T>();
        }
    }
}
