using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The locale ("en") and country ("US") of each language that Localization.csv holds. A language
/// without a locale gets English's, so a path built from it always names a shipped resource.
/// </summary>
public class LocaleUtils
{
	public static readonly LocaleUtils Instance = new LocaleUtils();

	private Dictionary<SystemLanguage, string[]> _locales = new Dictionary<SystemLanguage, string[]>
	{
		{ SystemLanguage.English, new string[] { "en", "US" } },
		{ SystemLanguage.Spanish, new string[] { "es", "ES" } },
	};

	public bool LocaleExists(SystemLanguage language)
	{
		return _locales.ContainsKey(language);
	}

	public string GetLocale(SystemLanguage language)
	{
		return Find(language)[0];
	}

	public string GetCountry(SystemLanguage language)
	{
		return Find(language)[1];
	}

	private string[] Find(SystemLanguage language)
	{
		string[] locale;
		return _locales.TryGetValue(language, out locale) ? locale : _locales[SystemLanguage.English];
	}
}
