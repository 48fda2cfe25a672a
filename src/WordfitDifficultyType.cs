/*
 * Difficulty levels, with a helper that parses a stored member name back into a level.
 */
using UnityEngine;

// ----------------------------------------------------------------------

public enum WordfitDifficultyType {
	EASY,
	MEDIUM,
	HARD,
	INSANE
}

// ----------------------------------------------------------------------

static class WordfitDifficultyTypeMethods {

	public static WordfitDifficultyType GetTypeFromCode(string elemString) {
		// Parsing matches the exact member name, and unknown text throws.
		return (WordfitDifficultyType) System.Enum.Parse(typeof(WordfitDifficultyType), elemString);
	}

}
