/*
 * Checks the game's rules through the static Match state and Game's managers. These are not driven
 * through screen clicks. Most facts open a board with the inherited OpenBoard helper, then call
 * placement, conversion and end-of-match checks directly. The save facts write through
 * saveLoadManager and read back with Load. The remaining facts exercise prefs, translations,
 * banner and interstitial gating, the rate prompt and first-run database creation on a fresh game.
 */
using System;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;
using UnityEngine;
using Xunit;

// The rules the jobs rest on. Easy board 2 in English as in MatchTests.
public class RulesTests : GameTest
{
    /// <summary>
    /// Copies MatchUI's square for every line and column into an array indexed [line, col], which
    /// is the grid argument the placement rules take. Callers open a board first so the squares
    /// exist.
    /// </summary>
    private static WordfitWorldSquare[,] Grid()
    {
        WordfitWorldSquare[,] grid = new WordfitWorldSquare[Match.numLines, Match.numCols];
        for (int l = 0; l < Match.numLines; l++) for (int c = 0; c < Match.numCols; c++) grid[l, c] = MatchUI.GetGridSquare(l, c);
        return grid;
    }

    [Fact]
    public void AWordFitsASlotOfItsSizeWhoseShownLettersItMatches()
    {
        OpenBoard("Easy", 2);
        WordfitWorldSquare[,] grid = Grid();

        // The second argument is a word index and the third a slot taken from Match.gridSlots, so
        // each assert pairs one word with one slot. Word 6 is accepted in slot 6 and word 0 is
        // refused there.
        Assert.True(Match.CanWordBePlacedOnSlot(grid, 6, Match.gridSlots[6], true));
        Assert.False(Match.CanWordBePlacedOnSlot(grid, 0, Match.gridSlots[6], true));
        // GOT's slot shows its hint G: FIT does not fit there, GOV does.
        Assert.False(Match.CanWordBePlacedOnSlot(grid, 6, Match.gridSlots[9], true));
        Assert.True(Match.CanWordBePlacedOnSlot(grid, 8, Match.gridSlots[9], true));
    }

    [Fact]
    public void ADroppedWordGoesToTheNearestSlotItFitsWithinOneSquare()
    {
        OpenBoard("Easy", 2);
        WordfitWorldSquare[,] grid = Grid();

        // Dropping word 6 on square (7, 3), or at an offset of (20, 20) from it, still gives slot
        // 6. Drops on squares (0, 4) and (1, 1) give -1, the value for no slot the word can take.
        Assert.Equal(6, Match.GetNearestValidSlotToPlaceWord(grid, Square(7, 3), 6));
        Assert.Equal(6, Match.GetNearestValidSlotToPlaceWord(grid, Square(7, 3) + new Vector2(20, 20), 6));
        Assert.Equal(-1, Match.GetNearestValidSlotToPlaceWord(grid, Square(0, 4), 6));
        Assert.Equal(-1, Match.GetNearestValidSlotToPlaceWord(grid, Square(1, 1), 6));
    }

    [Fact]
    public void GridPositionsConvertBothWaysAndOutsideTheGrid()
    {
        OpenBoard("Easy", 2);

        for (int line = 0; line < Match.numLines; line++)
        {
            for (int col = 0; col < Match.numCols; col++)
            {
                // Each point stays within 0.45 of a square's centre on both axes. The y offset
                // moves down for the line check and up for the column check, so every point must
                // map back to its own line and column.
                Vector2 centre = new Vector2(Match.ConvertGridColToWorldX(col), Match.ConvertGridLineToWorldY(line));
                Assert.Equal(line, Match.ConvertWorldPosToLineCol(centre + new Vector2(0.45f, -0.45f), true));
                Assert.Equal(col, Match.ConvertWorldPosToLineCol(centre + new Vector2(-0.45f, 0.45f), false));
            }
        }
        // A point half a unit above the top gives line -1, and one past the right edge gives
        // numCols. Out-of-grid positions come back as out-of-range indices rather than being
        // clamped, and y decreases as the line number grows.
        Assert.Equal(-1, Match.ConvertWorldPosToLineCol(new Vector2(0, Match.numLines / 2f + 0.5f), true));
        Assert.Equal(Match.numCols, Match.ConvertWorldPosToLineCol(new Vector2(Match.numCols / 2f + 0.5f, 0), false));
        // Letters map to element ids counted from 0 for A, so Z is 25 both ways.
        Assert.Equal(25, Match.ConvertLetterToElementId('Z'));
        Assert.Equal('Z', Match.ConvertElementIdToLetter(25));
        // A null word, or one that is not among the board's correct words, has no index and gives
        // -1.
        Assert.Equal(-1, Match.GetCorrectWordIndexForWord(null));
        Assert.Equal(-1, Match.GetCorrectWordIndexForWord("CAT"));
    }

