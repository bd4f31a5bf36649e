/*
 * Picks the localization language from the device language, falling back to English when no locale
 * exists for it, and logs the choice. It then points the reference atlas loaded from Resources at
 * the atlas for the device locale, throwing UnityException if that atlas is missing.
 */
using UnityEngine;

public class LocalizationController : Singleton<LocalizationController> {

	public void init() {
		if(LocaleUtils.Instance.LocaleExists(Application.systemLanguage)) {
			Localization.language = Application.systemLanguage.ToString();
		} else {
			Localization.language = SystemLanguage.English.ToString();
		}

		SolitaireLog.Log(LocaleUtils.Instance.LocaleExists(Application.systemLanguage));
		SolitaireLog.Log(Localization.language);
		SolitaireLog.Log(Application.systemLanguage.ToString());

		GameObject atlasObj = Resources.Load("Locale/LocalizedReferenceAtlas") as GameObject;
		UIAtlas replaceAtlas = atlasObj.GetComponent<UIAtlas>();
		
		GameObject localizedAtlas = Resources.Load("Locale/" + LocaleUtils.Instance.GetLocale(Application.systemLanguage) + "/solitaire_localization", typeof(GameObject)) as GameObject;
		if(localizedAtlas == null) {
			throw new UnityException();
		}
		replaceAtlas.replacement = localizedAtlas.GetComponent<UIAtlas>();
		
	}
}
