/*
 * Word placement on a grid: start line and column, direction, length and the word's text.
 */
using UnityEngine;

// ----------------------------------------------------------------------

public interface WordfitPlacementInterface {
	int startLine { get; set; }
	int startCol { get; set; }
	bool isHoriz { get; set; }
	int wordSize { get; set; }
	string wordText { get; set; }
}