    [Fact]
    public void AMatchEndsOnlyWhenEverySlotHoldsAWord()
    {
        OpenBoard("Easy", 2);

        // Each pass checks that the match is still open before filling the next slot with its
        // correct unaccented word. The end is therefore reported only after the last of numWords
        // slots is filled.
        for (int slot = 0; slot < Match.numWords; slot++)
        {
            Assert.False(Match.CheckMatchEnded());
            Match.placedWords[slot] = Match.correctWordsUnnaccented[slot];
        }
        Assert.True(Match.CheckMatchEnded());
    }

    [Fact]
    public void PickingEveryShownSizeFilterMeansAll()
    {
        OpenBoard("Easy", 2);
        // Selecting the four size filters one by one leaves every size picked, which the screen
        // treats as the All filter.
        foreach (int size in new[] { 3, 5, 6, 7 }) host.Click("ButtonFilter" + size);

        // Counts the words as children of every area under WordsContent. All 14 words of board 2
        // show, the All button turns selected and the size buttons drop back to unselected.
        Assert.Equal(14, GameObject.Find("WordsContent").transform.Cast<Transform>().Sum(area => area.childCount));
        Assert.Equal("filter_all_selected", Find<UnityEngine.UI.Image>("ButtonFilterAll").sprite.name);
        Assert.Equal("filter_unselected", Find<UnityEngine.UI.Image>("ButtonFilter3").sprite.name);
    }

    /// <summary>
    /// Reads the raw save for an easy English words board straight from the database. numWords
    /// sizes its placed-words array. The result is null when that board has no save.
    /// </summary>
    private static WordfitRawBoardSave Load(int board)
    {
        return Game.databaseManager.LoadMatchFullSaveRawData(board, WordfitDifficultyType.EASY, WordfitPlayModeType.WORDS, WordfitLanguageType.EN, Match.numWords);
    }

    [Fact]
    public void AFinishedMatchKeepsTheLowerBestTimeAndABoardWithoutSaveStartsFresh()
    {
        // Board 3 starts with no save, so its new match has a best time of 0, no placed words and
        // nothing stored.
        Game.saveLoadManager.CreateMatch(3, WordfitDifficultyType.EASY, WordfitPlayModeType.WORDS, WordfitLanguageType.EN);
        Assert.Equal(0, Match.bestTimeSeconds);
        Assert.Equal(0, Match.GetNumberOfWordsPlaced());
        Assert.Null(Load(3));

        // A finished match at 100.7 seconds stores a best time of 100, dropping the fraction.
        Match.currentTimeSeconds = 100.7f;
        Match.finished = true;
        Game.saveLoadManager.SaveFinishedCurrentMatch();
        Assert.Equal(100, Load(3).saveBestTime);

        // Reopening loads that best time. A slower finish at 120 keeps 100 and a faster one at 80
        // replaces it. After a finished save every placed word reads back as null.
        Game.saveLoadManager.CreateMatch(3, WordfitDifficultyType.EASY, WordfitPlayModeType.WORDS, WordfitLanguageType.EN);
        Assert.Equal(100, Match.bestTimeSeconds);
        Match.currentTimeSeconds = 120;
        Match.finished = true;
        Game.saveLoadManager.SaveFinishedCurrentMatch();
        Assert.Equal(100, Load(3).saveBestTime);
        Game.saveLoadManager.CreateMatch(3, WordfitDifficultyType.EASY, WordfitPlayModeType.WORDS, WordfitLanguageType.EN);
        Match.currentTimeSeconds = 80;
        Match.finished = true;
        Game.saveLoadManager.SaveFinishedCurrentMatch();
        Assert.Equal(80, Load(3).saveBestTime);
        Assert.True(Load(3).placedWords.All(w => w == null));
    }

    [Fact]
    public void AnUnfinishedMatchIsSavedWithItsWordsAndWholeSecondsOnlyAfterThreeSeconds()
    {
        Game.saveLoadManager.CreateMatch(3, WordfitDifficultyType.EASY, WordfitPlayModeType.WORDS, WordfitLanguageType.EN);
        // One correct word is placed, but at 2.5 seconds saving writes nothing, so Load still
        // gives null.
        Match.placedWords[1] = Match.correctWordsUnnaccented[1];
        Match.currentTimeSeconds = 2.5f;
        Game.saveLoadManager.SaveCurrentMatch();
        Assert.Null(Load(3));

        // At 42.9 seconds the save goes through. Reopening the board restores 42 whole seconds and
        // only slot 1's word, leaving slot 0 empty.
        Match.currentTimeSeconds = 42.9f;
        Game.saveLoadManager.SaveCurrentMatch();
        Game.saveLoadManager.CreateMatch(3, WordfitDifficultyType.EASY, WordfitPlayModeType.WORDS, WordfitLanguageType.EN);
        Assert.Equal(42f, Match.currentTimeSeconds);
        Assert.Equal(Match.correctWordsUnnaccented[1], Match.placedWords[1]);
        Assert.Null(Match.placedWords[0]);
    }

