/*
 * Drives the board selection screen through host clicks, frame steps and the back key. It checks
 * what each page shows for saved boards, how pages move and are remembered, opening a board into
 * the match scene, and returning to the menu. It also covers what follows a finished board: the
 * flying star, the rate prompt and interstitials. Saves are written straight to the database
 * beforehand, and sound, store, ads and analytics calls are checked as lines in Printed.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class SelectBoardTests : GameTest
{
    /// <summary>
    /// Finds the board element at a page position counted from 1. A position with no board gives
    /// null.
    /// </summary>
    private static WordfitSelectBoardElement Element(int position) { return Find<WordfitSelectBoardElement>("BoardElem_" + position); }

    /// <summary>
    /// Writes a save for an easy English words board with the given current and best times and
    /// three empty placed words.
    /// </summary>
    private static void Save(int board, int currentTime, int bestTime)
    {
        Game.databaseManager.SaveMatchFromData(new WordfitRawBoardSave(WordfitDifficultyType.EASY, WordfitPlayModeType.WORDS, WordfitLanguageType.EN, board, currentTime, bestTime, new string[3]));
    }

    [Fact]
    public void APageShowsTheBoardsWithTheirStarTimeAndProgress()
    {
        // Board 2 has time in progress and no best, so it shows Continue without a best time.
        // Board 3 has a 65-second best, so it shows a star and 01:05.
        Save(2, 40, 0);
        Save(3, 0, 65);
        host.Click("ButtonEasy");

        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, Enumerable.Range(1, 6).Select(p => Element(p).boardNumber).ToArray());
        Assert.True(Shown("ButtonNextPage"));
        Assert.False(Shown("ButtonPrevPage"));
        Assert.True(Element(2).linkTextContinue.gameObject.activeSelf);
        Assert.False(Element(2).linkTextBestTime.gameObject.activeSelf);
        Assert.True(Element(3).linkStar.gameObject.activeSelf);
        Assert.Equal("01:05", Element(3).linkTextBestTime.text);
        Assert.False(Element(1).linkStar.gameObject.activeSelf);
        Assert.False(Element(1).linkTextCategory.gameObject.activeSelf);

        // Moving the mode left and the language right leads to a symbols list. Its first board
        // shows its symbol group name, and with fewer than three boards there is no next page.
        host.Click("ButtonBack");
        host.Click("ButtonModeLeft");
        host.Frames(30);
        host.Click("ButtonLanguageRight");
        host.Click("ButtonEasy");
        WordfitRawBoardHeader header = Game.saveLoadManager.ReadBoardHeader(1, WordfitDifficultyType.EASY, WordfitPlayModeType.SYMBOLS, WordfitLanguageType.EN);
        Assert.True(Element(1).linkTextCategory.gameObject.activeSelf);
        Assert.Equal(Game.translationManager.GetSymbolGroupTypeName(header.symbolType), Element(1).linkTextCategory.text);
        Assert.Null(Element(3));
        Assert.False(Shown("ButtonNextPage"));

        // A device in Turkish, where "I" lower-cases to a dotless i, finds the same board files.
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        // The culture is restored in finally so a failing assert cannot leave later tests running
        // in Turkish.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("tr-TR");
        try { Assert.NotNull(Game.saveLoadManager.ReadBoardHeader(1, WordfitDifficultyType.MEDIUM, WordfitPlayModeType.WORDS, WordfitLanguageType.EN)); }
        finally { Thread.CurrentThread.CurrentCulture = culture; }
    }

    [Fact]
    public void PagesMoveAndAreRememberedForEachDifficultyModeAndLanguage()
    {
        // The second easy page holds boards 6 to 8, so it repeats the previous page's last board.
        // It has a previous button but no next.
        host.Click("ButtonEasy");
        host.Click("ButtonNextPage");

        Assert.Equal(6, Element(1).boardNumber);
        Assert.Equal(8, Element(3).boardNumber);
        Assert.Null(Element(4));
        Assert.True(Shown("ButtonPrevPage"));
        Assert.False(Shown("ButtonNextPage"));

        // The page is remembered when returning for the same language, starts at 1 for another
        // language, and moves back to board 1 with Prev.
        host.Click("ButtonBack");
        host.Click("ButtonEasy");
        Assert.Equal(6, Element(1).boardNumber);
        host.Click("ButtonBack");
        host.Click("ButtonLanguageRight");
        host.Click("ButtonEasy");
        Assert.Equal(1, Element(1).boardNumber);
        host.Click("ButtonBack");
        host.Click("ButtonLanguageLeft");
        host.Click("ButtonEasy");
        host.Click("ButtonPrevPage");
        Assert.Equal(1, Element(1).boardNumber);
    }

    [Fact]
    public void PickingABoardBuildsTheMatchFromItsFilesAndOpensIt()
    {
        host.Click("ButtonEasy");
        // Picking position 3 opens board 3. Its correct accented words are the sixth
        // semicolon-separated field of that board's lines, one per word.
        host.Click("BoardElem_3");

        Assert.Equal("SceneMatch", Engine.activeScene);
        Assert.Equal(3, Match.boardNumber);
        string[] words = File.ReadAllLines(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Resources/boardwords_easy_words_en.txt")).Where(l => l.StartsWith("EASY;WORDS;EN;3;")).ToArray();
        Assert.Equal(words.Select(l => l.Split(';')[5]).ToArray(), Match.correctWordsOriginalAccented);
        Assert.Equal(words.Length, Match.numWords);
    }

    [Fact]
    public void BackReturnsToTheMainMenuByButtonOrKey()
    {
        host.Click("ButtonEasy");
        host.Click("ButtonBack");
        Assert.Equal("SceneMainMenu", Engine.activeScene);

        host.Click("ButtonEasy");
        host.Back();
        Assert.Equal("SceneMainMenu", Engine.activeScene);
    }

    [Fact]
    public void AFinishedMatchEndsWithTheStarFlyingToItsBoardThenTheStomp()
    {
        // Finishing board 2 returns to the list with the transition mask at 0 and the big star
        // gone. Board 2's star is fully opaque and a stomp sounds, with no rate prompt since it is
        // not due.
        OpenBoard("Easy", 2);
        FinishBoard();

        Assert.Equal("SceneSelectBoard", Engine.activeScene);
        Assert.Equal(0f, Camera.main.GetComponent<ScreenTransitionImageEffect>().maskValue);
        Assert.False(Shown("BigStar"));
        Assert.True(Element(2).linkStar.gameObject.activeSelf);
        Assert.Equal(1f, Element(2).linkStar.color.a);
        Assert.Contains("[sound] stomp", Printed);
        Assert.False(Shown("PanelRateTheGame"));
    }

    /// <summary>Opens the easy board list as after finishing its board 1, up to the rate prompt or the interstitial chance.</summary>
    private void StarFliesOnTheBoardList()
    {
        // Flags board 1 for the star animation, then runs 150 frames for the sequence to play out.
        Game.isPendingAnimateStarToBoardNum = 1;
        host.Click("ButtonEasy");
        host.Frames(30 * 5);
    }

    [Fact]
    public void TheRatePromptComesWhenDueAndAcceptingOpensTheStoreOnce()
    {
        // Four finished matches make the rate prompt due when the list opens.
        PlayerPrefs.SetInt("PREF_NUM_MATCHES_FINISHED", 4);
        StarFliesOnTheBoardList();

        Assert.True(Shown("PanelRateTheGame"));
        host.Click("ButtonRateAccept");
        Assert.False(Shown("PanelRateTheGame"));
        Assert.Contains("[open url] market://details?id=", Printed);
        Assert.False(Game.IsPendingRateTheGame());

        // After accepting, a second visit shows no prompt.
        host.Click("ButtonBack");
        StarFliesOnTheBoardList();
        Assert.False(Shown("PanelRateTheGame"));
    }

    [Fact]
    public void RejectingTheRatePromptClosesIt()
    {
        PlayerPrefs.SetInt("PREF_NUM_MATCHES_FINISHED", 4);
        StarFliesOnTheBoardList();

        host.Click("ButtonRateReject");

        Assert.False(Shown("PanelRateTheGame"));
        Assert.DoesNotContain("[open url]", Printed);
    }

    [Fact]
    public void ALoadedInterstitialShowsEverySecondTimeTheBoardListReachesItsPoint()
    {
        // Runs 420 frames before the first visit, which shows no ad. The second visit logs the
        // analytics event and shows the interstitial.
        host.Frames(30 * 14);
        StarFliesOnTheBoardList();
        Assert.DoesNotContain("[ads] interstitial shown", Printed);

        host.Click("ButtonBack");
        StarFliesOnTheBoardList();
        Assert.Contains("[analytics] SELBOARD_SHOW_INTERSTITIAL", Printed);
        Assert.Contains("[ads] interstitial shown", Printed);
    }
}
