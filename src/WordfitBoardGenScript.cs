/*
 * Generates word-fit boards, either one board laid out on screen as square objects or a batch
 * written to text files. Both paths first set board size from the difficulty, then word limits and
 * hints clamped to that size. They then hand this component to WordfitBoardGenSingleBoard, which
 * returns placed words or null on failure. LoadDictionaryIfNeeded fills dictionaryWordsBySize,
 * from a language resource file or from random strings over a symbol alphabet, and
 * GetRandomAccentedWordFromDictionary draws words from it. A batch is saved as two paired files:
 * one header line per board, and one line per word.
 */
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;

public class WordfitBoardGenScript : MonoBehaviour {

	public GameObject linkPrefabForSquare;
	public GameObject linkWorldSquareGrid;

	public WordfitDifficultyType selectedDiffType;
	public WordfitLanguageType selectedLangType;
	public WordfitPlayModeType selectedPlayMode;

	public int batchNumBoardsToGenerate;
	public int startingBoardNum;
	
	public WordfitBoardSymbolType selectedForceSymbolType;
	public bool isForcedSymbol;
	
	public int numLines;
    public int numCols;
	
	public int lastGenLines;
	public int lastGenCols;

    /// <summary>
    /// Squares of the on-screen preview, indexed [line, col]; a cell stays null until some word
    /// covers it.
    /// </summary>
    WordfitBoardGenSquare[,] boardSquares;

    /// <summary>
    /// Together with isLoadedDictionary, caches which language file is in dictionaryWordsBySize, so
    /// a repeated LETTER request for the same language skips reloading.
    /// </summary>
    WordfitLanguageType currentLoadedDictionaryType;
	/// <summary>
	/// Bucketed by word length: index k holds only words of exactly k characters, with 30 buckets.
	/// </summary>
	public List<string>[] dictionaryWordsBySize;
	bool isLoadedDictionary;

	public int minWords;
	public int minWordSize;
	public int maxWordSize;
	public int numHints;
		
	public void HandleClickGenerateBatchTXT() {
		if (batchNumBoardsToGenerate <= 0) {
			Debug.Log("batchNumBoardsToGenerate = 0!!");
			return;
		}
		if (startingBoardNum <= 0) {
			Debug.Log("startingBoardNum = 0!!");
			return;
		}
		
		// Lines, columns, word size limits and hints are set from the difficulty, as for the
		// single-board preview.
		AdjustCurrentBoardLinesColsByDifficulty();
		AdjustWordSizeAndHintsFromDifficulty();
	
		// Parallel arrays: slot i holds the words and header of board startingBoardNum + i.
		var rawBoardWordsList = new List<WordfitRawBoardWord>[batchNumBoardsToGenerate];
		var rawBoardHeaderList = new WordfitRawBoardHeader[batchNumBoardsToGenerate];

		int currentRawBoardHeaderIndex = 0;

		WordfitBoardGenSingleBoard boardGenerator = new WordfitBoardGenSingleBoard(this);
		
		while (currentRawBoardHeaderIndex < batchNumBoardsToGenerate) {
			int currBoardId = startingBoardNum + currentRawBoardHeaderIndex;

			WordfitBoardSymbolType currSymbolType = GetRandomSymbolTypeForMode(selectedPlayMode);

			// A null result means the generator could not build this board; the loop retries with
			// the same board id and a freshly chosen symbol type, without advancing the index.
			List<WordfitRawBoardWord> currBoardRawWordsList = boardGenerator.GenerateBoardWords(currSymbolType, currBoardId);
		
			if (currBoardRawWordsList == null) {
				continue;
			}
			
			WordfitRawBoardHeader rawHeaderSection = new WordfitRawBoardHeader(selectedDiffType, selectedPlayMode, 
				selectedLangType, currBoardId, numLines, numCols, currBoardRawWordsList.Count, currSymbolType);

			rawBoardWordsList[currentRawBoardHeaderIndex] = currBoardRawWordsList;
			rawBoardHeaderList[currentRawBoardHeaderIndex] = rawHeaderSection;

			currentRawBoardHeaderIndex++;
		}
		
		SaveBoardsToTextFile(rawBoardHeaderList, rawBoardWordsList);
	}

	void AdjustCurrentBoardLinesColsByDifficulty() {
		switch (selectedDiffType) {
		case WordfitDifficultyType.EASY:
			numLines = 9;
			numCols = 9;
			break;
		case WordfitDifficultyType.MEDIUM:
			numLines = 12;
			numCols = 12;
			break;
		case WordfitDifficultyType.HARD:
			numLines = 15;
			numCols = 15;
			break;
		case WordfitDifficultyType.INSANE:
			numLines = 20;
			numCols = 20;
			break;
		default:
			break;
		}
	}
	
