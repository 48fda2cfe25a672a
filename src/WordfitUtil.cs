/*
 * Static string helpers: a minutes:seconds timer format and accent stripping.
 */
using UnityEngine;
using System;
using System.Text;	// StringBuilder
using System.Globalization;	// CharUnicodeInfo

public class WordfitUtil {
	
	public static string FormatMinutesSecondsString(int timeSeconds) {
		// Minutes wrap at 60, so hours are dropped: 3725 seconds gives 02:05.
		int numMinutes = (timeSeconds / 60) % 60;
		int numSeconds = timeSeconds % 60;

		string numMinutesString = "00" + numMinutes;
		// Prefixing "00" and keeping the last two characters pads the number to two digits.
		numMinutesString = numMinutesString.Substring(numMinutesString.Length - 2, 2);

		string numSecondsString = "00" + numSeconds;
		numSecondsString = numSecondsString.Substring(numSecondsString.Length - 2, 2);

		return numMinutesString + ":" + numSecondsString;
	}

	// ----------

	public static string RemoveAccentsDiacritics(string text) {
		// FormD splits letters such as ç or ã into a base letter plus a combining mark. The loop
		// drops the NonSpacingMark parts and FormC recomposes what is left, so "ação" becomes
		// "acao".
		String normalizedString = text.Normalize(NormalizationForm.FormD);
		StringBuilder stringBuilder = new StringBuilder();

		foreach (char c in normalizedString) {
			UnicodeCategory refCategory = CharUnicodeInfo.GetUnicodeCategory(c);
			if (refCategory != UnicodeCategory.NonSpacingMark) {	// Removes diacritics/accents
				stringBuilder.Append(c);
			}
		}

		return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
	}
}
