using UnityEngine;

namespace Host
{
    /// <summary>Level scripts and the objects their steps name in the level scenes (issue #9).</summary>
    public static class ScriptScene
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