	void SaveBoardsToTextFile(WordfitRawBoardHeader[] rawBoardHeaders, List<WordfitRawBoardWord>[] rawBoardWords) {
		// Both names are computed before either file is created, so both scans stop at the same
		// free id. Creating the header first would push the words file to the next id.
		string headerFile = Application.persistentDataPath + GetSaveFilename(true);
		string wordsFile = Application.persistentDataPath + GetSaveFilename(false);
		
		StreamWriter writerHeader = File.CreateText(headerFile);
		StreamWriter writerWords = File.CreateText(wordsFile);

		for (int t = 0; t < rawBoardHeaders.Length; t++) {
			var refBoardHeader = rawBoardHeaders[t];
			var refBoardWords = rawBoardWords[t];
			
			// The words file has no board separators; a reader splits it using each header's
			// numWords. A count mismatch would shift every later board's words, so it throws here.
			if (refBoardHeader.numWords != refBoardWords.Count) {
				throw new Exception("refBoardHeader.numWords != refBoardWords.Count");
			}
			
			writerHeader.WriteLine(refBoardHeader.GetLine());
			for (int y = 0; y < refBoardHeader.numWords; y++) {
				writerWords.WriteLine(refBoardWords[y].GetLine());
			}			
		}

		writerHeader.Close();
		writerWords.Close();

		Debug.Log("Saved " + rawBoardHeaders.Length + " boards at file: " + headerFile);
	}

	string GetSaveFilename(bool isHeader) {
		// Scans ids 1, 2, 3… and returns the first id for which neither the header nor the words
		// file exists, keeping the pair numbered alike.
		int fileId = 1;

		while(true) {
			// The game's resource name for these boards, numbered.
			string filenameHeader = "/" + WordfitSaveLoadManager.GetBoardFilenameForKey(true, selectedDiffType, selectedPlayMode, selectedLangType) + "_" + fileId + ".txt" ;
			string filenameWords = "/" + WordfitSaveLoadManager.GetBoardFilenameForKey(false, selectedDiffType, selectedPlayMode, selectedLangType) + "_" + fileId + ".txt";
			fileId++;

			if (File.Exists(Application.persistentDataPath + filenameHeader)) {
				continue;
			}
			if (File.Exists(Application.persistentDataPath + filenameWords)) {
				continue;
			}

			if (isHeader) {
				return filenameHeader;
			} else {
				return filenameWords;
			}
		}
	}
	
	void ResetBoard() {
		if (boardSquares == null) {
			return;
		}
		
		// Iterates over lastGenLines/lastGenCols rather than numLines/numCols, because the array
		// was sized by the previous generation and the caller has already changed numLines/numCols
		// by then.
		for(int t=0; t<lastGenLines; t++) {
			for (int y = 0; y < lastGenCols; y++) {
				if (boardSquares[t,y] == null) {
					continue;
				}
				
				// Destroy is deferred to the end of the frame in Unity, so deactivating first
				// hides the square at once.
				boardSquares[t,y].gameObject.SetActive(false);
				Destroy(boardSquares[t,y].gameObject);
				
				boardSquares[t,y] = null;
			}
		}
		
		boardSquares = null;
	}
	
	/// <summary>
	/// Orthographic size is half the visible height in world units, and squares are one unit apart.
	/// E.g. 9x9 on a 9:16 screen with top factor 0.1: horizontal = 9*0.5/0.5625*1.05 = 8.4,
	/// vertical = 9/(0.9*2)*1.05 = 5.25. The larger, 8.4, is used, so both directions fit with a 5%
	/// margin.
	/// </summary>
	void AdjustCameraZoom(float blockedTopAreaFactor, float blockedBottomAreaFactor) {
		float areaFor3dBoardAvailable = 1f - (blockedTopAreaFactor + blockedBottomAreaFactor);
		float screenAspectRatio = (float)Screen.width / Screen.height;

		float sizeOnHorizontal = numCols * 0.5f / screenAspectRatio * 1.05f;
		float sizeOnVertical = numLines / (areaFor3dBoardAvailable * 2) * 1.05f;
		
		Camera.main.orthographicSize = Math.Max(sizeOnVertical, sizeOnHorizontal);
	}
	