    [Fact]
    public void BoardFilesReadBackToTheLinesTheGeneratorWrites()
    {
        // Parsing is checked against the raw Spanish resource files. The parsed header must
        // round-trip through GetLine to the header file's second line. Board 2's words must equal,
        // in order, the word-file lines starting with "EASY;WORDS;ES;2;".
        string[] wordLines = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources/boardwords_easy_words_es.txt"));
        WordfitRawBoardHeader header = Game.saveLoadManager.ReadBoardHeader(2, WordfitDifficultyType.EASY, WordfitPlayModeType.WORDS, WordfitLanguageType.ES);

        Assert.Equal(File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources/boardheader_easy_words_es.txt"))[1], header.GetLine());
        Assert.Equal(wordLines.Where(l => l.StartsWith("EASY;WORDS;ES;2;")).ToArray(),
            Game.saveLoadManager.ReadBoardCorrectWords(2, WordfitDifficultyType.EASY, WordfitPlayModeType.WORDS, WordfitLanguageType.ES).Select(w => w.GetLine()).ToArray());
        // A board number with no header reads as null. The count reports two easy Spanish word
        // boards.
        Assert.Null(Game.saveLoadManager.ReadBoardHeader(99, WordfitDifficultyType.EASY, WordfitPlayModeType.WORDS, WordfitLanguageType.ES));
        Assert.Equal(2, Game.saveLoadManager.ReadCountOfBoards(WordfitDifficultyType.EASY, WordfitPlayModeType.WORDS, WordfitLanguageType.ES));
    }

    [Fact]
    public void ThePageIsKeptByDifficultyModeAndLanguageOnlyForWords()
    {
        WordfitPrefsManager prefs = Game.prefsManager;
        // Stores page 5 for easy English words and page 7 for easy French numbers.
        prefs.SetMiddleElementBoardNumber(5, WordfitDifficultyType.EASY, WordfitPlayModeType.WORDS, WordfitLanguageType.EN);
        prefs.SetMiddleElementBoardNumber(7, WordfitDifficultyType.EASY, WordfitPlayModeType.NUMBERS, WordfitLanguageType.FR);

        // Word boards keep a page per difficulty and language, so Spanish and hard start at 1.
        // Numbers share one key per difficulty, PREF_PAGE_NUMBER_EASY_NUMBERS, so Portuguese sees
        // the 7 stored under French.
        Assert.Equal(5, prefs.GetMiddleElementBoardNumber(WordfitDifficultyType.EASY, WordfitPlayModeType.WORDS, WordfitLanguageType.EN));
        Assert.Equal(1, prefs.GetMiddleElementBoardNumber(WordfitDifficultyType.EASY, WordfitPlayModeType.WORDS, WordfitLanguageType.ES));
        Assert.Equal(1, prefs.GetMiddleElementBoardNumber(WordfitDifficultyType.HARD, WordfitPlayModeType.WORDS, WordfitLanguageType.EN));
        Assert.Equal(7, prefs.GetMiddleElementBoardNumber(WordfitDifficultyType.EASY, WordfitPlayModeType.NUMBERS, WordfitLanguageType.PT));
        Assert.Equal(7, PlayerPrefs.GetInt("PREF_PAGE_NUMBER_EASY_NUMBERS"));
    }

    [Fact]
    public void TextsWithoutATranslationKeepTheirEnglish()
    {
        // With Portuguese selected, the board generator's button keeps its English label. The bool
        // argument of GetPlayModeName picks the English name when false and the translated one
        // when true.
        Game.prefsManager.SetSelectedLanguage(WordfitLanguageType.PT);
        host.Run("load SceneBoardGen");

        Assert.Equal("Generate board", Label("ButtonGenerateBoard"));
        Assert.Equal("Words", Game.translationManager.GetPlayModeName(WordfitPlayModeType.WORDS, false));
        Assert.Equal("Palavras", Game.translationManager.GetPlayModeName(WordfitPlayModeType.WORDS, true));
        Assert.Equal("Todas", Game.translationManager.GetFilterAllText());
    }

    [Fact]
    public void TheBannerCountsOnlyWhileShownAndStaysHiddenForTheMatchOnceThePlayerHidesIt()
    {
        WordfitAdsManager ads = Game.adsManager;
        // Before any call, the banner takes no height and no hide button is offered.
        Assert.Equal(0f, ads.GetCurrentBannerHeightFactor());
        Assert.False(ads.ShouldShowHideBannerButton());

        ads.BannerShouldBeVisibleNow();
        // A visible banner reserves 50 pixels as a share of the screen height. After the player
        // hides it, asking for it again keeps the factor at 0. After HideBanner, the hide button
        // is offered again, and "[ads] banner hidden" is logged only once across these calls.
        Assert.Equal(50f / Screen.height, ads.GetCurrentBannerHeightFactor());
        ads.HandleClickedHideBanner();
        ads.BannerShouldBeVisibleNow();
        Assert.Equal(0f, ads.GetCurrentBannerHeightFactor());
        ads.HideBanner();
        ads.BannerShouldBeVisibleNow();
        Assert.True(ads.ShouldShowHideBannerButton());
        Assert.Equal(1, Printed.Split('\n').Count(l => l == "[ads] banner hidden"));
    }

    [Fact]
    public void AnInterstitialShowsOnlyWhenLoadedAndANewOneLoadsAfter()
    {
        WordfitAdsManager ads = Game.adsManager;
        // With no interstitial loaded, reaching the show point twice shows nothing.
        ads.OnPointThatCanShowInterstitial();
        ads.OnPointThatCanShowInterstitial();
        Assert.DoesNotContain("[ads] interstitial shown", Printed);

        // Each round makes two calls before asserting. After a load one ad shows, and the next two
        // calls show none. A second load lets the following two calls show a second ad.
        ads.UpdateLoadInterstitialIfNeeded();
        ads.OnPointThatCanShowInterstitial();
        ads.OnPointThatCanShowInterstitial();
        Assert.Single(Printed.Split('\n').Where(l => l == "[ads] interstitial shown"));
        ads.OnPointThatCanShowInterstitial();
        ads.OnPointThatCanShowInterstitial();
        Assert.Single(Printed.Split('\n').Where(l => l == "[ads] interstitial shown"));
        ads.UpdateLoadInterstitialIfNeeded();
        ads.OnPointThatCanShowInterstitial();
        ads.OnPointThatCanShowInterstitial();
        Assert.Equal(2, Printed.Split('\n').Count(l => l == "[ads] interstitial shown"));
    }

    [Fact]
    public void TheRatePromptIsDueAfterFourMatchesAndNotAgainSoonOrAfterRating()
    {
        Assert.False(Game.IsPendingRateTheGame());
        // Four finished matches make the prompt due. Recording an ask now clears it.
        for (int i = 0; i < 4; i++) Game.prefsManager.IncrementNumberOfMatchesFinished();
        Assert.True(Game.IsPendingRateTheGame());

        Game.prefsManager.SetAskedRateTheGameNow();
        Assert.False(Game.IsPendingRateTheGame());
        // Setting the last ask back four days, written in the invariant culture, makes the prompt
        // due again. Once the player has rated, it is never due.
        PlayerPrefs.SetString("PREF_LAST_ASKED_RATE_GAME", DateTime.Now.AddDays(-4).ToString(System.Globalization.CultureInfo.InvariantCulture));
        Assert.True(Game.IsPendingRateTheGame());

        Game.prefsManager.SetHasRateFinished();
        Assert.False(Game.IsPendingRateTheGame());
    }

    [Fact]
    public void TheSaveDatabaseIsMadeOnTheFirstRunAndPrefsAreKept()
    {
        // Sound is turned off before Restart, and the setting must survive the restart.
        Game.prefsManager.SetSoundEnabled(false);
        Restart();

        Assert.False(Game.prefsManager.IsSoundEnabled());
        using (SqliteConnection db = new SqliteConnection("URI=file:" + Path.Combine(folder, "matchsave.db")))
        {
            db.Open();
            SqliteCommand command = db.CreateCommand();
            command.CommandText = "SELECT curr_version FROM DATABASE_VERSION";
            Assert.Equal(1L, command.ExecuteScalar());
            // The cross join counts 0, so at least one of the two match tables is empty. The
            // version table holds 1.
            command.CommandText = "SELECT COUNT(*) FROM MATCH_SAVE_HEADER, MATCH_SAVE_WORDS";
            Assert.Equal(0L, command.ExecuteScalar());
        }
    }
}
