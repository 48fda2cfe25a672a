/// <summary>
/// Carries one board's saved state between the database layer and its callers: the match key
/// (difficulty, play mode, language and board number), the current and best times in seconds, and
/// the placed words. Only placedWords is writable, so loaders build the header first and attach the
/// words afterwards.
/// </summary>
public class WordfitRawBoardSave
{

    public readonly WordfitDifficultyType boardDiffType;
    public readonly WordfitPlayModeType boardPlayMode;
    public readonly WordfitLanguageType boardLangType;

    public readonly int boardNumber;
    public readonly int saveCurrentTime;
    public readonly int saveBestTime;
    public string[] placedWords;

    public WordfitRawBoardSave(WordfitDifficultyType boardDiffType, WordfitPlayModeType boardPlayMode, WordfitLanguageType boardLangType, int boardNumber, int saveCurrentTime, int saveBestTime, string[] placedWords)
    {
        this.boardDiffType = boardDiffType;
        this.boardPlayMode = boardPlayMode;
        this.boardLangType = boardLangType;
        
        this.boardNumber = boardNumber;
        this.saveCurrentTime = saveCurrentTime;
        this.saveBestTime = saveBestTime;
        this.placedWords = placedWords;
    }

}