	public void HandleClickGenerateSingleBoardScreen() {		
		// Size must be set before AdjustWordSizeAndHintsFromDifficulty, which clamps maxWordSize
		// to numLines and numCols.
		AdjustCurrentBoardLinesColsByDifficulty();
		
		AdjustWordSizeAndHintsFromDifficulty();
		
		ResetBoard();
		AdjustCameraZoom(0.1f, 0);

		lastGenLines = numLines;
		lastGenCols = numCols;

        boardSquares = new WordfitBoardGenSquare[numLines, numCols];
		
		int numFailedBoardScreenTries = 0;
		List<WordfitRawBoardWord> boardRawWordList = null;

		var singleBoardGenerator = new WordfitBoardGenSingleBoard(this);
		
		// Up to 10 attempts, each with a newly chosen symbol type; the board id is fixed at 1
		// since nothing is saved.
		while(boardRawWordList == null && numFailedBoardScreenTries++ < 10) {
			boardRawWordList = singleBoardGenerator.GenerateBoardWords(GetRandomSymbolTypeForMode(selectedPlayMode), 1);
		}
		if (boardRawWordList == null) {
			Debug.Log("Falhou geracao dos boards");
			return;
		}

		for(int wordRawIndex=0; wordRawIndex<boardRawWordList.Count; wordRawIndex++) {
			WordfitRawBoardWord wordRaw = boardRawWordList[wordRawIndex];
			// Accents are stripped so every character maps through ConvertLetterToElementId to an
			// offset from 'A'.
			string wordRawStr = WordfitUtil.RemoveAccentsDiacritics(wordRaw.wordText);
			
			// -- Desenha na tela
			for(int charWordIndex=0; charWordIndex<wordRawStr.Length; charWordIndex++) {
				int boardLine = wordRaw.startLine;
				int boardCol = wordRaw.startCol;
				if (wordRaw.isHoriz) {
					boardCol = wordRaw.startCol + charWordIndex;
				} else {
					boardLine = wordRaw.startLine + charWordIndex;
				}				
				int currElementindex =  ConvertLetterToElementId(wordRawStr[charWordIndex]);
				
				bool isHint = wordRaw.hintIndex == charWordIndex;
				
				// Crossing words share a cell: the square is created once, and a later word only
				// sets its letter again.
				if (boardSquares[boardLine, boardCol] == null) {
					boardSquares[boardLine, boardCol] = InstantiateSquare(boardLine, boardCol);
				}
				
				boardSquares[boardLine, boardCol].SetLetter(currElementindex, isHint);
			}
		}
	}

	WordfitBoardSymbolType GetRandomSymbolTypeForMode(WordfitPlayModeType selectedPlayMode) {
		switch (selectedPlayMode) {
			case WordfitPlayModeType.WORDS:
				return WordfitBoardSymbolType.LETTER;
			case WordfitPlayModeType.NUMBERS:
				return WordfitBoardSymbolType.NUMBER;
			case WordfitPlayModeType.SYMBOLS:
			default:
                if (isForcedSymbol == true) {
                    return selectedForceSymbolType;
                }
				// Rejection sampling: draws an enum index until it is neither LETTER nor NUMBER.
				// Casting the index relies on the enum values running contiguously from zero.
				while(true) {
					var max = Enum.GetNames(typeof(WordfitBoardSymbolType)).Length;
					var rand = UnityEngine.Random.Range(0, max);
					WordfitBoardSymbolType randomType = (WordfitBoardSymbolType) rand;
					if (randomType == WordfitBoardSymbolType.LETTER || randomType == WordfitBoardSymbolType.NUMBER) {
						continue;
					}
					
					return randomType;
				}
		}
	}

