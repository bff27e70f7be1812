using UnityEngine;

namespace Host
{
    /// <summary>Zombie prefabs under Resources "New2" and the zombie objects of the level scenes (issue #7).</summary>
    public static class EnemyPrefabs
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
