/*
 * Kind of content on a board; only WORDS depends on the selected language.
 */
using UnityEngine;

// ----------------------------------------------------------------------

public enum WordfitPlayModeType {
	WORDS,
	NUMBERS,
	SYMBOLS
}
