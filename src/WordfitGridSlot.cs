using UnityEngine;

/// <summary>
/// A slot of the match's grid: where a word of the board lies, and its hint letter (-1 for none).
/// </summary>
public class WordfitGridSlot {

	public readonly int startLine;
	public readonly int startCol;
	public readonly bool isHoriz;
	public readonly int hintIndex;
	public readonly int wordSize;

	public WordfitGridSlot(int startLine, int startCol, string wordText, bool isHoriz, int hintIndex) {
		this.startLine = startLine;
		this.startCol = startCol;
		this.isHoriz = isHoriz;
		this.hintIndex = hintIndex;
		this.wordSize = wordText.Length;
	}
}
