using System;
using System.Collections.Generic;
using UnityEngine;

//Generator of one board: starts from a random word and keeps adding dictionary words that cross the
//letters already on the board, under the rules of a crossword grid.

public class WordfitBoardGenSingleBoard {

	WordfitBoardGenScript script;

	// Unaccented letter on each square, '\0' when empty.
	char[,] boardLetters;
	bool[,] hasHorizWord;
	bool[,] hasVertWord;
	List<WordfitRawBoardWord> placedWords;
	HashSet<string> usedUnaccentedWords;
	// Slots (position and forced letters) already found to have no word: they never get one, as words
	// are only used up.
	HashSet<string> slotsWithoutWords;
	Dictionary<string, string> unaccentedCache = new Dictionary<string, string>();

	public WordfitBoardGenSingleBoard(WordfitBoardGenScript script) {
		//constructor
		this.script = script;
	}

	/// <summary>
	/// Null when the board got fewer than minWords words; the callers try again.
	/// </summary>
	public List<WordfitRawBoardWord> GenerateBoardWords(WordfitBoardSymbolType symbolType, int boardId) {
		script.LoadDictionaryIfNeeded(symbolType);

		boardLetters = new char[script.numLines, script.numCols];
		hasHorizWord = new bool[script.numLines, script.numCols];
		hasVertWord = new bool[script.numLines, script.numCols];
		placedWords = new List<WordfitRawBoardWord>();
		usedUnaccentedWords = new HashSet<string>();
		slotsWithoutWords = new HashSet<string>();

		// The first word lies across the middle line.
		string firstWord = script.GetRandomAccentedWordFromDictionary(script.minWordSize, Math.Min(script.maxWordSize, script.numCols));
		PlaceWord(boardId, firstWord, script.numLines / 2, (script.numCols - firstWord.Length) / 2, true);

		while (TryPlaceOneMoreWord(boardId)) {
		}

		if (placedWords.Count < script.minWords) {
			return null;
		}

		// A few words show one of their letters from the start.
		List<WordfitRawBoardWord> wordsWithoutHint = new List<WordfitRawBoardWord>(placedWords);
		for (int h = 0; h < script.numHints && wordsWithoutHint.Count > 0; h++) {
			WordfitRawBoardWord hintWord = wordsWithoutHint[UnityEngine.Random.Range(0, wordsWithoutHint.Count)];
			hintWord.hintIndex = UnityEngine.Random.Range(0, hintWord.wordSize);
			wordsWithoutHint.Remove(hintWord);
		}

		return placedWords;
	}

