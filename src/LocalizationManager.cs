/*
 * Looks up strings by ID in data lazily deserialized from the Localization resource. It picks the
 * entry for the system language and falls back to English.
 */
using UnityEngine;

public class LocalizationManager : Singleton<LocalizationManager>
{
	[HideInInspector]
	public BinaryLocalization LocalizationData;
	public SystemLanguage	LanduageOverride;

	void	InitOnAwake()
	{

		LocalizationData = BinarySerializer.DeserializeResources ("Localization", false) as BinaryLocalization;
	}

	public string Localize(string ID)
	{
		if (LocalizationData==null) {
			InitOnAwake();
		}
		
		// A missing ID returns "Not Localized" before any language check.
		var entry = LocalizationData.LocalizationDictionary.Find (   query => query.ID == ID);
		var index = GetLanguage ();
		if (entry==null) {
			return "Not Localized";
		}
		// The index into Languages also indexes entry.Localized. If the system language is
		// unlisted or the entry is too short, the English index is used instead.
		if (index == -1 || index >= entry.Localized.Count) {
			index = LocalizationData.Languages.FindIndex (query => query == SystemLanguage.English);
		}
		// "Language Error" is returned when English is also missing or out of range for this
		// entry.
		if ((index == -1)||index >= entry.Localized.Count) {
			return "Language Error";
		}
		
		return entry.Localized[index];
	}

	public bool	HasLocalization(string ID)
	{
		if (LocalizationData==null) {
			InitOnAwake();
		}

		return !(LocalizationData.LocalizationDictionary.FindIndex(query => query.ID== ID) == -1);
	}

	public int GetLanguage()
	{
		var CurrentLanguage = Application.systemLanguage;
		
		// Returns -1 when the system language is not listed.
		return LocalizationData.Languages.FindIndex (query => query == CurrentLanguage);
	}
}
