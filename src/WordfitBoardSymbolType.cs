/*
 * Lists the symbol categories a board can use, and turns a stored member name back into its enum
 * value.
 */
using UnityEngine;

// ----------------------------------------------------------------------

public enum WordfitBoardSymbolType {
	LETTER,
	NUMBER,
	FOOD_AND_DRINK,
	SPORT_AND_PROFESSIONS,
	MUSICAL_INSTRUMENT,
	FLAG,
	ANIMALS,
	VEHICLE,
	TOOL,
	SOCIAL_APP,
	VIDEO_GAME
}

// ----------------------------------------------------------------------

static class WordfitBoardSymbolTypeMethods {

	public static WordfitBoardSymbolType GetTypeFromCode(string elemString) {
		// Enum.Parse matches the member name exactly, so "letter" or unknown text throws; a
		// numeric string such as "0" is also accepted.
		return (WordfitBoardSymbolType) System.Enum.Parse(typeof(WordfitBoardSymbolType), elemString);
	}

}