	public void LoadDictionaryIfNeeded(WordfitBoardSymbolType boardSymbolType) {
		if (boardSymbolType == WordfitBoardSymbolType.LETTER) {
			LoadRealLanguageDictionaryIfNeeded();
			return;
		}
		
		// A symbol dictionary does not count as a loaded language dictionary, so a later LETTER
		// request loads the real one again.
		isLoadedDictionary = false;
		
		int countOfSymbols = GetCountOfSymbolsOfType(boardSymbolType);

		HashSet<string> unaccentedWordsSet = new HashSet<string>();		
		float startTime = Time.realtimeSinceStartup;

        int SYMBOLS_AMOUNT_SIZE3 = 157;
        int SYMBOLS_AMOUNT_SIZE4 = 730;
        int SYMBOLS_AMOUNT_SIZE5 = 805;
        int SYMBOLS_AMOUNT_SIZE6 = 886;
        int SYMBOLS_AMOUNT_SIZE7 = 814;
        int SYMBOLS_AMOUNT_SIZE8 = 646;
        int SYMBOLS_AMOUNT_SIZE9 = 225;
        int SYMBOLS_AMOUNT_SIZE10 = 120;

        // Index is word size: e.g. 157 distinct words of length 3 and 120 of length 10, none
        // shorter than 3 or longer than 10.
        int[] targetSizes = new int[12] {
            0,0,0,
            SYMBOLS_AMOUNT_SIZE3, SYMBOLS_AMOUNT_SIZE4, SYMBOLS_AMOUNT_SIZE5, SYMBOLS_AMOUNT_SIZE6,
            SYMBOLS_AMOUNT_SIZE7, SYMBOLS_AMOUNT_SIZE8, SYMBOLS_AMOUNT_SIZE9, SYMBOLS_AMOUNT_SIZE10,
            0
        };

        for (int wordSize=0; wordSize<targetSizes.Length;wordSize++) {
            // Counts only words the set has not seen, so each size ends with exactly its target of
            // distinct words. With 9 symbols, length 3 has 9^3 = 729 possible strings for a target
            // of 157.
            while(targetSizes[wordSize] > 0) {
                string resultWord = GenerateRandomWord(countOfSymbols, wordSize);

                if (unaccentedWordsSet.Add(resultWord)) {
                    targetSizes[wordSize]--;
                }
            }
        }

        dictionaryWordsBySize = new List<string>[30];
		for(int q=0; q<dictionaryWordsBySize.Length; q++) {
			dictionaryWordsBySize[q] = new List<string>();
		}

		foreach(var wordFinal in unaccentedWordsSet) {
			dictionaryWordsBySize[wordFinal.Length].Add(wordFinal);
		}
	}

	string GenerateRandomWord(int numSymbols, int wordSize) {
		char[] res = new char[wordSize];
		for(int t=0; t<wordSize; t++) {
			// Symbol k is encoded as character 'A'+k, so ConvertLetterToElementId turns it back
			// into k.
			res[t] = (char) (65 + UnityEngine.Random.Range(0, numSymbols));
		}

		return new string(res);
	}

	/// <summary>
	/// Alphabet size for each symbol type, which bounds the characters GenerateRandomWord can
	/// produce.
	/// </summary>
	int GetCountOfSymbolsOfType(WordfitBoardSymbolType boardSymbolType) {
		switch (boardSymbolType) {
			case WordfitBoardSymbolType.LETTER:
				return 26;
			case WordfitBoardSymbolType.NUMBER:
				return 10;
			case WordfitBoardSymbolType.FOOD_AND_DRINK:
			case WordfitBoardSymbolType.SPORT_AND_PROFESSIONS:
			case WordfitBoardSymbolType.MUSICAL_INSTRUMENT:
				return 18;
			case WordfitBoardSymbolType.FLAG:
			case WordfitBoardSymbolType.ANIMALS:
			case WordfitBoardSymbolType.VEHICLE:
			case WordfitBoardSymbolType.TOOL:
			case WordfitBoardSymbolType.SOCIAL_APP:
			case WordfitBoardSymbolType.VIDEO_GAME:
				return 9;
			default:
				throw new Exception("Unknown Symbol type: " + boardSymbolType);
		}		
	}
	
	void LoadRealLanguageDictionaryIfNeeded() {		
		if (isLoadedDictionary && currentLoadedDictionaryType == selectedLangType) {
			return;
		}

		currentLoadedDictionaryType = selectedLangType;

		string strWordsFile = selectedLangType.ToString().ToLower();
		TextAsset wordsFile = Resources.Load("words_" + strWordsFile) as TextAsset;

		// Set before the split and duplicate check, so the cache flag is already true if either of
		// them throws.
		isLoadedDictionary = true;
		
		string[] dictionaryWords = wordsFile.text.Split('\n');

		dictionaryWordsBySize = new List<string>[30];
		
		DebugCheckForDuplicateWordsWithoutAccent(dictionaryWords);		
		
		for(int q=0; q<dictionaryWordsBySize.Length; q++) {
			dictionaryWordsBySize[q] = new List<string>();
		}
		
		for(int q=0; q<dictionaryWords.Length; q++) {
			dictionaryWordsBySize[dictionaryWords[q].Length].Add(dictionaryWords[q]);
		}
	}
	
	#region AUXILIAR - HELPERS
	
