/*
 * Tests of a match, most of them on easy board 2 in English. They play as a player would, with
 * taps, drags, button clicks and frames at 30 a second. They then check the match state, the grid
 * squares' tints and letter sprites, the word bar, saves read back from the database, and the
 * printed sound, ad and analytics lines.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Easy board 2 in English: BRAWN, ENSNARE, INN, FEWEST, GUANO, POT, FIT, VITAL, GOV, GOT, SIP, INT, RUT, JAR.
public class MatchTests : GameTest
{
    /// <summary>
    /// These are slot indexes, counted from 0 in the word order listed above. For example, BRAWN is
    /// 0, FIT is 6, VITAL is 7 and GOV is 8.
    /// </summary>
    private const int FEWEST = 3, GUANO = 4, POT = 5, FIT = 6, GOV = 8, GOT = 9, SIP = 10;

    private static string[] BarWords()
    {
        return GameObject.Find("WordsContent").transform.Cast<Transform>().SelectMany(area => area.Cast<Transform>())
            .Select(w => w.GetComponentInChildren<Text>().text).ToArray();
    }

    private static Color Tint(int line, int col) { return MatchUI.GetWorldGridSquare(line, col).GetComponent<SpriteRenderer>().color; }

    private static GameObject LetterOf(int line, int col) { return MatchUI.GetWorldGridSquare(line, col).transform.GetChild(0).gameObject; }

    /// <summary>
    /// The touch moves in six equal steps, at i/6 of the way. No frames run between the steps. When
    /// release is false, the finger stays down so the test can look at the board mid-drag.
    /// </summary>
    private void Drag(Vector2 from, Vector2 to, bool release = true)
    {
        host.Touch(TouchPhase.Began, from.x, from.y);
        for (int i = 1; i <= 6; i++) host.Touch(TouchPhase.Moved, from.x + (to.x - from.x) * i / 6, from.y + (to.y - from.y) * i / 6);
        if (release) host.Touch(TouchPhase.Ended, to.x, to.y);
    }

    private void OpenOptions() { host.Click("ButtonOptions"); }

    [Fact]
    public void OpeningAMatchBuildsTheGridTheBarAndTheClock()
    {
        Game.prefsManager.SetSelectedLanguage(WordfitLanguageType.ES);
        OpenBoard("Easy", 2);

        Assert.Equal(WordfitLanguageType.ES, Match.boardLangType);
        // Every square of every slot must lie between the top of the bar and y 1760, and between x
        // 0 and 1080.
        float barTop = MatchUI.GetWordAreaTopmostY();
        for (int slot = 0; slot < Match.numWords; slot++)
        {
            WordfitGridSlot s = Match.gridSlots[slot];
            for (int i = 0; i < s.wordSize; i++)
            {
                Vector2 p = Square(Line(s, i), Col(s, i));
                Assert.InRange(p.y, barTop, 1760);
                Assert.InRange(p.x, 0, 1080);
            }
            // A slot with a negative hint index has no hint. Otherwise its hint square must be a
            // hint letter whose sprite is named after the unaccented letter.
            if (s.hintIndex < 0) continue;
            WordfitWorldSquare hint = MatchUI.GetWorldGridSquare(Line(s, s.hintIndex), Col(s, s.hintIndex));
            Assert.True(hint.IsHintLetter());
            Assert.Equal(Match.correctWordsUnnaccented[slot][s.hintIndex].ToString(), LetterOf(Line(s, s.hintIndex), Col(s, s.hintIndex)).GetComponent<SpriteRenderer>().sprite.name);
        }
        string[] bar = BarWords();
        // The bar orders words by length, then by unaccented text in ordinal order.
        Assert.Equal(Match.correctWordsOriginalAccented.OrderBy(w => w.Length).ThenBy(w => WordfitUtil.RemoveAccentsDiacritics(w), System.StringComparer.Ordinal).ToArray(), bar);
        Assert.Equal("Opciones", Label("ButtonOptions"));
        Assert.Contains("[ads] banner shown", Printed);
        host.Frames(60);
        // The clock may show either the current time or the time a quarter second earlier, so the
        // check holds whichever of those it last wrote.
        Assert.Contains(TextOf("Clock"), new[] { (int)Match.currentTimeSeconds, (int)(Match.currentTimeSeconds - 0.25f) }.Select(WordfitUtil.FormatMinutesSecondsString));
        Assert.NotEqual("00:00", TextOf("Clock"));
    }

    [Fact]
    public void HintLettersFadeInOnAFreshMatch()
    {
        host.Click("ButtonEasy");
        host.Click("BoardElem_2");
        // Square (1, 1) holds a hint. Its letter starts under half opacity and is above 0.9 after
        // 90 frames, which is three seconds.
        SpriteRenderer hint = LetterOf(1, 1).GetComponent<SpriteRenderer>();
        Assert.True(hint.color.a < 0.5f);

        host.Frames(30 * 3);
        Assert.True(hint.color.a > 0.9f);
    }

    [Fact]
    public void NumbersBoardsShowDigitsAndSymbolBoardsShowImages()
    {
        // One press to the right from WORDS gives NUMBERS. After leaving the match, a second press
        // gives SYMBOLS.
        host.Click("ButtonModeRight");
        host.Frames(30);
        OpenBoard("Easy", 2);
        Assert.All(BarWords(), w => Assert.True(w.All(char.IsDigit)));

        OpenOptions();
        host.Click("ButtonExitMatch");
        host.Click("ButtonModeRight");
        host.Frames(30);
        OpenBoard("Easy", 2);
        WordfitWordOnPanel word = Find<WordfitWordOnPanel>();
        Assert.False(word.GetComponentInChildren<Text>() != null && word.GetComponentInChildren<Text>().enabled);
        // A symbol word shows one image per letter instead of text, and each image's sprite name
        // starts with the board's symbol type.
        Assert.Equal(Match.correctWordsUnnaccented[word.wordIndex].Length, word.linkGroupForSymbols.transform.childCount);
        Assert.StartsWith(Match.boardSymbolType.ToString(), word.linkGroupForSymbols.transform.GetChild(0).GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void DraggingAWordPreviewsHighlightsAndPlacesItOrSendsItBack()
    {
        OpenBoard("Easy", 2);
        Drag(OnBar(FIT).Value, Square(7, 3), false);
        host.Frames(2);

        Assert.NotNull(MatchUI.currentDraggedFloatingWord);
        Assert.Equal(0f, Tint(7, 3).b);
        Assert.True(Tint(2, 1).g < 0.5f);
        Assert.Equal("I", LetterOf(7, 3).GetComponent<SpriteRenderer>().sprite.name);
        host.Touch(TouchPhase.Ended, Square(7, 3).x, Square(7, 3).y);
        Assert.Equal("FIT", Match.placedWords[FIT]);
        Assert.Contains("[sound] word_lock_0", Printed);
        Assert.Equal(Color.white, Tint(7, 3));

        // GOV dropped on (0, 4) is refused. After 30 frames it is back on the bar, with only one
        // copy of it.
        Drag(OnBar(GOV).Value, Square(0, 4));
        Assert.Contains("[sound] wrong_placement", Printed);
        Assert.Null(Match.placedWords[GOV]);
        host.Frames(30);
        Assert.NotNull(OnBar(GOV));
        Assert.Equal(1, Engine.LiveComponents().OfType<WordfitWordOnPanel>().Count(w => w.wordIndex == GOV));

        // A touch that the system cancels ends the drag as a release does.
        Drag(OnBar(GOV).Value, Square(0, 4), false);
        host.Touch(TouchPhase.Canceled, Square(0, 4).x, Square(0, 4).y);
        Assert.Null(MatchUI.currentDraggedFloatingWord);
    }

    [Fact]
    public void TappingASquareSelectsItsSlotThenTheCrossingOneAndTappingAWordPlacesIt()
    {
        OpenBoard("Easy", 2);
        // Square (1, 1) lies in both GUANO and GOT. The first tap selects GUANO and filters the
        // bar to five letters, and a second tap selects the crossing GOT, whose words have three
        // letters.
        Tap(Square(1, 1));
        host.Frames(1);
        Assert.Equal(GUANO, MatchUI.currentClickedSlotIndex);
        Assert.All(BarWords(), w => Assert.Equal(5, w.Length));
        Assert.Contains("[sound] slot_selected", Printed);

        Tap(Square(1, 1));
        host.Frames(1);
        Assert.Equal(GOT, MatchUI.currentClickedSlotIndex);
        Assert.All(BarWords(), w => Assert.Equal(3, w.Length));
        Tap(OnBar(GOT).Value);
        Assert.Equal("GOT", Match.placedWords[GOT]);

        Place(FEWEST);
        SelectSlot(SIP);
        ForgetPrinted();
        // POT does not fit the selected SIP slot, so nothing is placed.
        Tap(OnBar(POT).Value);
        Assert.Null(Match.placedWords[SIP]);
        Assert.Contains("[sound] wrong_placement", Printed);
    }

    [Fact]
    public void APlacedWordIsDraggedToAnotherSlotOrBackToTheBar()
    {
        OpenBoard("Easy", 2);
        Place(FIT);

        // Dropping a placed word on a square of another slot moves it there. FIT moves into GOV's
        // slot and leaves its own slot empty.
        Drag(Square(7, 3), Square(7, 1));
        Assert.Null(Match.placedWords[FIT]);
        Assert.Equal("FIT", Match.placedWords[GOV]);

        // A drop at (540, 250), away from the grid, sends the word back to the bar.
        Drag(Square(7, 1), new Vector2(540, 250));
        host.Frames(30);
        Assert.Null(Match.placedWords[GOV]);
        Assert.NotNull(OnBar(FIT));
    }

    [Fact]
    public void TheRubberErasesTheSelectedSlotsWordAndShowsOnlyWhileThereIsOne()
    {
        OpenBoard("Easy", 2);
        Assert.False(Shown("ButtonRubber"));
        Place(FIT);
        // The rubber button shows within 15 frames of a placement, and hides again within 15
        // frames of an erase.
        host.Frames(15);
        Assert.True(Shown("ButtonRubber"));

        host.Click("ButtonRubber");
        Assert.Null(Match.placedWords[FIT]);
        Assert.Contains("[sound] sound_rubber", Printed);
        host.Frames(15);
        Assert.False(Shown("ButtonRubber"));
    }

    [Fact]
    public void ASlotThatCrossingWordsCompleteCountsAsPlacedAndTheRubberLeavesIt()
    {
        // Easy board 4: ADO, with its D a hint, is completed by AROUSING and HOP.
        OpenBoard("Easy", 4);
        // After slots 3 and 6 are placed and 30 frames pass, slot 5 counts as holding ADO.
        Place(3);
        Place(6);
        host.Frames(30);
        Assert.Equal("ADO", Match.placedWords[5]);

        Tap(Square(1, 4));
        host.Frames(15);
        Assert.Equal(5, MatchUI.currentClickedSlotIndex);
        host.Click("ButtonRubber");
        Assert.Equal("ADO", Match.placedWords[5]);
    }

    [Fact]
    public void FiltersShowOneSizeAndHideWhereNoWordIsLeft()
    {
        OpenBoard("Easy", 2);
        // Board 2 has no four-letter or eight-letter words, so those filters are hidden.
        Assert.False(Shown("ButtonFilter4"));
        Assert.False(Shown("ButtonFilter8"));

        host.Click("ButtonFilter5");
        // Pressing 5 and then 7 leaves both sizes on the bar, with the fives first.
        Assert.Equal(new[] { "BRAWN", "GUANO", "VITAL" }, BarWords());
        host.Click("ButtonFilter7");
        Assert.Equal(new[] { "BRAWN", "GUANO", "VITAL", "ENSNARE" }, BarWords());
        host.Click("ButtonFilterAll");
        Assert.Equal(14, BarWords().Length);

        // Placing slots 0 to 8 leaves at most five words. All size filters then hide, even though
        // the words left (GOT, SIP, INT, RUT, JAR) all have three letters, and only All stays.
        for (int slot = 0; slot < 9; slot++) Place(slot);
        host.Frames(30);
        Assert.True(Match.numWords - Match.GetNumberOfWordsPlaced() <= 5);
        Assert.True(Shown("ButtonFilterAll"));
        Assert.False(new[] { 3, 4, 5, 6, 7, 8 }.Any(size => Shown("ButtonFilter" + size)));
    }

    [Fact]
    public void TheMatchIsSavedAndComesBackWithItsWordsAndTime()
    {
        OpenBoard("Easy", 2);
        host.Frames(60);
        Place(FIT);
        host.Frames(20);
        WordfitRawBoardSave saved = Game.databaseManager.LoadMatchFullSaveRawData(2, WordfitDifficultyType.EASY, WordfitPlayModeType.WORDS, WordfitLanguageType.EN, Match.numWords);
        Assert.Equal("FIT", saved.placedWords[FIT]);

        // After 31 more seconds, the header save holds at least 30 seconds of play.
        host.Frames(30 * 31);
        saved = Game.databaseManager.LoadMatchHeaderOnlyRawData(2, WordfitDifficultyType.EASY, WordfitPlayModeType.WORDS, WordfitLanguageType.EN);
        Assert.True(saved.saveCurrentTime >= 30);

        OpenOptions();
        host.Click("ButtonExitMatch");
        // Reopening the board through its continue mark restores the words and the clock within
        // one second.
        int time = (int)Match.currentTimeSeconds;
        host.Click("ButtonEasy");
        Assert.True(Find<WordfitSelectBoardElement>("BoardElem_2").linkTextContinue.gameObject.activeSelf);
        host.Click("BoardElem_2");
        Assert.Equal("FIT", Match.placedWords[FIT]);
        Assert.InRange(Match.currentTimeSeconds, time, time + 1);
        Assert.Equal("F", LetterOf(6, 3).GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void FinishingSavesTheBestTimeCountsTheMatchAndOpensTheBoardList()
    {
        OpenBoard("Easy", 2);
        FinishBoard();

        Assert.True(Match.finished);
        Assert.Contains("[sound] win_game", Printed);
        Assert.Equal("SceneSelectBoard", Engine.activeScene);
        Assert.Equal(1, Game.prefsManager.GetNumMatchesFinished());
        WordfitRawBoardSave saved = Game.databaseManager.LoadMatchHeaderOnlyRawData(2, WordfitDifficultyType.EASY, WordfitPlayModeType.WORDS, WordfitLanguageType.EN);
        // Finishing resets the saved running time to 0 and keeps a best time of 1 to 60 seconds.
        Assert.Equal(0, saved.saveCurrentTime);
        Assert.InRange(saved.saveBestTime, 1, 60);
    }

    [Fact]
    public void OptionsToggleSoundRestartAfterConfirmAndLeaveWithASave()
    {
        OpenBoard("Easy", 2);
        Place(FIT);
        // The back key opens the options panel and closes it again.
        host.Back();
        Assert.True(Shown("PanelOptions"));
        host.Back();
        Assert.False(Shown("PanelOptions"));

        OpenOptions();
        host.Click("ButtonSoundOn");
        Assert.False(Game.prefsManager.IsSoundEnabled());
        Assert.True(Shown("ButtonSoundOff"));
        ForgetPrinted();
        host.Click("ButtonCloseOptions");
        Place(GOT);
        // With sound off, placing a word prints no sound line.
        Assert.DoesNotContain("[sound]", Printed);

        OpenOptions();
        host.Click("ButtonRestart");
        Assert.True(Shown("PanelConfirmRestart"));
        host.Click("ButtonConfirmRestart");
        Assert.Equal(0, Match.GetNumberOfWordsPlaced());
        Assert.False(LetterOf(7, 3).activeSelf);

        Place(FIT);
        host.Frames(90);
        OpenOptions();
        // Leaving through the options saves the match, so FIT is in the full save even after
        // returning to the menu.
        host.Click("ButtonExitMatch");
        Assert.Equal("SceneMainMenu", Engine.activeScene);
        Assert.Equal("FIT", Game.databaseManager.LoadMatchFullSaveRawData(2, WordfitDifficultyType.EASY, WordfitPlayModeType.WORDS, WordfitLanguageType.EN, Match.numWords).placedWords[FIT]);
    }

    [Fact]
    public void TheTutorialShowsAtTheStartOfTheFirstEasyBoardOnly()
    {
        host.Click("ButtonEasy");
        host.Click("BoardElem_1");
        Assert.True(Shown("PanelTutorial"));
        // The tutorial hand's animator plays "Drag Friend". The tutorial appears on easy board 1
        // but not on board 2.
        Assert.Equal("Drag Friend", Find<Animator>("TutorialHand").playingState);

        host.Click("ButtonCloseTutorial");
        OpenOptions();
        host.Click("ButtonExitMatch");
        OpenBoard("Easy", 2);
        Assert.False(Shown("PanelTutorial"));
    }

    [Fact]
    public void TheBannerShowsInAMatchLiftsTheBarAndTheHideButtonHidesIt()
    {
        OpenBoard("Easy", 2);
        Assert.Contains("[ads] banner shown", Printed);
        // With the banner shown, the bar sits at 50 + 30 + 30 + 165 = 275. After the banner is
        // hidden it sits at 30 + 165 = 195, which is 80 lower.
        Assert.Equal(50 + 30 + 30 + 165, Find<RectTransform>("BottomWordsArea").anchoredPosition.y);
        Assert.True(Shown("ButtonHideBanner"));

        host.Click("ButtonHideBanner");
        host.Frames(30);
        Assert.Contains("[ads] banner hidden", Printed);
        Assert.Equal(30 + 165, Find<RectTransform>("BottomWordsArea").anchoredPosition.y);
        Assert.False(Shown("ButtonHideBanner"));

        OpenOptions();
        host.Click("ButtonExitMatch");
        ForgetPrinted();
        // Hiding the banner lasts only for that match: the next match shows it again, and leaving
        // the match hides it.
        OpenBoard("Easy", 2);
        Assert.Contains("[ads] banner shown", Printed);
        OpenOptions();
        host.Click("ButtonExitMatch");
        Assert.Contains("[ads] banner hidden", Printed);
    }

    [Fact]
    public void EveryActionHasItsSound()
    {
        OpenBoard("Easy", 2);
        ForgetPrinted();
        SelectSlot(FIT);
        Assert.Contains("[sound] slot_selected", Printed);
        Tap(OnBar(FIT).Value);
        host.Frames(20);
        Assert.Contains("[sound] word_lock_0", Printed);
        // Within 20 frames of a placement, both the lock sound and the single-letter sound are
        // printed.
        Assert.Contains("[sound] subtle_single_letter", Printed);
        OpenOptions();
        Assert.Contains("[sound] button_press", Printed);
    }

    [Fact]
    public void ErrorsAreReportedToAnalytics()
    {
        // A database file without its tables.
        File.WriteAllText(Path.Combine(folder, "matchsave.db"), "");
        Restart();

        // The empty database file makes reading the version fail, and that failure is printed as
        // an analytics error event with code DB_GET_VERSION.
        Assert.Contains("[analytics] ERROR code=DB_GET_VERSION", Printed);
    }
}
