/*
 * Highlight states for a word: none, a valid destination, or invalid letters.
 */
using UnityEngine;

// ----------------------------------------------------------------------

public enum WordfitWordHighlightType {
	NOT_HIGHLIGHTED,
	OK_VALID_DESTINATION,
	INVALID_LETTERS
}
