/*
 * Loads a tab-separated text asset into per-language word tables and answers lookups for whichever
 * language is current. The Instance getter finds or creates the single object, keeps it across
 * scene loads and runs SetAutomatic. SetAutomatic fills the tables, picks a language from
 * PlayerPrefs or the device language, moves on to an enabled one if needed, and sets
 * defaultLanguage for fallbacks. Fonts and font materials are cached in static fields per slot
 * until ResetFont clears them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	private static Localization _instance = null;

	public string tsvLink = string.Empty;

	public string layerName;

	public TextAsset sourceCSV;

	/// <summary>
	/// When GetLanguage creates a table, it marks only the table for this id as Enabled.
	/// </summary>
	public Language.eLanguage defaultLanguageId;

	public Language defaultLanguage;

	private Language.eLanguage currentLanguageId;

	private Language currentLanguage;

	/// <summary>
	/// GetLanguage builds this list at run time, one entry per language id asked for; because it is
	/// not serialized, it starts empty each session.
	/// </summary>
	[NonSerialized]
	public List<Language> languages = new List<Language>();

	/// <summary>
	/// These caches are static, so GetFont and GetMaterial share them across all instances; null
	/// means the asset loads on the next request.
	/// </summary>
	private static Font general_font;

	private static Font general_font_2;

	private static Material general_material;

	private static Material general_material2;

	public static Localization Instance
	{
		get
		{
			if (_instance == null)
			{
				// An object already in the scene is used first; otherwise the Localization prefab
				// is cloned from Resources.
				_instance = UnityEngine.Object.FindObjectOfType<Localization>();
				if (_instance == null)
				{
					_instance = UnityEngine.Object.Instantiate(Resources.Load<Localization>("Localization"));
				}
				// _instance is assigned before SetAutomatic runs, so the Instance checks inside
				// LoadTSV see it and do not start this setup again.
				_instance.SetAutomatic();
				// Both the component and its GameObject survive scene changes, so the tables are
				// loaded only once.
				UnityEngine.Object.DontDestroyOnLoad(_instance);
				UnityEngine.Object.DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	/// <summary>
	/// Each row is split on tabs: cell 0 is the key and cell 3 is the English text, or cell 2 when
	/// cell 3 is missing or empty. Cells 4 to 15 are German, Spanish, Italian, French, Russian,
	/// Portugal, Thai, Vietnamese, Korean, Japanese, Chinese and Hungarian. With clear set to
	/// false, rows are merged over the existing tables.
	/// </summary>
	public void LoadTSV(TextAsset txt, bool clear = true)
	{
		if (Instance == null)
		{
			return;
		}
		// Emptying the tables first stops keys dropped from the sheet from lingering; GetLanguage
		// creates any table that is not present yet.
		if (clear)
		{
			GetLanguage(Language.eLanguage.USA).dict_fast.Clear();
			GetLanguage(Language.eLanguage.French).dict_fast.Clear();
			GetLanguage(Language.eLanguage.Italian).dict_fast.Clear();
			GetLanguage(Language.eLanguage.German).dict_fast.Clear();
			GetLanguage(Language.eLanguage.Spanish).dict_fast.Clear();
			GetLanguage(Language.eLanguage.Portugal).dict_fast.Clear();
			GetLanguage(Language.eLanguage.Russian).dict_fast.Clear();
			GetLanguage(Language.eLanguage.Korean).dict_fast.Clear();
			GetLanguage(Language.eLanguage.Chinese).dict_fast.Clear();
			GetLanguage(Language.eLanguage.Japanese).dict_fast.Clear();
			GetLanguage(Language.eLanguage.Hungarian).dict_fast.Clear();
			GetLanguage(Language.eLanguage.Vietnamese).dict_fast.Clear();
			GetLanguage(Language.eLanguage.Thai).dict_fast.Clear();
		}
		string[] rows = txt.text.Split(new char[1]
		{
			"\n"[0]
		});
		foreach (string row in rows)
		{
			string[] cells = row.Split('\t');
			// Rows with an empty key, such as a blank trailing line, are skipped.
			if (cells[0] == null || !(cells[0] != string.Empty))
			{
				continue;
			}
			char[] trimChars = new char[1]
			{
				'"'
			};
			// Surrounding double quotes are stripped. For example, the row HELLO, empty, "Hi" has
			// no cell 3, so English gets Hi from cell 2.
			if (cells.Length > 3 && cells[3].Trim(trimChars) != string.Empty)
			{
				GetLanguage(Language.eLanguage.USA).AddWord(cells[0], cells[3].Trim(trimChars));
			}
			else if (cells.Length > 2)
			{
				GetLanguage(Language.eLanguage.USA).AddWord(cells[0], cells[2].Trim(trimChars));
			}
			// Translation cells are also trimmed of whitespace. An empty cell adds nothing, so
			// that key falls back to the default language later.
			if (cells.Length > 4 && cells[4].Trim(trimChars) != string.Empty)
			{
				GetLanguage(Language.eLanguage.German).AddWord(cells[0], cells[4].Trim(trimChars).Trim());
			}
			if (cells.Length > 5 && cells[5].Trim(trimChars) != string.Empty)
			{
				GetLanguage(Language.eLanguage.Spanish).AddWord(cells[0], cells[5].Trim(trimChars).Trim());
			}
			if (cells.Length > 6 && cells[6].Trim(trimChars) != string.Empty)
			{
				GetLanguage(Language.eLanguage.Italian).AddWord(cells[0], cells[6].Trim(trimChars).Trim());
			}
			if (cells.Length > 7 && cells[7].Trim(trimChars) != string.Empty)
			{
				GetLanguage(Language.eLanguage.French).AddWord(cells[0], cells[7].Trim(trimChars).Trim());
			}
			if (cells.Length > 8 && cells[8].Trim(trimChars) != string.Empty)
			{
				GetLanguage(Language.eLanguage.Russian).AddWord(cells[0], cells[8].Trim(trimChars).Trim());
			}
			if (cells.Length > 9 && cells[9].Trim(trimChars) != string.Empty)
			{
				GetLanguage(Language.eLanguage.Portugal).AddWord(cells[0], cells[9].Trim(trimChars).Trim());
			}
			if (cells.Length > 10 && cells[10].Trim(trimChars) != string.Empty)
			{
				GetLanguage(Language.eLanguage.Thai).AddWord(cells[0], cells[10].Trim(trimChars).Trim());
			}
			if (cells.Length > 11 && cells[11].Trim(trimChars) != string.Empty)
			{
				GetLanguage(Language.eLanguage.Vietnamese).AddWord(cells[0], cells[11].Trim(trimChars).Trim());
			}
			if (cells.Length > 12 && cells[12].Trim(trimChars) != string.Empty)
			{
				GetLanguage(Language.eLanguage.Korean).AddWord(cells[0], cells[12].Trim(trimChars).Trim());
			}
			if (cells.Length > 13 && cells[13].Trim(trimChars) != string.Empty)
			{
				GetLanguage(Language.eLanguage.Japanese).AddWord(cells[0], cells[13].Trim(trimChars).Trim());
			}
			if (cells.Length > 14 && cells[14].Trim(trimChars) != string.Empty)
			{
				GetLanguage(Language.eLanguage.Chinese).AddWord(cells[0], cells[14].Trim(trimChars).Trim());
			}
			if (cells.Length > 15 && cells[15].Trim(trimChars) != string.Empty)
			{
				GetLanguage(Language.eLanguage.Hungarian).AddWord(cells[0], cells[15].Trim(trimChars).Trim());
			}
		}
	}

	public void SetAutomatic()
	{
		LoadTSV(sourceCSV);
		// The PlayerPrefs key Lang holds the chosen enum value as an int; -1 means nothing has
		// been saved yet.
		int languageId = PlayerPrefs.GetInt("Lang", -1);
		if (languageId == -1)
		{
			// The device language maps onto the enum's numeric order, for example Thai to 13 and
			// Vietnamese to 14. British and India are never picked here, and any unlisted language
			// becomes USA (0).
			switch (Application.systemLanguage)
			{
			case SystemLanguage.English:
				languageId = 0;
				break;
			case SystemLanguage.French:
				languageId = 1;
				break;
			case SystemLanguage.Italian:
				languageId = 2;
				break;
			case SystemLanguage.German:
				languageId = 3;
				break;
			case SystemLanguage.Spanish:
				languageId = 4;
				break;
			case SystemLanguage.Portuguese:
				languageId = 5;
				break;
			case SystemLanguage.Russian:
				languageId = 6;
				break;
			case SystemLanguage.Korean:
				languageId = 7;
				break;
			case SystemLanguage.Chinese:
			case SystemLanguage.ChineseSimplified:
			case SystemLanguage.ChineseTraditional:
				languageId = 8;
				break;
			case SystemLanguage.Japanese:
				languageId = 9;
				break;
			case SystemLanguage.Hungarian:
				languageId = 10;
				break;
			case SystemLanguage.Thai:
				languageId = 13;
				break;
			case SystemLanguage.Vietnamese:
				languageId = 14;
				break;
			default:
				languageId = 0;
				break;
			}
		}
		Debug.Log("Lang1 = " + (Language.eLanguage)languageId);
		if (!GetLanguage((Language.eLanguage)languageId).Enabled)
		{
			// Restarting at -1 makes ChangeNextLanguage's first step, (-1 + 1) % 15, try USA (0)
			// and then walk forward to the first enabled language.
			currentLanguageId = (Language.eLanguage)(-1);
			ChangeNextLanguage();
			languageId = (int)currentLanguageId;
		}
		Debug.Log("Lang2 = " + (Language.eLanguage)languageId);
		PlayerPrefs.SetInt("Lang", languageId);
		SetLanguage((Language.eLanguage)languageId);
		// GetWord's fallback reads this field, so it is pointed at the live table held in
		// languages.
		defaultLanguage = GetLanguage(defaultLanguageId);
	}

	public Language.eLanguage CurrentLanguageId
	{
		get
		{
			return currentLanguageId;
		}
		set
		{
			currentLanguageId = value;
		}
	}

	/// <summary>
	/// The id is also saved to PlayerPrefs so a manual choice survives restarts; the cached fonts
	/// are left untouched.
	/// </summary>
	public void SetLanguage(Language.eLanguage language)
	{
		currentLanguageId = language;
		currentLanguage = GetLanguage(currentLanguageId);
		PlayerPrefs.SetInt("Lang", (int)currentLanguageId);
	}

	/// <summary>
	/// Searches the languages list in order. An unknown id gets a new empty table that is added to
	/// the list, so repeated calls return the same object and the result is never null.
	/// </summary>
	private Language GetLanguage(Language.eLanguage langId)
	{
		foreach (Language language in languages)
		{
			if (language.language == langId)
			{
				return language;
			}
		}
		Language language2 = new Language();
		language2.dict_fast = new Dictionary<string, string>();
		language2.language = langId;
		language2.Enabled = langId == defaultLanguageId;
		languages.Add(language2);
		return language2;
	}

	public void ChangeNextLanguage()
	{
		do
		{
			// Steps through ids 0 to 14 and wraps with % 15, for example from Vietnamese (14) back
			// to USA (0), stopping at the first enabled language.
			currentLanguageId = (Language.eLanguage)((int)(currentLanguageId + 1) % 15);
		}
		while (!GetLanguage(currentLanguageId).Enabled);
		// The font caches are cleared before the switch so the next GetFont loads the set for the
		// new language.
		ResetFont();
		SetLanguage(currentLanguageId);
	}

	/// <summary>
	/// Looks the key up in the current language. An unknown key gives the default language's text
	/// or an empty string, and the empty-string prefix turns a null result into empty.
	/// </summary>
	public static string Localize(string key)
	{
		if (Instance == null)
		{
			return "N/A";
		}
		return string.Empty + Instance.currentLanguage.GetWord(key);
	}

	/// <summary>
	/// The localized text serves as the format pattern; for example, the value "{0} km" with the
	/// argument 5 gives "5 km".
	/// </summary>
	public static string LocalizeFormatted(string key, params object[] args)
	{
		return string.Format(Localize(key), args);
	}

	/// <summary>
	/// Only the static caches are cleared; the next GetFont or GetMaterial call reloads the assets
	/// from Resources.
	/// </summary>
	public static void ResetFont()
	{
		general_font = null;
		general_font_2 = null;
		general_material = null;
		general_material2 = null;
	}

	/// <summary>
	/// Each slot loads at most once until ResetFont is called. Chinese uses font_chinese for both
	/// slots; every other language uses font_general for Font1 and font_general_2 for Font2. The
	/// cached font is returned whatever language was current when it loaded.
	/// </summary>
	public static Font GetFont(eFont index = eFont.Font1)
	{
		if (Instance == null)
		{
			if (index == eFont.Font1 && general_font == null)
			{
				general_font = Resources.Load<Font>("font_general");
			}
			if (index == eFont.Font2 && general_font_2 == null)
			{
				general_font_2 = Resources.Load<Font>("font_general_2");
			}
		}
		else
		{
			switch (Instance.currentLanguageId)
			{
			case Language.eLanguage.Russian:
				if (index == eFont.Font1 && general_font == null)
				{
					general_font = Resources.Load<Font>("font_general");
				}
				if (index == eFont.Font2 && general_font_2 == null)
				{
					general_font_2 = Resources.Load<Font>("font_general_2");
				}
				break;
			case Language.eLanguage.Korean:
				if (index == eFont.Font1 && general_font == null)
				{
					general_font = Resources.Load<Font>("font_general");
				}
				if (index == eFont.Font2 && general_font_2 == null)
				{
					general_font_2 = Resources.Load<Font>("font_general_2");
				}
				break;
			case Language.eLanguage.Chinese:
				if (index == eFont.Font1 && general_font == null)
				{
					general_font = Resources.Load<Font>("font_chinese");
				}
				if (index == eFont.Font2 && general_font_2 == null)
				{
					general_font_2 = Resources.Load<Font>("font_chinese");
				}
				break;
			case Language.eLanguage.Japanese:
				if (index == eFont.Font1 && general_font == null)
				{
					general_font = Resources.Load<Font>("font_general");
				}
				if (index == eFont.Font2 && general_font_2 == null)
				{
					general_font_2 = Resources.Load<Font>("font_general_2");
				}
				break;
			case Language.eLanguage.Hungarian:
				if (index == eFont.Font1 && general_font == null)
				{
					general_font = Resources.Load<Font>("font_general");
				}
				if (index == eFont.Font2 && general_font_2 == null)
				{
					general_font_2 = Resources.Load<Font>("font_general_2");
				}
				break;
			default:
				if (index == eFont.Font1 && general_font == null)
				{
					general_font = Resources.Load<Font>("font_general");
				}
				if (index == eFont.Font2 && general_font_2 == null)
				{
					general_font_2 = Resources.Load<Font>("font_general_2");
				}
				break;
			}
		}
		return index == eFont.Font1 ? general_font : general_font_2;
	}

	/// <summary>
	/// Works like GetFont, but with the matching _m materials cached in their own slots.
	/// </summary>
	public static Material GetMaterial(eFont font = eFont.Font1)
	{
		if (Instance == null)
		{
			if (font == eFont.Font1 && general_material == null)
			{
				general_material = Resources.Load<Material>("font_general_m");
			}
			if (font == eFont.Font2 && general_material2 == null)
			{
				general_material2 = Resources.Load<Material>("font_general_2_m");
			}
		}
		else
		{
			switch (Instance.currentLanguageId)
			{
			case Language.eLanguage.Russian:
				if (font == eFont.Font1 && general_material == null)
				{
					general_material = Resources.Load<Material>("font_general_m");
				}
				if (font == eFont.Font2 && general_material2 == null)
				{
					general_material2 = Resources.Load<Material>("font_general_2_m");
				}
				break;
			case Language.eLanguage.Korean:
				if (font == eFont.Font1 && general_material == null)
				{
					general_material = Resources.Load<Material>("font_general_m");
				}
				if (font == eFont.Font2 && general_material2 == null)
				{
					general_material2 = Resources.Load<Material>("font_general_2_m");
				}
				break;
			case Language.eLanguage.Chinese:
				if (font == eFont.Font1 && general_material == null)
				{
					general_material = Resources.Load<Material>("font_chinese_m");
				}
				if (font == eFont.Font2 && general_material2 == null)
				{
					general_material2 = Resources.Load<Material>("font_chinese_m");
				}
				break;
			case Language.eLanguage.Japanese:
				if (font == eFont.Font1 && general_material == null)
				{
					general_material = Resources.Load<Material>("font_general_m");
				}
				if (font == eFont.Font2 && general_material2 == null)
				{
					general_material2 = Resources.Load<Material>("font_general_2_m");
				}
				break;
			case Language.eLanguage.Hungarian:
				if (font == eFont.Font1 && general_material == null)
				{
					general_material = Resources.Load<Material>("font_general_m");
				}
				if (font == eFont.Font2 && general_material2 == null)
				{
					general_material2 = Resources.Load<Material>("font_general_2_m");
				}
				break;
			default:
				if (font == eFont.Font1 && general_material == null)
				{
					general_material = Resources.Load<Material>("font_general_m");
				}
				if (font == eFont.Font2 && general_material2 == null)
				{
					general_material2 = Resources.Load<Material>("font_general_2_m");
				}
				break;
			}
		}
		return font == eFont.Font1 ? general_material : general_material2;
	}

	/// <summary>
	/// Gets the display name through LANG_ keys; ids without a case here, such as Thai, Vietnamese,
	/// British and India, give an empty string.
	/// </summary>
	public static string GetLangName(Language.eLanguage langId)
	{
		switch (langId)
		{
		case Language.eLanguage.USA:
			return Localize("LANG_english");
		case Language.eLanguage.French:
			return Localize("LANG_french");
		case Language.eLanguage.Italian:
			return Localize("LANG_italian");
		case Language.eLanguage.German:
			return Localize("LANG_german");
		case Language.eLanguage.Spanish:
			return Localize("LANG_spanish");
		case Language.eLanguage.Portugal:
			return Localize("LANG_portugal");
		case Language.eLanguage.Russian:
			return Localize("LANG_russian");
		case Language.eLanguage.Japanese:
			return Localize("LANG_japanese");
		case Language.eLanguage.Korean:
			return Localize("LANG_korean");
		case Language.eLanguage.Chinese:
			return Localize("LANG_chinese");
		case Language.eLanguage.Hungarian:
			return Localize("LANG_hungarian");
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Unit labels are fixed strings and are not localized; because UseImperialSystem returns
	/// false, these give km and km/h.
	/// </summary>
	public static string GetMetricSystemDistance()
	{
		if (UseImperialSystem())
		{
			return "miles";
		}
		return "km";
	}

	public static string GetMetricSystemSpeed()
	{
		if (UseImperialSystem())
		{
			return "mph";
		}
		return "km/h";
	}

	public static bool UseImperialSystem()
	{
		return false;
	}
}
