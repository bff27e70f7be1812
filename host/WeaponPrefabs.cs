using UnityEngine;

namespace Host
{
    /// <summary>Weapon prefabs under Resources "Weapons", effects under "Effects", projectiles, and the Weapons data rows (issues #6, #8).</summary>
    public static class WeaponPrefabs
    {
        /// <summary>Registers this part's scenes and assets (once per process).</summary>
        public static void Register()
        {
        }

        /// <summary>Adds this part's objects to a level scene while it is built.</summary>
        public static void AddTo(string scene)
        {
        }

        /// <summary>Writes this part's data files (Host --make-data).</summary>
        public static void WriteData()
        {
        }

        internal static readonly string[] Texts = { };
    }
}
