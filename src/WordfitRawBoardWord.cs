using UnityEngine;

/// <summary>
/// One line of a boardwords file: a word of a board and where it lies on the grid. The generator
/// handles it through WordfitPlacementInterface, as it handles its possible slots.
/// </summary>
public class WordfitRawBoardWord : WordfitPlacementInterface {

	public WordfitDifficultyType boardDiff;
	public WordfitPlayModeType playMode;
	public WordfitLanguageType langType;
	public int boardNum;
	public int wordId;
	/// <summary>
	/// The word's letter shown from the start of a match, or -1 for none.
	/// </summary>
	public int hintIndex;

	public int startLine { get; set; }
	public int startCol { get; set; }
	public bool isHoriz { get; set; }
	public string wordText { get; set; }

	public int wordSize {
		get {
			return this.wordText.Length;
		}
		set {
			throw new System.NotSupportedException ();
		}
	}

	public WordfitRawBoardWord(WordfitDifficultyType boardDiff, WordfitPlayModeType playMode, WordfitLanguageType langType, int boardNum, int wordId, string wordText, int startLine, int startCol, bool isHoriz, int hintIndex) {
		this.boardDiff = boardDiff;
		this.playMode = playMode;
		this.langType = langType;
		this.boardNum = boardNum;
		this.wordId = wordId;
		this.wordText = wordText;
		this.startLine = startLine;
		this.startCol = startCol;
		this.isHoriz = isHoriz;
		this.hintIndex = hintIndex;
	}

	// ----------

	/// <summary>
	/// Example: "EASY;WORDS;EN;12;3;HOUSE;0;4;1;-1", as WordfitSaveLoadManager.ReadBoardCorrectWords
	/// reads it: word id, word, start line, start column, 1 for horizontal, hint index.
	/// </summary>
	public string GetLine() {
		return WordfitSaveLoadManager.BuildStaticBoardKey(boardNum, boardDiff, playMode, langType)
			+ wordId + ";" + wordText + ";" + startLine + ";" + startCol + ";" + (isHoriz ? 1 : 0) + ";" + hintIndex;
	}
}