	bool TryPlaceOneMoreWord(int boardId) {
		List<WordfitBoardGenPossibleSlot> possibleSlots = FindPossibleSlots();

		// Random order, so boards differ.
		for (int i = possibleSlots.Count - 1; i > 0; i--) {
			int k = UnityEngine.Random.Range(0, i + 1);
			WordfitBoardGenPossibleSlot temp = possibleSlots[k];
			possibleSlots[k] = possibleSlots[i];
			possibleSlots[i] = temp;
		}

		foreach (WordfitBoardGenPossibleSlot slot in possibleSlots) {
			string slotKey = slot.placementLine + ";" + slot.placementCol + ";" + slot.isHoriz + ";" + new string(slot.forcedLetters);
			if (slotsWithoutWords.Contains(slotKey)) {
				continue;
			}

			slot.AddWords(FindWordsForSlot(slot));
			if (slot.possibleWords.Count == 0) {
				slotsWithoutWords.Add(slotKey);
				continue;
			}

			string chosenWord = slot.possibleWords[UnityEngine.Random.Range(0, slot.possibleWords.Count)];
			PlaceWord(boardId, chosenWord, slot.placementLine, slot.placementCol, slot.isHoriz);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Every slot, of every allowed size, that crosses a square of a placed word in the other
	/// direction and obeys the grid rules.
	/// </summary>
	List<WordfitBoardGenPossibleSlot> FindPossibleSlots() {
		List<WordfitBoardGenPossibleSlot> possibleSlots = new List<WordfitBoardGenPossibleSlot>();

		foreach (WordfitRawBoardWord placedWord in placedWords) {
			bool slotIsHoriz = !placedWord.isHoriz;

			foreach (WordfitBoardGenPosition crossing in GetSquares(placedWord)) {
				// A square where two words already cross takes no third.
				if (hasHorizWord[crossing.line, crossing.col] && hasVertWord[crossing.line, crossing.col]) {
					continue;
				}

				for (int wordSize = script.minWordSize; wordSize <= script.maxWordSize; wordSize++) {
					for (int crossingIndex = 0; crossingIndex < wordSize; crossingIndex++) {
						int startLine = slotIsHoriz ? crossing.line : crossing.line - crossingIndex;
						int startCol = slotIsHoriz ? crossing.col - crossingIndex : crossing.col;

						WordfitBoardGenPossibleSlot slot = new WordfitBoardGenPossibleSlot(startLine, startCol, slotIsHoriz, wordSize);
						if (IsSlotAllowed(slot)) {
							possibleSlots.Add(slot);
						}
					}
				}
			}
		}

		return possibleSlots;
	}

	/// <summary>
	/// Inside the grid; no letter just before or after it, so it runs into no word; its new squares
	/// have no letter beside them, so it lies alongside no word; and it shares no square with a word
	/// of its own direction. Fills the slot's forced letters from the squares it crosses.
	/// </summary>
	bool IsSlotAllowed(WordfitBoardGenPossibleSlot slot) {
		int stepLine = slot.isHoriz ? 0 : 1;
		int stepCol = slot.isHoriz ? 1 : 0;

		if (HasLetter(slot.placementLine - stepLine, slot.placementCol - stepCol)) {
			return false;
		}
		if (HasLetter(slot.placementLine + stepLine * slot.wordSize, slot.placementCol + stepCol * slot.wordSize)) {
			return false;
		}

		int charIndex = 0;
		foreach (WordfitBoardGenPosition square in GetSquares(slot)) {
			if (!IsInsideBoard(square.line, square.col)) {
				return false;
			}

			char letter = boardLetters[square.line, square.col];
			if (letter != '\0') {
				if (slot.isHoriz ? hasHorizWord[square.line, square.col] : hasVertWord[square.line, square.col]) {
					return false;
				}
				slot.forcedLetters[charIndex] = letter;
			} else if (HasLetter(square.line + stepCol, square.col + stepLine) || HasLetter(square.line - stepCol, square.col - stepLine)) {
				return false;
			}
			charIndex++;
		}

		return true;
	}

	List<string> FindWordsForSlot(WordfitBoardGenPossibleSlot slot) {
		List<string> words = new List<string>();

		foreach (string accentedWord in script.dictionaryWordsBySize[slot.wordSize]) {
			string unaccentedWord = GetUnaccented(accentedWord);
			if (unaccentedWord.Length != slot.wordSize || usedUnaccentedWords.Contains(unaccentedWord)) {
				continue;
			}

			bool fits = true;
			for (int i = 0; i < slot.wordSize && fits; i++) {
				fits = slot.forcedLetters[i] == '\0' || slot.forcedLetters[i] == unaccentedWord[i];
			}
			if (fits) {
				words.Add(accentedWord);
			}
		}

		return words;
	}

	void PlaceWord(int boardId, string accentedWord, int startLine, int startCol, bool isHoriz) {
		WordfitRawBoardWord rawWord = new WordfitRawBoardWord(script.selectedDiffType, script.selectedPlayMode, script.selectedLangType,
			boardId, placedWords.Count + 1, accentedWord, startLine, startCol, isHoriz, -1);
		string unaccentedWord = GetUnaccented(accentedWord);

		int charIndex = 0;
		foreach (WordfitBoardGenPosition square in GetSquares(rawWord)) {
			boardLetters[square.line, square.col] = unaccentedWord[charIndex++];
			if (isHoriz) {
				hasHorizWord[square.line, square.col] = true;
			} else {
				hasVertWord[square.line, square.col] = true;
			}
		}

		placedWords.Add(rawWord);
		usedUnaccentedWords.Add(unaccentedWord);
	}

	// ----------

	IEnumerable<WordfitBoardGenPosition> GetSquares(WordfitPlacementInterface placement) {
		for (int i = 0; i < placement.wordSize; i++) {
			yield return placement.isHoriz
				? new WordfitBoardGenPosition(placement.startLine, placement.startCol + i)
				: new WordfitBoardGenPosition(placement.startLine + i, placement.startCol);
		}
	}

	bool IsInsideBoard(int line, int col) {
		return line >= 0 && col >= 0 && line < script.numLines && col < script.numCols;
	}

	bool HasLetter(int line, int col) {
		return IsInsideBoard(line, col) && boardLetters[line, col] != '\0';
	}

	string GetUnaccented(string accentedWord) {
		string unaccentedWord;
		if (!unaccentedCache.TryGetValue(accentedWord, out unaccentedWord)) {
			unaccentedWord = WordfitUtil.RemoveAccentsDiacritics(accentedWord);
			unaccentedCache[accentedWord] = unaccentedWord;
		}
		return unaccentedWord;
	}
}
