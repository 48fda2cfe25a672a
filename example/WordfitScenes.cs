// The example host's scenes: what the editor holds for each scene that the scripts load by name,
// built in code on the engine stand-in with only the objects, components, links and names that
// the scripts use. Sprites are named blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Register maps each scene name to a builder. Every builder runs through Build, which resets the
/// two lists, builds the parts all scenes share, runs the scene's own builder and then gives the
/// lists to the helper components.
/// </summary>
public static class WordfitScenes
{
    /// <summary>
    /// Every labelled button made during the current Build. The list is handed to
    /// WordfitTextButtonsHelper as it is.
    /// </summary>
    private static List<Button> textButtons;
    /// <summary>
    /// Labels made with translate set during the current Build, copied into
    /// WordfitTranslationElementsPool.
    /// </summary>
    private static List<Text> translatedTexts;

    public static void Register()
    {
        // Keys are the names the scripts load. Setting them by key means a second Register
        // replaces the builders instead of adding to them.
        Engine.sceneBuilders["SceneMainMenu"] = () => Build(BuildMainMenu);
        Engine.sceneBuilders["SceneSelectBoard"] = () => Build(BuildSelectBoard);
        Engine.sceneBuilders["SceneMatch"] = () => Build(BuildMatch);
        Engine.sceneBuilders["SceneBoardGen"] = () => Build(BuildBoardGen);
    }

