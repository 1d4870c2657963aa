/*
 * Chooses the localisation language from the system language, using English when it is Unknown. It
 * uses one Chinese font for both styles or separate fonts otherwise, and forwards keys to
 * Localization.Localize.
 */
using UnityEngine;
using System;

public class LocalisedString : MonoBehaviour
{
	public static UIFont heavyFont;
	public UIFont BuzzsawAOE;
	public UIFont Futura;
	public UIFont LantingheiSC;
	public static UIFont lightFont = null;
	
	void Awake() {
		Localization.instance.startingLanguage = "English";
		string currentLanguage = Application.systemLanguage.ToString();
		if (currentLanguage.Equals("Unknown")) {
				currentLanguage = "English";
		}
		Localization.instance.currentLanguage = currentLanguage;
		if (currentLanguage.Equals("Chinese")) {
			heavyFont = LantingheiSC;
			lightFont = LantingheiSC;
		} else {     
			lightFont = Futura;
			heavyFont = BuzzsawAOE;   
		}
	}
	
	public static string loc(string stringToLocalise) {
		return Localization.Localize(stringToLocalise);
	}
}
