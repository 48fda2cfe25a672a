/*
 * Holds one generator slot on the board: where a word of a given length starts, whether it runs
 * horizontally, its candidate words and one forced-letter cell per position. Through
 * WordfitPlacementInterface it exposes only reads of position, direction and size, while every
 * setter and the wordText getter throw NotSupportedException.
 */
using UnityEngine;
using System.Collections.Generic;

//Generator board possible slot class, that will hold the position, but also the possible words to
//be used at this position.

public class WordfitBoardGenPossibleSlot : WordfitPlacementInterface {

	public int placementLine, placementCol;
	public bool isHoriz;
	public int wordSize;
	public List<string> possibleWords;
	public char[] forcedLetters;

	public WordfitBoardGenPossibleSlot(int placementLine, int placementCol, bool isHoriz, int wordSize){
		//constructor
		this.placementLine = placementLine;
		this.placementCol = placementCol;
		this.isHoriz = isHoriz;
		this.wordSize = wordSize;
		// Sized to wordSize, one entry per cell, each starting as the default char '\0'.
		this.forcedLetters = new char[wordSize];
	}

	public void AddWords(List<string> possibleWords){
		// Keeps the caller's list reference rather than a copy, so later edits to that list show
		// here.
		this.possibleWords = possibleWords;
	}

	#region WordfitPlacementInterface implementation

	int WordfitPlacementInterface.startLine {
		get {
			return this.placementLine;
		}
		set {
			throw new System.NotSupportedException ();
		}
	}

	int WordfitPlacementInterface.startCol {
		get {
			return this.placementCol;
		}
		set {
			throw new System.NotSupportedException ();
		}
	}

	bool WordfitPlacementInterface.isHoriz {
		get {
			return this.isHoriz;
		}
		set {
			throw new System.NotSupportedException ();
		}
	}

	int WordfitPlacementInterface.wordSize {
		get {
			return this.wordSize;
		}
		set {
			throw new System.NotSupportedException ();
		}
	}

	string WordfitPlacementInterface.wordText {
		get {
			throw new System.NotSupportedException ();
		}
		set {
			throw new System.NotSupportedException ();
		}
	}

	#endregion
}
