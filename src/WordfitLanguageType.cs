/*
 * Selectable languages; the board screen uses EN for every play mode other than WORDS.
 */
using UnityEngine;

// ----------------------------------------------------------------------

public enum WordfitLanguageType {
	EN,
	ES,
	PT,
	FR
}