	/// <summary>
	/// Throws when two entries become equal once accents are removed, since the board stores
	/// unaccented letters and such words would be indistinguishable.
	/// </summary>
	void DebugCheckForDuplicateWordsWithoutAccent(string[] dictionaryWords) {
		HashSet<string> unaccentedWordsSet = new HashSet<string>();
		
		for(int t=0; t<dictionaryWords.Length; t++) {
			string resWordUnaccented = WordfitUtil.RemoveAccentsDiacritics(dictionaryWords[t]);
			if (!unaccentedWordsSet.Add(resWordUnaccented)) {
				throw new Exception("Dictionary: duplicated word!!! " + dictionaryWords[t]);
			}
		}
		
		Debug.Log("Duplicated words?:  unaccentedWordsSet[" + unaccentedWordsSet.Count + "]   dictionaryWords[" + dictionaryWords.Length + "]");
	}

	/// <summary>
	/// 'A' gives 0 and 'C' gives 2; the same ids serve for letters and for symbol indexes.
	/// </summary>
	public int ConvertLetterToElementId(char letter) {
		return letter - 'A';
	}
	
	/// <summary>
	/// All four values are zeroed first, so an unlisted difficulty leaves them at zero rather than
	/// at the previous difficulty's values.
	/// </summary>
	public void AdjustWordSizeAndHintsFromDifficulty() {
		minWords = 0;
		minWordSize = 0;
		maxWordSize = 0;
		numHints = 0;
		
		switch (selectedDiffType) {
		case WordfitDifficultyType.EASY:
			minWords = 10;
			minWordSize = 3;
			maxWordSize = 8;
			numHints = 3;
			break;
		case WordfitDifficultyType.MEDIUM:
			minWords = 20;
			minWordSize = 3;
			maxWordSize = 6;
			numHints = 1;
			break;
		case WordfitDifficultyType.HARD:
			minWords = 35;
			minWordSize = 3;
			maxWordSize = 5;
			numHints = 0;
			break;
		case WordfitDifficultyType.INSANE:
			minWords = 56;
			minWordSize = 3;
			maxWordSize = 4;
			numHints = 0;
			break;
		default:
			break;
		}
		
		// E.g. EASY on its 9x9 board keeps 8; if numCols were 6, words would be capped at 6 so
		// they can still fit in a row or column.
		if (maxWordSize > numCols) {
			maxWordSize = numCols;
		}
        if (maxWordSize > numLines) {
            maxWordSize = numLines;
        }
    }
	
	public string GetRandomAccentedWordFromDictionary(int minWordSize, int maxWordSize) {
		int numTriesFailed = 0;

		while(numTriesFailed++ < 10000) {
			// Random.Range with ints excludes the upper bound, hence maxWordSize+1 to make the
			// range inclusive. The size is picked uniformly first and the word second, so each
			// length is equally likely regardless of bucket size.
			int randomWordSize = UnityEngine.Random.Range(minWordSize, maxWordSize+1);
			string randomWord = dictionaryWordsBySize[randomWordSize][UnityEngine.Random.Range(0, dictionaryWordsBySize[randomWordSize].Count)];
			
			if (randomWord.Length < minWordSize || randomWord.Length > maxWordSize) {
				Debug.Log("BUG!! SIZE");
				continue;
			}
			
			 return randomWord;
		}

		// Thrown only after 10000 draws all failed the size check.
		throw new Exception("GetRandomWordFromDictionary: Min[" + minWordSize + "] Max[" + maxWordSize + "]");
	}
	
	WordfitBoardGenSquare InstantiateSquare(int squareLine, int squareCol) {		
		float worldX = ConvertGridColToWorldX(squareCol);
		float worldY = ConvertGridLineToWorldY(squareLine);
		
		GameObject goSquare = Instantiate(linkPrefabForSquare, Vector3.zero, Quaternion.identity);
		goSquare.name = "Square" + squareLine + "_Col" + squareCol;
		// worldPositionStays false makes the next line's position relative to the grid parent.
		goSquare.transform.SetParent(linkWorldSquareGrid.transform, false);
		goSquare.transform.localPosition = new Vector3(worldX, worldY, 0);
		goSquare.GetComponent<WordfitBoardGenSquare>().ResetSquare();
		
		return goSquare.GetComponent<WordfitBoardGenSquare>();
	}
	
	public float ConvertGridColToWorldX(int squareCol) {
		// Centres the grid on the parent: with 9 columns, col 0 is at -4 and col 8 at 4.
		return -numCols / 2f + squareCol + 0.5f;
	}

	public float ConvertGridLineToWorldY(int squareLine) {
		return numLines / 2f - squareLine - 0.5f;
	}
	
	#endregion
}