    /// <summary>What every scene has: its camera, an event system, its canvas, and the texts to translate and the text buttons.</summary>
    private static void Build(Action<RectTransform> buildContents)
    {
        // New lists for each scene, so items from the last scene never reach the new helpers, and
        // the old helper keeps its own list.
        textButtons = new List<Button>();
        translatedTexts = new List<Text>();
        new GameObject("EventSystem", typeof(EventSystem));
        GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(ScreenTransitionImageEffect));
        // The camera sits at z = -10, behind the world objects left at z = 0.
        camera.transform.localPosition = new Vector3(0, 0, -10);
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        RectTransform canvasRect = (RectTransform)canvas.transform;
        // The canvas is sized to the screen and centred on it, at (540, 960) on the 1080 by 1920
        // screen.
        canvasRect.sizeDelta = new Vector2(Screen.width, Screen.height);
        canvasRect.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        // The contents are built before the helpers, so both lists are complete when the helpers
        // receive them.
        buildContents(canvasRect);
        GameObject helpers = new GameObject("SceneHelpers", typeof(WordfitTranslationElementsPool), typeof(WordfitTextButtonsHelper));
        helpers.GetComponent<WordfitTranslationElementsPool>().translationElements = translatedTexts.ToArray();
        helpers.GetComponent<WordfitTextButtonsHelper>().textButtons = textButtons;
    }

    // ================================================= HELPERS

    private static RectTransform UI(string name, Transform parent, float x, float y, float w, float h, params Type[] components)
    {
        // RectTransform comes first, followed by the component types asked for.
        RectTransform rt = (RectTransform)new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray()).transform;
        // A null parent leaves the object at the root, which is how the prefab roots are made.
        // Passing false keeps the local values set below.
        rt.SetParent(parent, false);
        rt.sizeDelta = new Vector2(w, h);
        rt.anchoredPosition = new Vector2(x, y);
        return rt;
    }

    private static RectTransform Stretch(RectTransform rt)
    {
        // Anchors at the parent's corners, with zero size delta and zero offset, make the rect
        // fill its parent exactly.
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = new Vector2(1, 1);
        rt.sizeDelta = Vector2.zero;
        rt.anchoredPosition = Vector2.zero;
        return rt;
    }

    /// <summary>
    /// A label is 800 by 80 and translated unless told otherwise. With translate false it stays out
    /// of the translation list.
    /// </summary>
    private static Text Label(string name, Transform parent, string text, float x, float y, float w = 800, float h = 80, bool translate = true)
    {
        Text label = UI(name, parent, x, y, w, h, typeof(Text)).GetComponent<Text>();
        label.text = text;
        if (translate) translatedTexts.Add(label);
        return label;
    }

    private static Image Picture(string name, Transform parent, string sprite, float x, float y, float w, float h)
    {
        Image image = UI(name, parent, x, y, w, h, typeof(Image)).GetComponent<Image>();
        // A null sprite name leaves the image with no sprite.
        image.sprite = sprite == null ? null : Sprite.Blank(sprite);
        return image;
    }

    /// <summary>A button wired to a handler as the editor wires it; with a label it is a text button.</summary>
    private static Button MakeButton(string name, Transform parent, string label, float x, float y, float w, float h, UnityEngine.Object target, string handler)
    {
        Button button = UI(name, parent, x, y, w, h, typeof(Image), typeof(Button)).GetComponent<Button>();
        // The handler is named by target and method, like one picked in the inspector.
        button.onClick.AddPersistentListener(target, handler);
        if (label != null)
        {
            // The label fills the button and is translated only if it contains a letter: "Easy",
            // "All" and "x" are translated, while "<", ">" and "3" are not. Every labelled button
            // still counts as a text button.
            Stretch(Label("Text", button.transform, label, 0, 0, 0, 0, label.Any(char.IsLetter)).rectTransform);
            textButtons.Add(button);
        }
        return button;
    }

    private static Sprite[] Atlas(string prefix, int count)
    {
        // Sprites are named with the prefix plus A, B and so on: Atlas("FLAG_", 9) gives FLAG_A to
        // FLAG_I, and Atlas("", 26) gives A to Z, which Show prints as the letters.
        return Enumerable.Range(0, count).Select(i => Sprite.Blank(prefix + (char)('A' + i))).ToArray();
    }

    private static Sprite[] SpritesByMode(string prefix)
    {
        // Three sprites, with the suffixes _words, _numbers and _symbols in that order.
        return new[] { Sprite.Blank(prefix + "_words"), Sprite.Blank(prefix + "_numbers"), Sprite.Blank(prefix + "_symbols") };
    }

    private static T Prefab<T>(GameObject root) where T : Component
    {
        // The root is made a prefab and then asked for T. Prefab<Transform> gives back the root
        // itself.
        Engine.MakePrefab(root);
        return root.GetComponent<T>();
    }

    // ================================================= SCENES

    private static void BuildMainMenu(RectTransform canvas)
    {
        // The menu script has its own object outside the canvas and reaches the canvas through
        // linkCanvas.
        WordfitMainMenuUIScript menu = new GameObject("MainMenuUI", typeof(WordfitMainMenuUIScript)).GetComponent<WordfitMainMenuUIScript>();
        menu.linkCanvas = canvas.gameObject;
        // The language name and the play mode title are not translated; every other label on this
        // screen is.
        menu.linkLanguageName = Label("LanguageName", canvas, "English", 0, 750, 600, 80, false);
        MakeButton("ButtonLanguageLeft", canvas, "<", -400, 750, 120, 120, menu, "HandleClickChangeLanguageLeft");
        MakeButton("ButtonLanguageRight", canvas, ">", 400, 750, 120, 120, menu, "HandleClickChangeLanguageRight");
        // The three mode pictures share one place and size.
        menu.linkImageModeWords = Picture("ImageModeWords", canvas, "mode_words", 0, 350, 500, 500).gameObject;
        menu.linkImageModeNumbers = Picture("ImageModeNumbers", canvas, "mode_numbers", 0, 350, 500, 500).gameObject;
        menu.linkImageModeSymbols = Picture("ImageModeSymbols", canvas, "mode_symbols", 0, 350, 500, 500).gameObject;
        MakeButton("ButtonModeLeft", canvas, "<", -450, 350, 120, 120, menu, "HandleClickChangePlayModeLeft");
        MakeButton("ButtonModeRight", canvas, ">", 450, 350, 120, 120, menu, "HandleClickChangePlayModeRight");
        menu.linkPlayModeTitleText = Label("PlayModeTitle", canvas, "words", 0, 30, 600, 80, false);
        Label("ChooseDifficulty", canvas, "Choose a difficulty", 0, -150);
        MakeButton("ButtonEasy", canvas, "Easy", 0, -300, 500, 120, menu, "HandleClickDifficultyEasy");
        MakeButton("ButtonMedium", canvas, "Medium", 0, -450, 500, 120, menu, "HandleClickDifficultyMedium");
        MakeButton("ButtonHard", canvas, "Hard", 0, -600, 500, 120, menu, "HandleClickDifficultyHard");
        MakeButton("ButtonInsane", canvas, "Insane", 0, -750, 500, 120, menu, "HandleClickDifficultyInsane");
    }

    private static void BuildSelectBoard(RectTransform canvas)
    {
        WordfitSelectBoardUIController controller = new GameObject("SelectBoardUIController", typeof(WordfitSelectBoardUIController)).GetComponent<WordfitSelectBoardUIController>();
        controller.linkCanvas = canvas.gameObject;
        controller.linkBoardBookBkgOpen = SpritesByMode("book_open");
        controller.linkBoardBookBkgClosed = SpritesByMode("book_closed");
        controller.linkBoardBookBkgOpenPressed = SpritesByMode("book_open_pressed");
        controller.linkBoardBookBkgClosedPressed = SpritesByMode("book_closed_pressed");
        Label("Title", canvas, "Select a board", 0, 860);

        // Three columns of 300 and two rows fit; a third row would reach the container's bottom.
        RectTransform boards = UI("BoardsContainer", canvas, 0, 250, 960, 900, typeof(GridLayoutGroup));
        boards.GetComponent<GridLayoutGroup>().cellSize = new Vector2(300, 300);
        boards.GetComponent<GridLayoutGroup>().spacing = new Vector2(30, 30);
        controller.linkContainerForBoards = boards.gameObject;

        // The board element is built without a parent and then made a prefab. Its click goes to
        // its own element script.
        RectTransform element = UI("BoardElement", null, 0, 0, 300, 300, typeof(Image), typeof(Button), typeof(WordfitSelectBoardElement));
        WordfitSelectBoardElement elementScript = element.GetComponent<WordfitSelectBoardElement>();
        element.GetComponent<Button>().onClick.AddPersistentListener(elementScript, "HandleClickedBoard");
        elementScript.linkBoardNumber = Label("BoardNumber", element, "1", 0, 60, 200, 80, false);
        elementScript.linkElementModeIcon = Picture("ModeIcon", element, "mode_icon", -100, 100, 60, 60);
        elementScript.linkStar = Picture("Star", element, "star", 100, 100, 60, 60);
        // The best time and the continue text share one place.
        elementScript.linkTextBestTime = Label("BestTime", element, "00:00", 0, -60, 280, 60, false);
        elementScript.linkTextContinue = Label("Continue", element, "continue", 0, -60, 280, 60, false);
        // The category starts empty, so Show leaves it out until text is set.
        elementScript.linkTextCategory = Label("Category", element, "", 0, -110, 280, 60, false);
        controller.linkPrefabForBoardElement = Prefab<Transform>(element.gameObject).gameObject;

        controller.linkBigStarForMatchEnd = Picture("BigStar", canvas, "star", 0, 0, 300, 300);
        // The big star starts hidden.
        controller.linkBigStarForMatchEnd.gameObject.SetActive(false);
        controller.linkButtonPrevPage = MakeButton("ButtonPrevPage", canvas, "Previous", -300, -350, 400, 120, controller, "HandleClickedPrevPage").gameObject;
        controller.linkButtonNextPage = MakeButton("ButtonNextPage", canvas, "Next", 300, -350, 400, 120, controller, "HandleClickedNextPage").gameObject;
        MakeButton("ButtonBack", canvas, "Back", 0, -800, 400, 120, controller, "HandleClickedReturnToMainMenu");

        // The rate panel holds its own text and two buttons, and all of them report to the
        // controller.
        RectTransform rate = UI("PanelRateTheGame", canvas, 0, 0, 900, 600, typeof(Image));
        Label("RateText", rate, "Enjoying the game? Rate it!", 0, 150);
        MakeButton("ButtonRateAccept", rate, "Rate now", 0, -50, 500, 120, controller, "HandleClickedRateGameAccept");
        MakeButton("ButtonRateReject", rate, "Not now", 0, -200, 500, 120, controller, "HandleClickedRateGameReject");
        controller.linkPanelRateTheGame = rate.gameObject;
    }

    private static void BuildMatch(RectTransform canvas)
    {
        // Four scripts share one object. Below, the bar, the touch handler and the panels are each
        // linked to the match script or the canvas.
        GameObject controllerObject = new GameObject("WordfitMatchUIController", typeof(WordfitMatchUIScript), typeof(WordfitMatchUITopBar), typeof(WordfitMatchUITouchHandler), typeof(WordfitMatchUIPanels));
        WordfitMatchUIScript match = controllerObject.GetComponent<WordfitMatchUIScript>();
        WordfitMatchUITopBar bar = controllerObject.GetComponent<WordfitMatchUITopBar>();
        WordfitMatchUITouchHandler touch = controllerObject.GetComponent<WordfitMatchUITouchHandler>();
        WordfitMatchUIPanels panels = controllerObject.GetComponent<WordfitMatchUIPanels>();

        new GameObject("WorldBkgImage", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = Sprite.Blank("world_bkg", 10);
        GameObject grid = new GameObject("WorldSquareGrid");
        match.linkWorldSquareGrid = grid;
        // Letters A to Z, and numbers named by their digit from 0 to 9.
        match.linkAtlasLetters = Atlas("", 26);
        match.linkAtlasNumbers = Enumerable.Range(0, 10).Select(i => Sprite.Blank(i.ToString())).ToArray();
        // Each symbol set gets its own atlas, of 18 or 9 sprites.
        match.linkAtlasSymbolsFoodAndDrink = Atlas("FOOD_AND_DRINK_", 18);
        match.linkAtlasSymbolsSportAndProfessions = Atlas("SPORT_AND_PROFESSIONS_", 18);
        match.linkAtlasSymbolsMusicalInstruments = Atlas("MUSICAL_INSTRUMENT_", 18);
        match.linkAtlasSymbolsFlags = Atlas("FLAG_", 9);
        match.linkAtlasSymbolsAnimals = Atlas("ANIMALS_", 9);
        match.linkAtlasSymbolsVehicles = Atlas("VEHICLE_", 9);
        match.linkAtlasSymbolsTools = Atlas("TOOL_", 9);
        match.linkAtlasSymbolsSocialApps = Atlas("SOCIAL_APP_", 9);
        match.linkAtlasSymbolsVideoGames = Atlas("VIDEO_GAME_", 9);

        // The world square: its inner letter first, then its highlights.
        GameObject square = new GameObject("WorldSquare", typeof(SpriteRenderer), typeof(WordfitWorldSquare));
        square.GetComponent<SpriteRenderer>().sprite = Sprite.Blank("square");
        WordfitWorldSquare squareScript = square.GetComponent<WordfitWorldSquare>();
        // The letter is added first so that it is child 0, which Show reads.
        new GameObject("Letter", typeof(SpriteRenderer)).transform.SetParent(square.transform, false);
        squareScript.linkSelectedHighlightMiddle = new GameObject("HighlightMiddle", typeof(SpriteRenderer));
        squareScript.linkSelectedHighlightEnd = new GameObject("HighlightEnd", typeof(SpriteRenderer));
        squareScript.linkSelectedHighlightMiddle.transform.SetParent(square.transform, false);
        squareScript.linkSelectedHighlightEnd.transform.SetParent(square.transform, false);
        // Both highlights start inactive, so no square shows the '#' mark at first.
        squareScript.linkSelectedHighlightMiddle.SetActive(false);
        squareScript.linkSelectedHighlightEnd.SetActive(false);
        squareScript.linkStarSprite = Sprite.Blank("star");
        match.linkPrefabForWorldSquare = Prefab<Transform>(square).gameObject;

        // The top panel: clock, rubber and options.
        RectTransform top = UI("TopPanel", canvas, 0, 880, 1080, 160, typeof(Image));
        bar.linkClockText = Label("Clock", top, "00:00", 0, 0, 300, 80, false);
        // The rubber button has no label, so it is not a text button. It starts hidden.
        bar.linkRubberButton = MakeButton("ButtonRubber", top, null, -420, 0, 140, 120, bar, "HandleClickRubber").GetComponent<Image>();
        bar.linkRubberButton.gameObject.SetActive(false);
        MakeButton("ButtonOptions", top, "Options", 380, 0, 260, 120, panels, "HandleClickedShowOptionsPanel");
        match.linkTopPanel = top.gameObject;

        // The banner's area and, above it, the word bar with its filters and its scrolling words.
        RectTransform banner = UI("BottomBannerBkg", canvas, 0, 0, 1080, 0, typeof(Image));
        // The banner has zero height, is anchored at the bottom centre and takes no raycasts, so
        // it never catches touches.
        banner.anchorMin = banner.anchorMax = new Vector2(0.5f, 0);
        banner.GetComponent<Image>().raycastTarget = false;
        bar.linkBottomBannerBkg = banner.gameObject;
        RectTransform words = UI("BottomWordsArea", canvas, 0, 195, 1080, 330, typeof(Image));
        // The words area is anchored at the bottom centre of the canvas.
        words.anchorMin = words.anchorMax = new Vector2(0.5f, 0);
        bar.linkBottomWordsArea = words.gameObject;
        match.linkBottomWordsPanel = words.gameObject;
        // The seven filter buttons are spaced about 154 apart from -463 to 463, so 140-wide
        // buttons leave gaps of about 14.
        bar.linkTopButtonFilter3 = MakeButton("ButtonFilter3", words, "3", -463, 120, 140, 70, bar, "HandleClickedFilter3");
        bar.linkTopButtonFilter4 = MakeButton("ButtonFilter4", words, "4", -309, 120, 140, 70, bar, "HandleClickedFilter4");
        bar.linkTopButtonFilter5 = MakeButton("ButtonFilter5", words, "5", -154, 120, 140, 70, bar, "HandleClickedFilter5");
        bar.linkTopButtonFilter6 = MakeButton("ButtonFilter6", words, "6", 0, 120, 140, 70, bar, "HandleClickedFilter6");
        bar.linkTopButtonFilter7 = MakeButton("ButtonFilter7", words, "7", 154, 120, 140, 70, bar, "HandleClickedFilter7");
        bar.linkTopButtonFilter8 = MakeButton("ButtonFilter8", words, "8", 309, 120, 140, 70, bar, "HandleClickedFilter8");
        bar.linkTopButtonFilterAll = MakeButton("ButtonFilterAll", words, "All", 463, 120, 140, 70, bar, "HandleClickedFilterAll");
        bar.linkFilterButtonSpriteSelected = Sprite.Blank("filter_selected");
        bar.linkFilterButtonSpriteUnselected = Sprite.Blank("filter_unselected");
        bar.linkFilterAllButtonSpriteSelected = Sprite.Blank("filter_all_selected");
        bar.linkFilterAllButtonSpriteUnselected = Sprite.Blank("filter_all_unselected");
        RectTransform scroll = UI("WordsScroll", words, 0, -40, 1080, 250, typeof(Image), typeof(ScrollRect));
        bar.linkScrollRect = scroll.GetComponent<ScrollRect>();
        // The content is anchored at the left middle of the scroll rect, and the match script is
        // linked to its layout element.
        RectTransform content = UI("WordsContent", scroll, 540, 0, 1080, 250, typeof(HorizontalLayoutGroup), typeof(LayoutElement));
        content.anchorMin = content.anchorMax = new Vector2(0, 0.5f);
        content.GetComponent<HorizontalLayoutGroup>().spacing = 30;
        bar.linkScrollRect.content = content;
        bar.linkWordsContainer = content;
        match.linkContentForWordsLayoutElem = content.GetComponent<LayoutElement>();
        // Enumerable.Range(3, 6) gives the word lengths 3 to 8, so sizeAreas[0] is WordsSize3 and
        // sizeAreas[5] is WordsSize8.
        GameObject[] sizeAreas = Enumerable.Range(3, 6).Select(size => {
            RectTransform area = UI("WordsSize" + size, content, 0, 0, 0, 170, typeof(GridLayoutGroup));
            // Each area is set to a fixed row count, but the count itself is not set here.
            area.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.FixedRowCount;
            area.GetComponent<GridLayoutGroup>().spacing = new Vector2(10, 10);
            return area.gameObject;
        }).ToArray();
        bar.linkTopWordsAreaSize3 = sizeAreas[0];
        bar.linkTopWordsAreaSize4 = sizeAreas[1];
        bar.linkTopWordsAreaSize5 = sizeAreas[2];
        bar.linkTopWordsAreaSize6 = sizeAreas[3];
        bar.linkTopWordsAreaSize7 = sizeAreas[4];
        bar.linkTopWordsAreaSize8 = sizeAreas[5];
        bar.linkBannerHideButton = MakeButton("ButtonHideBanner", canvas, "x", 480, -920, 100, 60, bar, "HandleClickedCloseBanner").gameObject;

        // The drag area fills the canvas and has no components of its own. Show leaves out the
        // word under it.
        RectTransform dragArea = Stretch(UI("WordDragArea", canvas, 0, 0, 0, 0));
        bar.linkWordDragArea = dragArea.gameObject;
        match.linkWordDragArea = dragArea.gameObject;

        // The word on the bar.
        RectTransform word = UI("WordOnPanel", null, 0, 0, 150, 75, typeof(Image), typeof(Outline), typeof(WordfitWordOnPanel));
        word.GetComponent<Outline>().enabled = false;
        // Both the empty text and the symbol group fill the word, and Show reads whichever is in
        // use.
        Stretch(Label("Text", word, "", 0, 0, 0, 0, false).rectTransform);
        word.GetComponent<WordfitWordOnPanel>().linkGroupForSymbols = Stretch(UI("Symbols", word, 0, 0, 0, 0, typeof(HorizontalLayoutGroup))).gameObject;
        bar.linkPrefabForWordOnPanel = Prefab<Transform>(word.gameObject).gameObject;

        // The panels, over everything.
        RectTransform container = Stretch(UI("PanelsContainer", canvas, 0, 0, 0, 0, typeof(Image)));
        RectTransform options = UI("PanelOptions", container, 0, 0, 800, 1000, typeof(Image));
        Label("OptionsTitle", options, "Options", 0, 400);
        // Sound on and sound off share one place and one handler.
        panels.linkPanelOptionsButtonSoundOn = MakeButton("ButtonSoundOn", options, "Sound on", 0, 250, 600, 120, panels, "HandleClickedOptionsSound").gameObject;
        panels.linkPanelOptionsButtonSoundOff = MakeButton("ButtonSoundOff", options, "Sound off", 0, 250, 600, 120, panels, "HandleClickedOptionsSound").gameObject;
        MakeButton("ButtonRestart", options, "Restart board", 0, 80, 600, 120, panels, "HandleClickedOptionsShowPanelRestartMatch");
        MakeButton("ButtonExitMatch", options, "Exit match", 0, -90, 600, 120, panels, "HandleClickedOptionsExitMatch");
        MakeButton("ButtonCloseOptions", options, "Close", 0, -260, 600, 120, panels, "HandleClickedCloseAllPanels");
        RectTransform tutorial = UI("PanelTutorial", container, 0, 0, 800, 1000, typeof(Image));
        Label("TutorialText", tutorial, "Drag a word from the bar onto the grid", 0, 350);
        // The hand picture gets an Animator, which the tutorial script receives as its animation
        // controller.
        Animator hand = Picture("TutorialHand", tutorial, "hand", 0, 0, 200, 200).gameObject.AddComponent<Animator>();
        MakeButton("ButtonCloseTutorial", tutorial, "OK", 0, -350, 400, 120, panels, "HandleClickedCloseAllPanels");
        RectTransform restart = UI("PanelConfirmRestart", container, 0, 0, 800, 600, typeof(Image));
        Label("RestartText", restart, "Restart this board?", 0, 150);
        MakeButton("ButtonConfirmRestart", restart, "Yes", -180, -100, 300, 120, panels, "HandleClickedConfirmRestartBoard");
        MakeButton("ButtonCancelRestart", restart, "No", 180, -100, 300, 120, panels, "HandleClickedCloseAllPanels");
        panels.linkPanelsContainer = container.gameObject;
        panels.linkPanelOptions = options.gameObject;
        panels.linkPanelTutorial = tutorial.gameObject;
        panels.linkPanelConfirmRestart = restart.gameObject;
        panels.linkMatchUI = match;

        match.linkCanvas = canvas.gameObject;
        bar.linkCanvas = canvas.gameObject;
        touch.linkCanvas = canvas.gameObject;
        touch.linkMatchUIScript = match;

        // The tutorial script has its own object and reaches the panels and the hand through its
        // links.
        WordfitMatchTutorialScript tutorialScript = new GameObject("Tutorial", typeof(WordfitMatchTutorialScript)).GetComponent<WordfitMatchTutorialScript>();
        tutorialScript.linkMatchPanelsScript = panels;
        tutorialScript.linkAnimController = hand;
    }

    /// <summary>The board generator's scene, which the game never loads itself; its fields hold easy choices at first.</summary>
    private static void BuildBoardGen(RectTransform canvas)
    {
        WordfitBoardGenScript generator = new GameObject("BoardGen", typeof(WordfitBoardGenScript)).GetComponent<WordfitBoardGenScript>();
        generator.linkWorldSquareGrid = new GameObject("GenSquareGrid");
        GameObject square = new GameObject("GenSquare", typeof(SpriteRenderer), typeof(WordfitBoardGenSquare));
        WordfitBoardGenSquare squareScript = square.GetComponent<WordfitBoardGenSquare>();
        squareScript.linkInnerLetter = new GameObject("Letter", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        squareScript.linkInnerLetter.transform.SetParent(square.transform, false);
        squareScript.linkHintMark = new GameObject("HintMark", typeof(SpriteRenderer));
        squareScript.linkHintMark.transform.SetParent(square.transform, false);
        squareScript.linkAtlasLetters = Atlas("", 26);
        generator.linkPrefabForSquare = Prefab<Transform>(square).gameObject;
        generator.selectedDiffType = WordfitDifficultyType.EASY;
        generator.selectedPlayMode = WordfitPlayModeType.WORDS;
        generator.selectedLangType = WordfitLanguageType.EN;
        // The generator starts with a 9 by 9 board, and the word size and hints are adjusted after
        // all the choices above are set.
        generator.numLines = generator.numCols = 9;
        generator.AdjustWordSizeAndHintsFromDifficulty();
        // A batch makes 10 boards, numbered from 1.
        generator.batchNumBoardsToGenerate = 10;
        generator.startingBoardNum = 1;
        // Two buttons: one generates a single board on screen, the other generates a batch.
        MakeButton("ButtonGenerateBoard", canvas, "Generate board", -270, -850, 500, 120, generator, "HandleClickGenerateSingleBoardScreen");
        MakeButton("ButtonGenerateBatch", canvas, "Generate batch", 270, -850, 500, 120, generator, "HandleClickGenerateBatchTXT");
    }
}
