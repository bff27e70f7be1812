/*
 * Builds the menu's level list: Dictionary returns a new list on each call, and Level fills each
 * entry and loads its data file from Resources "BinaryData/" plus the scene name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The game's level list, as Levels_Manager's LevelDictionary holds it in the menu scene: two story levels, an
    /// arena, and a level announced but locked.
    /// </summary>
    public static class Levels
    {
        public static List<Levels_Manager.Level> Dictionary()
        {
            // Story levels chain by ID: each names the one before as UnlockID and the one after as
            // NextLevelID; empty strings mean none.
            return new List<Levels_Manager.Level>
            {
                Level("L1", "<Lab>", "Lab", false, "", false, "L2"),
                Level("L2", "<Street>", "Street", false, "L1", false, "L3"),
                Level("A1", "<Yard>", "Yard", true, "", false, ""),
                Level("L3", "<ComingSoon>", "", false, "L2", true, ""),
            };
        }

        static Levels_Manager.Level Level(string id, string name, string scene, bool arena, string unlock, bool locked, string next)
        {
            // A level with no scene, such as "L3", gets no data asset; "Lab" loads
            // "BinaryData/Lab".
            return new Levels_Manager.Level
            {
                ID = id, Name = name, SceneName = scene, isArena = arena, UnlockID = unlock, Locked = locked, NextLevelID = next,
                Icon = null,
                BinaryGameDatAsset = scene.Length > 0 ? Resources.Load<TextAsset>("BinaryData/" + scene) : null,
            };
        }

        /// <summary>
        /// Pairs of key and shown text, key first.
        /// </summary>
        internal static readonly string[] Texts =
        {
            "<Lab>", "The Lab", "<Street>", "The Street", "<Yard>", "The Yard", "<ComingSoon>", "Coming soon",
        };
    }
}
