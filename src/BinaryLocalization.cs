/*
 * Serializable localization table that holds the supported languages and a list of entries, each
 * pairing a string ID with its localized texts.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BinaryLocalization
{
    [System.Serializable]
    public class LocalizationEntry
    {
        public string ID;
        public List<string> Localized;
    }

    //Language System
    public List<SystemLanguage> Languages = new List<SystemLanguage>();
    public List<LocalizationEntry> LocalizationDictionary = new List<LocalizationEntry>();
}
