using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Writes the game's data files under src/Resources/BinaryData with the game's own BinarySerializer, in their
    /// plainest working form (`Host --make-data`). The files ship in the repository; this is how they were made.
    /// </summary>
    public static class DataFiles
    {
        public static void WriteAll()
        {
            BinarySerializer.SerializeToResources(Localization(), "Localization");
            WeaponPrefabs.WriteData();
            ScriptScene.WriteData();
            ToolScene.WriteData();
        }

        /// <summary>English texts for every localization ID the scripts and the scenes use.</summary>
        public static BinaryLocalization Localization()
        {
            var data = new BinaryLocalization();
            data.Languages.Add(SystemLanguage.English);
            var pairs = new List<string[]> { MenuScene.Texts, ShopScene.Texts, Levels.Texts, LevelScenes.Texts, WeaponPrefabs.Texts, EnemyPrefabs.Texts, ScriptScene.Texts, ToolScene.Texts };
            foreach (var texts in pairs)
                for (int i = 0; i + 1 < texts.Length; i += 2)
                    if (!data.LocalizationDictionary.Any(e => e.ID == texts[i]))
                        data.LocalizationDictionary.Add(new BinaryLocalization.LocalizationEntry { ID = texts[i], Localized = new List<string> { texts[i + 1] } });
            return data;
        }
    }
}
