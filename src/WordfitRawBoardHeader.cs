using UnityEngine;

/// <summary>
/// One line of a boardheader file: the board's key, its size in lines and columns, its word count
/// and its symbol set.
/// </summary>
public class WordfitRawBoardHeader {

	public WordfitDifficultyType boardDiff;
	public WordfitPlayModeType playMode;
	public WordfitLanguageType langType;
	public int boardNum;
	public int numLines;
	public int numCols;
	public int numWords;
	public WordfitBoardSymbolType symbolType;

	public WordfitRawBoardHeader(WordfitDifficultyType boardDiff, WordfitPlayModeType playMode, WordfitLanguageType langType, int boardNum, int numLines, int numCols, int numWords, WordfitBoardSymbolType symbolType) {
		this.boardDiff = boardDiff;
		this.playMode = playMode;
		this.langType = langType;
		this.boardNum = boardNum;
		this.numLines = numLines;
		this.numCols = numCols;
		this.numWords = numWords;
		this.symbolType = symbolType;
	}

	// ----------

	/// <summary>
	/// Example: "EASY;WORDS;EN;12;9;9;14;LETTER", as WordfitSaveLoadManager.ReadBoardHeader reads it.
	/// </summary>
	public string GetLine() {
		return WordfitSaveLoadManager.BuildStaticBoardKey(boardNum, boardDiff, playMode, langType)
			+ numLines + ";" + numCols + ";" + numWords + ";" + symbolType.ToString();
	}
}
