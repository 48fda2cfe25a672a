using UnityEngine;

/// <summary>
/// The state and the rules of the match being played: the board's slots and words, the words the
/// player placed, and the clock. Grid squares sit one world unit apart, centred on the origin.
/// </summary>
public class WordfitCurrentMatch
{
    public readonly int boardNumber;
    public readonly WordfitDifficultyType boardDiffType;
    public readonly WordfitPlayModeType boardPlayMode;
    public readonly WordfitBoardSymbolType boardSymbolType;
    public readonly WordfitLanguageType boardLangType;

    public int bestTimeSeconds;
    public float currentTimeSeconds;
    public bool finished;
    public bool isTutorialEnabled;

    public readonly int numLines;
    public readonly int numCols;
    public readonly int numWords;
    public readonly WordfitGridSlot[] gridSlots;
    /// <summary>
    /// One entry per slot, holding the unaccented word placed there, or null.
    /// </summary>
    public string[] placedWords;
    public readonly string[] correctWordsOriginalAccented;
    public readonly string[] correctWordsUnnaccented;

    public WordfitCurrentMatch(int boardNum, WordfitDifficultyType boardDiff, WordfitPlayModeType boardPlayMode,
        WordfitBoardSymbolType symbolType, WordfitLanguageType boardLangType, int bestTime,
        int numLines, int numCols, int numWords, WordfitGridSlot[] slots, string[] correctWords)
    {
        this.boardNumber = boardNum;
        this.boardDiffType = boardDiff;
        this.boardPlayMode = boardPlayMode;
        this.boardSymbolType = symbolType;
        this.boardLangType = boardLangType;
        this.bestTimeSeconds = bestTime;
        this.numLines = numLines;
        this.numCols = numCols;
        this.numWords = numWords;
        this.gridSlots = slots;
        this.placedWords = new string[numWords];
        this.correctWordsOriginalAccented = correctWords;
        this.correctWordsUnnaccented = new string[numWords];
        for (int i = 0; i < numWords; i++)
        {
            this.correctWordsUnnaccented[i] = WordfitUtil.RemoveAccentsDiacritics(correctWords[i]);
        }

        // The first easy board is the one the game opens by itself the first time, and it teaches
        // the drag.
        this.isTutorialEnabled = boardNum == 1 && boardDiff == WordfitDifficultyType.EASY;
    }

    public void LoadSaveDataIntoMatch(string[] savedPlacedWords, int saveCurrentTime)
    {
        for (int i = 0; i < numWords && savedPlacedWords != null && i < savedPlacedWords.Length; i++)
        {
            placedWords[i] = savedPlacedWords[i];
        }
        currentTimeSeconds = saveCurrentTime;
    }

    public WordfitRawBoardSave BuildSaveData()
    {
        return new WordfitRawBoardSave(boardDiffType, boardPlayMode, boardLangType, boardNumber,
            (int)currentTimeSeconds, bestTimeSeconds, (string[])placedWords.Clone());
    }

    public bool CheckMatchEnded()
    {
        return GetNumberOfWordsPlaced() == numWords;
    }

    public int GetNumberOfWordsPlaced()
    {
        int count = 0;
        for (int i = 0; i < numWords; i++)
        {
            if (placedWords[i] != null) { count++; }
        }
        return count;
    }

    public int GetCorrectWordIndexForWord(string word)
    {
        if (word == null) { return -1; }
        return System.Array.IndexOf(correctWordsUnnaccented, word);
    }

    // ================================================= GRID POSITIONS

    public float ConvertGridColToWorldX(int squareCol)
    {
        // With 9 columns, column 0 is at -4.0 and column 8 at 4.0.
        return -numCols / 2f + squareCol + 0.5f;
    }

    public float ConvertGridLineToWorldY(int squareLine)
    {
        // Line 0 is the top row; with 9 lines it is at 4.0.
        return numLines / 2f - squareLine - 0.5f;
    }

    /// <summary>
    /// The line or column of the square under a world point; it may lie outside the grid.
    /// </summary>
    public int ConvertWorldPosToLineCol(Vector2 position, bool isLine)
    {
        if (isLine)
        {
            return (int)System.Math.Floor(numLines / 2f - position.y);
        }
        return (int)System.Math.Floor(position.x + numCols / 2f);
    }

    public int ConvertLetterToElementId(char letter)
    {
        return letter - 'A';
    }

    public char ConvertElementIdToLetter(int elementId)
    {
        return (char)('A' + elementId);
    }

    // ================================================= PLACEMENT RULES

    /// <summary>
    /// The word fits when it has the slot's size and, with checkFilledLetters, every square of the
    /// slot that already shows a letter (a hint or a crossing word's) holds the word's letter there.
    /// </summary>
    public bool CanWordBePlacedOnSlot(WordfitWorldSquare[,] grid, int wordIndex, WordfitGridSlot slot, bool checkFilledLetters)
    {
        string word = correctWordsUnnaccented[wordIndex];
        if (word.Length != slot.wordSize) { return false; }
        if (!checkFilledLetters) { return true; }

        for (int charIndex = 0; charIndex < slot.wordSize; charIndex++)
        {
            int line = slot.isHoriz ? slot.startLine : slot.startLine + charIndex;
            int col = slot.isHoriz ? slot.startCol + charIndex : slot.startCol;
            int filledElementId = grid[line, col].GetAnyFilledElementId();
            if (filledElementId >= 0 && filledElementId != ConvertLetterToElementId(word[charIndex])) { return false; }
        }
        return true;
    }

    /// <summary>
    /// Of the slots the word fits, the one with a square nearest to the screen point, when that
    /// square's centre is within one square of the point; -1 otherwise.
    /// </summary>
    public int GetNearestValidSlotToPlaceWord(WordfitWorldSquare[,] grid, Vector2 screenPosition, int wordIndex)
    {
        Vector2 worldPos = Camera.main.ScreenToWorldPoint(screenPosition);
        int nearestSlotIndex = -1;
        float nearestDistance = 1.0f;

        for (int slotIndex = 0; slotIndex < numWords; slotIndex++)
        {
            WordfitGridSlot slot = gridSlots[slotIndex];
            if (!CanWordBePlacedOnSlot(grid, wordIndex, slot, true)) { continue; }

            for (int charIndex = 0; charIndex < slot.wordSize; charIndex++)
            {
                int line = slot.isHoriz ? slot.startLine : slot.startLine + charIndex;
                int col = slot.isHoriz ? slot.startCol + charIndex : slot.startCol;
                Vector2 squarePos = new Vector2(ConvertGridColToWorldX(col), ConvertGridLineToWorldY(line));
                float distance = (squarePos - worldPos).magnitude;
                if (distance > nearestDistance) { continue; }

                nearestDistance = distance;
                nearestSlotIndex = slotIndex;
            }
        }
        return nearestSlotIndex;
    }
}
