/*
 * Holds one language's key-to-text table, filled through AddWord, and answers GetWord lookups,
 * falling back to Localization's default language when a key is missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Language
{
	public enum eLanguage
	{
		USA,
		French,
		Italian,
		German,
		Spanish,
		Portugal,
		Russian,
		Korean,
		Chinese,
		Japanese,
		Hungarian,
		British,
		India,
		Thai,
		Vietnamese,
		MAX
	}

	public eLanguage language;

	public bool Enabled;

	[NonSerialized]
	public Dictionary<string, string> dict_fast = new Dictionary<string, string>();

	public string GetWord(string key)
	{
		if (key != null && dict_fast.ContainsKey(key))
		{
			if (language != Localization.Instance.defaultLanguageId)
			{
				return string.Empty + dict_fast[key].Replace("\\n", "\n");
			}
			// The sheet's literal backslash-n pairs
			// become real line breaks here.
			return string.Empty + dict_fast[key].Replace("\\n", "\n");
		}
		// For a missing key, a non-default language asks the default language, and the default
		// language itself answers with an empty string.
		if (language != Localization.Instance.defaultLanguageId)
		{
			return Localization.Instance.defaultLanguage.GetWord(key);
		}
		return string.Empty;
	}

	public void AddWord(string key, string value)
	{
		// A repeated key overwrites the earlier value, so the later row wins.
		if (dict_fast.ContainsKey(key))
		{
			dict_fast[key] = value;
		}
		else
		{
			dict_fast.Add(key, value);
		}
	}
}
