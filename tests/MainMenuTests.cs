/*
 * Tests of the main menu, driven through the host's clicks, back key and frames. They check the
 * texts and images found by object name, the language and play mode cycles, the switch to the
 * board list, the menu's save files and PlayerPrefs counters, and the lines the game prints for
 * sounds and ads.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests : GameTest
{
    [Fact]
    public void OpeningTheMenuShowsTheLanguageAndModeTranslatedAndCountsTheRun()
    {
        // The language is saved and then read back by a new run, so the whole menu is built in
        // French.
        Game.prefsManager.SetSelectedLanguage(WordfitLanguageType.FR);
        Restart();

        Assert.Equal("Français", TextOf("LanguageName"));
        Assert.Equal("mots", TextOf("PlayModeTitle"));
        Assert.Equal("Choisissez une difficulté", TextOf("ChooseDifficulty"));
        Assert.Equal("Facile", Label("ButtonEasy"));
        Assert.Equal(1f, Find<Image>("ImageModeWords").color.a);
        Assert.Equal(0f, Find<Image>("ImageModeNumbers").color.a);
        // The mode image's z rotation changes within ten frames, so the image keeps moving while
        // the menu is idle.
        float tilt = GameObject.Find("ImageModeWords").transform.eulerAngles.z;
        host.Frames(10);
        Assert.NotEqual(tilt, GameObject.Find("ImageModeWords").transform.eulerAngles.z);
        Assert.True(File.Exists(Path.Combine(folder, "matchsave.db")));
        // Two runs have used this data so far, the first host and the one made by Restart.
        Assert.Equal(2, PlayerPrefs.GetInt("PREF_NUM_EXECUTIONS"));
        Assert.DoesNotContain("[ads] banner shown", Printed);
        host.Click("ButtonLanguageLeft");
        Assert.Contains("[sound] button_press", Printed);

        // A manager placed in a scene, awake before anyone asks for it, gets the managers too.
        Engine.Reset();
        new GameObject("PlacedManager", typeof(WordfitGameManager));
        Assert.NotNull(Game.adsManager);
        Assert.NotNull(Game.soundManager);
    }

    [Fact]
    public void TheLanguageCyclesBothWaysAndIsKept()
    {
        // From English, four presses to the right return to English, and one press to the left
        // gives French. The cycle is therefore English, Spanish, Portuguese, French, and it wraps
        // around at both ends.
        host.Click("ButtonLanguageRight");
        Assert.Equal("Español", TextOf("LanguageName"));
        Assert.Equal("palabras", TextOf("PlayModeTitle"));
        Assert.Equal("Elige una dificultad", TextOf("ChooseDifficulty"));
        host.Click("ButtonLanguageRight");
        Assert.Equal("Português", TextOf("LanguageName"));
        host.Click("ButtonLanguageRight");
        host.Click("ButtonLanguageRight");
        Assert.Equal("English", TextOf("LanguageName"));
        Assert.Equal("Choose a difficulty", TextOf("ChooseDifficulty"));
        host.Click("ButtonLanguageLeft");
        Assert.Equal("Français", TextOf("LanguageName"));

        Restart();
        Assert.Equal("Français", TextOf("LanguageName"));
    }

    [Fact]
    public void ThePlayModeSlidesAndIgnoresPressesDuringTheSlide()
    {
        host.Click("ButtonModeRight");
        Assert.Equal(WordfitPlayModeType.NUMBERS, Game.selectedPlayMode);
        Assert.Equal("numbers", TextOf("PlayModeTitle"));
        // This second press comes during the slide and is ignored, so the mode stays NUMBERS.
        host.Click("ButtonModeRight");
        Assert.Equal(WordfitPlayModeType.NUMBERS, Game.selectedPlayMode);

        // After 30 frames the slide has ended: the new mode's image is fully opaque and centred
        // within one unit.
        host.Frames(30);
        Assert.Equal(1f, Find<Image>("ImageModeNumbers").color.a);
        Assert.Equal(0f, Find<Image>("ImageModeWords").color.a);
        Assert.InRange(GameObject.Find("ImageModeNumbers").transform.localPosition.x, -1f, 1f);

        // From NUMBERS, one press to the left gives WORDS, and after the slide a second press
        // gives SYMBOLS. So a left press from WORDS wraps to SYMBOLS.
        host.Click("ButtonModeLeft");
        host.Frames(30);
        host.Click("ButtonModeLeft");
        Assert.Equal(WordfitPlayModeType.SYMBOLS, Game.selectedPlayMode);
        Assert.Equal("symbols", TextOf("PlayModeTitle"));
    }

    [Fact]
    public void PickingADifficultyOpensItsBoardList()
    {
        host.Click("ButtonHard");

        Assert.Equal("SceneSelectBoard", Engine.activeScene);
        Assert.Equal(WordfitDifficultyType.HARD, Game.selectedDifficulty);
        Assert.Equal("1", Find<WordfitSelectBoardElement>("BoardElem_1").linkBoardNumber.text);
    }

    [Fact]
    public void TheBackKeyQuits()
    {
        host.Back();

        Assert.True(host.HasQuit);
    }

    [Fact]
    public void ATextButtonsTextMovesDownWhilePressed()
    {
        GameObject button = GameObject.Find("ButtonEasy");
        Text label = button.GetComponentInChildren<Text>();

        // SendPointer runs the button's triggers without any touch. The label sits 10 units lower
        // while the button is pressed and returns to 0 when it is released.
        EventSystem.SendPointer(button, EventTriggerType.PointerDown);
        Assert.Equal(-10f, label.rectTransform.localPosition.y);
        EventSystem.SendPointer(button, EventTriggerType.PointerUp);
        Assert.Equal(0f, label.rectTransform.localPosition.y);
    }
}
