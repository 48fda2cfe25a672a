/*
 * Drives the top bar of a match screen: a horizontally scrolling list of unplaced words grouped
 * into per-length containers (3 to 8 letters), the word-size filter buttons, the match clock, an
 * eraser button that fades in when a filled slot is selected, and the bottom banner area. Update
 * runs a fixed sequence of polled steps each frame, and most of them are throttled against
 * Time.realtimeSinceStartup. Callers request a refresh through SetPendingRebuildTopBarAndFilters.
 * The next Update then normalises the filter flags, rebuilds the word list, refreshes the buttons
 * and re-tints grid squares, in that order. Every step reads the filter flags, the shared game
 * manager's current match and the dragged-word reference on WordfitMatchUIScript.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

// Important: we pass this instance to the filter buttons on the editor
//     (WordfitMatchUITopBar instance)
public class WordfitMatchUITopBar : MonoBehaviour
{
    // made it public to allow debugging words on panel
    public static readonly float WORD_UI_HEIGHT = 75f;
    /// <summary>
    /// Selected and unselected images for the size filter buttons; the All button has its own pair
    /// below, and GetCurrentFilterButtonSprite picks between them.
    /// </summary>
    public Sprite linkFilterButtonSpriteSelected;
    public Sprite linkFilterButtonSpriteUnselected;
    public Sprite linkFilterAllButtonSpriteSelected;
    public Sprite linkFilterAllButtonSpriteUnselected;
    /// <summary>
    /// Parent of the per-size rows; GetDraggableWordFromTopBar hit-tests the grandchildren of this
    /// transform, that is, the individual words.
    /// </summary>
    public Transform linkWordsContainer;
    public ScrollRect linkScrollRect;
    /// <summary>
    /// Background behind the banner, resized to the computed banner height in
    /// UpdateBannerPositionAndVisibility.
    /// </summary>
    public GameObject linkBottomBannerBkg;
    public GameObject linkBottomWordsArea;
    public GameObject linkCanvas;
    public Text linkClockText;
    public Image linkRubberButton;
    /// <summary>
    /// One container per word length; GetTopWordContainerBySize maps lengths onto these, and each
    /// gets its GridLayoutGroup cell width in InitializeTopPanel.
    /// </summary>
    public GameObject linkTopWordsAreaSize3;
    public GameObject linkTopWordsAreaSize4;
    public GameObject linkTopWordsAreaSize5;
    public GameObject linkTopWordsAreaSize6;
    public GameObject linkTopWordsAreaSize7;
    public GameObject linkTopWordsAreaSize8;

    /// <summary>
    /// Filter buttons in WordfitFilterType order; GetFilterButtonByType maps each enum value to one
    /// of these, and RefreshFilterButtons shows or hides them.
    /// </summary>
    public Button linkTopButtonFilter3;
    public Button linkTopButtonFilter4;
    public Button linkTopButtonFilter5;
    public Button linkTopButtonFilter6;
    public Button linkTopButtonFilter7;
    public Button linkTopButtonFilter8;
    public Button linkTopButtonFilterAll;

    /// <summary>
    /// Instantiated once per word; it must carry a RectTransform and a WordfitWordOnPanel
    /// component, because CreateWordFloatingOrOnPanel uses both.
    /// </summary>
    public GameObject linkPrefabForWordOnPanel = null;
    /// <summary>
    /// Parent for a word that floats under the finger rather than sitting in a size container.
    /// </summary>
    public GameObject linkWordDragArea = null;
    public GameObject linkBannerHideButton = null;
    /// <summary>
    /// These three are overwritten in Start by the components found on this same GameObject, so
    /// they must live next to this script.
    /// </summary>
    public WordfitMatchUIScript linkMatchUI;
    public WordfitMatchUIPanels linkPanelScript;
    public WordfitMatchUITouchHandler linkTouchHandler;

    /// <summary>
    /// Scroll position remembered while the top panel is allowed to scroll, and restored while a
    /// touch elsewhere is in progress.
    /// </summary>
    private float lastScrollRectHorizPosition = 0;
    private WordfitGameManager wordGame;

    // The flags below check and signal if the data needs to be refresheds
    // Instead, we are waiting for update because this method require layout / position of elements
    // which may happen before the first update call
    private bool isPendingRebuildTopBarAndFilters = false;

    /// <summary>
    /// Requested state per filter, indexed by casting WordfitFilterType; the last entry is the All
    /// flag. FixFilterStatesIfNeeded turns All on whenever no visible size, or every visible size,
    /// is requested.
    /// </summary>
    private readonly bool[] filterButtonStates = new bool[7] {
        false, // 0_size 3
        false, // 1_size 4
        false, // 2_size 5
        false, // 3_size 6
        false, // 4_size 7
        false, // 5_size 8
        false  // 6_size all
    };
    /// <summary>
    /// This and the other throttle timestamps compare against Time.realtimeSinceStartup, so they
    /// keep advancing even when Time.timeScale is zero.
    /// </summary>
    private float lastClockUpdatedTime = 0f;
    /// <summary>
    /// With this many unplaced words or fewer, RefreshFilterButtons hides every size filter and
    /// forces All.
    /// </summary>
    private static readonly int MIN_WORDS_TO_DISABLE_INDIVIDUAL_FILTERS = 5;

    private float lastCheckedFixFilterNoWordsTime = 0;
    /// <summary>
    /// Whole second last written to the clock text; -1 forces the first write.
    /// </summary>
    private int lastTimeStringBuiltSeconds = -1;
    private float lastCheckShowHideRubber = 0;

    private bool isRubberCurrentlyShowing = false;
    private float lastRubberAnimationTime = 0;
    /// <summary>
    /// Fade duration of the eraser button in seconds; UpdateRubberAnimation keeps running for twice
    /// this long after each change.
    /// </summary>
    private readonly float TIME_RUBBER_ANIM_SECS = 0.2f;

    /// <summary>
    /// Fallback world position for sending back a wrongly placed word; set once, on the first
    /// Update, to the centre of the scroll rect.
    /// </summary>
    public Vector3 basePositionToReturnWrongWords = new Vector3(0, 0, 0);
    /// <summary>
    /// Never assigned in this class; while it is null, GetLastPositionToReturnWrongWords returns
    /// the base position instead.
    /// </summary>
    public Vector3? lastPositionToReturnWrongWord = null;
    private bool isInitialized = false;
    // Start is called before the first frame update
    void Start()
    {
        // Caches the game manager singleton; every later step reaches currentMatch, adsManager,
        // soundManager and translationManager through it.
        wordGame = WordfitGameManager.INSTANCE;
        linkMatchUI = GetComponent<WordfitMatchUIScript>();
        linkPanelScript = GetComponent<WordfitMatchUIPanels>();
        linkTouchHandler = GetComponent<WordfitMatchUITouchHandler>();
        // Labels the All button with translated text; the button needs a Text component somewhere
        // in its children.
        linkTopButtonFilterAll.GetComponentInChildren<Text>().text = wordGame.translationManager.GetFilterAllText();
    }

    // Update is called once per frame
    void Update()
    {
        // Runs first so that the initial filter setup sets the pending flag before the rebuild
        // step later in this same frame.
        InitializeIfNeeded();
        UpdateStopTopScrollBarIfDragging();
        UpdateRebuildTopWordsAndFiltersIfNeeded();
        UpdateClockText();
        UpdateFixFilterIfNoWordsShowing();
        UpdateBannerPositionAndVisibility();
        UpdateHideBannerButtonIfNeeded();
        // Placed before the animation step so that a show/hide change detected this frame starts
        // fading in the same frame.
        UpdateShowOrHideRubberFlags();
        UpdateRubberAnimation();
    }

    private void InitializeIfNeeded()
    {
        if (isInitialized)
        {
            return;
        }

        // The flag is raised before the work, so initialisation runs only once even if a step
        // below throws.
        isInitialized = true;
        // Requires wordGame.currentMatch to exist by the first Update, because InitializeTopPanel
        // reads its play mode.
        this.basePositionToReturnWrongWords = GetCenterPositionOfElement(linkScrollRect.transform);
        this.InitializeTopPanel();
        // InitializeTopPanel has already requested a rebuild; this adds the All state, which the
        // same frame's rebuild step then applies.
        this.SetSelectedFilterAll();
    }

    /// <summary>
    /// Returns the world-space midpoint of the bottom-left and top-right corners, with z forced to
    /// 0; corners (100,50) and (500,250) give (300,150,0). The transform must be a RectTransform.
    /// </summary>
    private Vector3 GetCenterPositionOfElement(Transform refElementTransform)
    {
        Vector3[] canvasCornersArray = new Vector3[4];
        RectTransform baseRectTransform = refElementTransform as RectTransform;
        baseRectTransform.GetWorldCorners(canvasCornersArray);
        // GetWorldCorners, result is in
        /*     [1] 3---------2 [2]
               |             |
               |             |
               [0] 0---------1 [3]
         */
        float baseX = (canvasCornersArray[0].x + canvasCornersArray[2].x) * 0.5f;
        float baseY = (canvasCornersArray[0].y + canvasCornersArray[2].y) * 0.5f;

        return new Vector3(baseX, baseY, 0);
    }

    private void UpdateFixFilterIfNoWordsShowing()
    {
        // Polled at most every 0.73 seconds of real time.
        if (this.lastCheckedFixFilterNoWordsTime + 0.73f > Time.realtimeSinceStartup)
        {
            return;
        }
        this.lastCheckedFixFilterNoWordsTime = Time.realtimeSinceStartup;
        // Words queued for destruction are not counted, because DestroyChildrenOfObject detaches
        // them from their container immediately.
        if (this.GetNumberOfWordsVisibleOnTopBar() > 0)
        {
            return;
        }
        // A size filter that leaves the list empty snaps back to All; SetSelectedFilterAll
        // requests a rebuild only if the flags actually change.
        this.SetSelectedFilterAll();
    }

    /// <summary>
    /// Sums the children of the size 3 to 8 containers, skipping any container whose own GameObject
    /// is inactive.
    /// </summary>
    private int GetNumberOfWordsVisibleOnTopBar()
    {
        int firstSizeCheck = 3;
        int lastSizeCheck = 8;
        int result = 0;
        for (int curSize = firstSizeCheck;curSize <= lastSizeCheck;curSize++)
        {
            GameObject currentWordContainer = this.GetTopWordContainerBySize(curSize);
            if (!currentWordContainer.activeSelf)
            {
                continue;
            }
            result = result + currentWordContainer.transform.childCount;
        }
        return result;
    }

    private void UpdateShowOrHideRubberFlags()
    {
        if (this.wordGame.currentMatch == null)
        {
            return;
        }

        // Re-evaluated at most every 0.227 seconds.
        if (this.lastCheckShowHideRubber + 0.227f > Time.realtimeSinceStartup)
        {
            return;
        }

        this.lastCheckShowHideRubber = Time.realtimeSinceStartup;

        bool shouldShowRubberNow = false;
        // A negative index means no slot is selected, so the eraser hides; otherwise it shows only
        // if that slot already holds a placed word.
        if (this.linkMatchUI.currentClickedSlotIndex >= 0)
        {
            shouldShowRubberNow = this.wordGame.currentMatch.placedWords[this.linkMatchUI.currentClickedSlotIndex] != null;
        }
        
        // Only a change restarts the fade, so repeated polls with the same answer leave a running
        // animation undisturbed.
        if (this.isRubberCurrentlyShowing == shouldShowRubberNow)
        {
            return;
        }

        this.isRubberCurrentlyShowing = shouldShowRubberNow;
        this.lastRubberAnimationTime = Time.realtimeSinceStartup;
    }

    public Vector3 GetLastPositionToReturnWrongWords()
    {
        // Prefers the last recorded return position and falls back to the scroll rect centre
        // captured at initialisation.
        return this.lastPositionToReturnWrongWord == null ?
                this.basePositionToReturnWrongWords : 
                this.lastPositionToReturnWrongWord.Value;
    }

    /// <summary>
    /// Starts far in the past so the first Update checks the hide-banner button at once;
    /// HandleClickedCloseBanner resets it to this value for the same reason.
    /// </summary>
    private float lastUpdatedHideBannerButtonTime = -999f;
    private void UpdateHideBannerButtonIfNeeded()
    {
        // Checked every 3.27 seconds; the ads manager decides whether the button shows.
        if (this.lastUpdatedHideBannerButtonTime + 3.27f > Time.realtimeSinceStartup)
        {
            return;
        }
        this.lastUpdatedHideBannerButtonTime = Time.realtimeSinceStartup;
        this.linkBannerHideButton.SetActive(this.wordGame.adsManager.ShouldShowHideBannerButton());
    }

    private float lastCheckUpdateBannerTime = 0;
    /// <summary>
    /// Last applied banner height; -999 guarantees that the first computed height differs from it
    /// and is applied.
    /// </summary>
    private float lastBannerRealHeight = -999f;
    private void UpdateBannerPositionAndVisibility()
    {
        // Banner layout is left as it is when there is no match or the match has finished.
        if (this.wordGame.currentMatch == null || this.wordGame.currentMatch.finished)
        {
            return;
        }

        if (this.lastCheckUpdateBannerTime + 0.671f > Time.realtimeSinceStartup)
        {
            return;
        }

        this.lastCheckUpdateBannerTime = Time.realtimeSinceStartup;
        this.wordGame.adsManager.BannerShouldBeVisibleNow();
        var bannerHeightFactor = this.wordGame.adsManager.GetCurrentBannerHeightFactor();
        // Converts the ads manager's fraction of the canvas height into canvas units: a factor of
        // 0.1 on a 1920-unit canvas gives 192, then 222 after the padding below.
        float heightForBannerPosition = bannerHeightFactor * this.linkCanvas.GetComponent<RectTransform>().rect.height;

        // Show a bit more at the bottom to account for ad's close button
        if (heightForBannerPosition >= 1f)
        {
            heightForBannerPosition = heightForBannerPosition + 30f;
        }

        // An exact comparison with the last applied value leaves the RectTransforms and camera
        // untouched while the banner height is stable.
        if (heightForBannerPosition == this.lastBannerRealHeight)
        {
            return;
        }

        this.lastBannerRealHeight = heightForBannerPosition;
        this.linkBottomBannerBkg.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, heightForBannerPosition);
        // Anchored at half its height so the background grows up from the bottom edge; at 222
        // units tall it sits at y = 111.
        this.linkBottomBannerBkg.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, heightForBannerPosition * 0.5f);

        var heightForBottomBar = this.linkBottomWordsArea.GetComponent<RectTransform>().rect.height;
        // Puts the bottom word bar 30 units above the banner: with a 222-unit banner and a
        // 100-unit bar, its centre lands at 222 + 30 + 50 = 302.
        this.linkBottomWordsArea.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, heightForBannerPosition + 30f + heightForBottomBar * 0.5f);
        // The space left for the grid has changed, so the camera is refitted; this happens only
        // when the height changes.
        this.linkMatchUI.AdjustCameraToGridSize();
    }

    private void UpdateRubberAnimation()
    {
        // Work stops 0.4 seconds after the last show/hide change, which is twice the fade time;
        // the margin ensures the clamped final alpha gets written.
        if (this.lastRubberAnimationTime + 2f * TIME_RUBBER_ANIM_SECS < Time.realtimeSinceStartup)
        {
            return;
        }
        // Fade progress: 0.1 seconds after a change it is 0.5, so alpha is 0.5 in either
        // direction; after 0.2 seconds it is clamped to 1.
        float factor = (Time.realtimeSinceStartup - this.lastRubberAnimationTime) / TIME_RUBBER_ANIM_SECS;
        if (factor < 0)
        {
            factor = 0;
        }
        if (factor > 1)
        {
            factor = 1;
        }
        float alphaLevel = 0;
        if (this.isRubberCurrentlyShowing)
        {
            alphaLevel = Mathf.Lerp(0, 1, factor);
        } else
        {
            alphaLevel = Mathf.Lerp(1, 0, factor);
        }
        this.linkRubberButton.color = new Color(1, 1, 1, alphaLevel);
        // Deactivating the button at zero alpha stops a fully faded eraser from receiving clicks.
        this.linkRubberButton.gameObject.SetActive(alphaLevel > 0);
    }

    private void UpdateClockText()
    {
        if (this.wordGame.currentMatch == null || this.wordGame.currentMatch.finished)
        {
            return;
        }
        // The match clock pauses while a modal panel is open.
        if (this.linkPanelScript.IsModalPanelOpen())
        {
            return;
        }
        // Scaled Time.deltaTime is added every frame, before the throttle, so the 0.217-second
        // throttle limits only how often the text changes, not how time is counted.
        this.wordGame.currentMatch.currentTimeSeconds = this.wordGame.currentMatch.currentTimeSeconds + Time.deltaTime;
        if (this.lastClockUpdatedTime + 0.217f > Time.realtimeSinceStartup)
        {
            return;
        }
        this.lastClockUpdatedTime = Time.realtimeSinceStartup;

        // The string is rebuilt only when the whole-second value changes; for example, 65.2 and
        // 65.9 both truncate to 65, so the second one skips the write.
        if (this.lastTimeStringBuiltSeconds == (int)this.wordGame.currentMatch.currentTimeSeconds)
        {
            return;
        }

        this.lastTimeStringBuiltSeconds = (int)this.wordGame.currentMatch.currentTimeSeconds;
        this.linkClockText.text = WordfitUtil.FormatMinutesSecondsString(this.lastTimeStringBuiltSeconds);
    }

    private void UpdateRebuildTopWordsAndFiltersIfNeeded()
    {
        if (!this.isPendingRebuildTopBarAndFilters)
        {
            return;
        }

        // The flag is cleared before the work. A request made during the rebuild, such as
        // SetSelectedFilterAll from RefreshFilterButtons, therefore schedules another pass next
        // frame instead of being lost.
        this.isPendingRebuildTopBarAndFilters = false;
        // The order matters. Flags are normalised first, using button visibility from the previous
        // refresh. The word list is then built from those flags, the buttons are re-shown from the
        // new list, and the grid squares are updated last.
        this.FixFilterStatesIfNeeded();
        this.RebuildTopBarWords();
        this.RefreshFilterButtons();
        this.RefreshSquareHiglights();
    }

    /// <summary>
    /// Two passes over the slots: the first fades the squares of slots filtered out, the second
    /// resets the squares of visible slots. Because the reset runs second, a square shared by a
    /// hidden slot and a visible crossing slot ends up normally highlighted.
    /// </summary>
    private void RefreshSquareHiglights()
    {
        // first, do the filtered out squares first.
        for (int slotIndex = 0; slotIndex < this.wordGame.currentMatch.numWords; slotIndex++)
        {
            WordfitGridSlot slot = this.wordGame.currentMatch.gridSlots[slotIndex];
            if (this.IsWordSizeVisibleDueToFilter(slot.wordSize))
            {
                continue;
            }
            // We need to fade out the highlight of the squares that were filtered out
            //  this way, the filtered out squares will be white as if they were not visible.
            //  but can still be selected for removing.
            for (int x = 0; x < slot.wordSize; x++)
            {
                int currentLine = slot.startLine;
                int currentCol = slot.startCol;
                if (slot.isHoriz)
                {
                    currentCol = slot.startCol + x;
                }
                else
                {
                    currentLine = slot.startLine + x;
                }
                WordfitWorldSquare squareToFade = this.linkMatchUI.GetWorldGridSquare(currentLine, currentCol);
                squareToFade.SetSquareHighlightFadedOut();
            }
        }

        // NOW, reset the highlight of the squares that are visible

        for (int slotIndex = 0; slotIndex < this.wordGame.currentMatch.numWords; slotIndex++)
        {
            WordfitGridSlot slot = this.wordGame.currentMatch.gridSlots[slotIndex];
            if (!this.IsWordSizeVisibleDueToFilter(slot.wordSize))
            {
                continue;
            }
            for (int x = 0; x < slot.wordSize; x++)
            {
                int currentLine = slot.startLine;
                int currentCol = slot.startCol;
                if (slot.isHoriz)
                {
                    currentCol = slot.startCol + x;
                }
                else
                {
                    currentLine = slot.startLine + x;
                }
                WordfitWorldSquare squareToFade = this.linkMatchUI.GetWorldGridSquare(currentLine, currentCol);
                squareToFade.ResetHighlightOfSquare();
            }
        }
    }

    private void UpdateStopTopScrollBarIfDragging()
    {
        // While the finger drags the top panel itself, or nothing is touched, the current scroll
        // position is remembered.
        if (this.linkTouchHandler.IsDraggingTopWordsPanel() ||
            !this.linkTouchHandler.IsTouchHappeningRightNow())
        {
            this.lastScrollRectHorizPosition = linkScrollRect.horizontalNormalizedPosition;
            return;
        }
        // Any other touch, such as a drag on the grid, freezes the scroll rect at the remembered
        // position, so inertia cannot scroll the word list meanwhile.
        linkScrollRect.StopMovement();
        linkScrollRect.horizontalNormalizedPosition = this.lastScrollRectHorizPosition;
    }

    private void InitializeTopPanel()
    {
        // Needs a current match; sets each size container's cell width for this play mode, then
        // schedules the first rebuild.
        WordfitPlayModeType currPlayMode = this.wordGame.currentMatch.boardPlayMode;
        this.linkTopWordsAreaSize3.GetComponent<GridLayoutGroup>().cellSize = new Vector2(GetWordUIWidthBySize(3, currPlayMode), WORD_UI_HEIGHT);
        this.linkTopWordsAreaSize4.GetComponent<GridLayoutGroup>().cellSize = new Vector2(GetWordUIWidthBySize(4, currPlayMode), WORD_UI_HEIGHT);
        this.linkTopWordsAreaSize5.GetComponent<GridLayoutGroup>().cellSize = new Vector2(GetWordUIWidthBySize(5, currPlayMode), WORD_UI_HEIGHT);
        this.linkTopWordsAreaSize6.GetComponent<GridLayoutGroup>().cellSize = new Vector2(GetWordUIWidthBySize(6, currPlayMode), WORD_UI_HEIGHT);
        this.linkTopWordsAreaSize7.GetComponent<GridLayoutGroup>().cellSize = new Vector2(GetWordUIWidthBySize(7, currPlayMode), WORD_UI_HEIGHT);
        this.linkTopWordsAreaSize8.GetComponent<GridLayoutGroup>().cellSize = new Vector2(GetWordUIWidthBySize(8, currPlayMode), WORD_UI_HEIGHT);
        this.SetPendingRebuildTopBarAndFilters();
    }

    /// <summary>
    /// Width grows linearly with word length. In WORDS or NUMBERS mode a 5-letter word is 150 + 2 *
    /// 30 = 210 units wide; in any other mode it is 190 + 2 * 55 = 300.
    /// </summary>
    public static float GetWordUIWidthBySize(int wordSize, WordfitPlayModeType playMode)
    {
        switch (playMode)
        {
            case WordfitPlayModeType.WORDS:
            case WordfitPlayModeType.NUMBERS:
                return 150f + (wordSize - 3) * 30f;
            default:
                return 190f + (wordSize - 3) * 55f;
        }
    }

    /// <summary>
    /// Clears all six containers, then creates one panel word for each index that is not being
    /// dragged, not already on the grid and allowed by the filters.
    /// </summary>
    private void RebuildTopBarWords()
    {
        this.DestroyChildrenOfObject(this.linkTopWordsAreaSize3);
        this.DestroyChildrenOfObject(this.linkTopWordsAreaSize4);
        this.DestroyChildrenOfObject(this.linkTopWordsAreaSize5);
        this.DestroyChildrenOfObject(this.linkTopWordsAreaSize6);
        this.DestroyChildrenOfObject(this.linkTopWordsAreaSize7);
        this.DestroyChildrenOfObject(this.linkTopWordsAreaSize8);

        // HACK to be able to get positions of elements right after this call
        // Otherwise, we'd need to wait until "Update" happens
        LayoutRebuilder.ForceRebuildLayoutImmediate(this.linkTopWordsAreaSize3.transform.parent.GetComponent<RectTransform>());

        // We should only show words of various sizes that are NOT on the grid.
        // If one drags a word from the grid to the top, we dont show it when it's to be dropped
        //   due to be recently removed
        int indexRecentlyDraggedFromGrid = -1;
        // The floating word is excluded by index so it does not reappear in the list while it is
        // still being dropped.
        if (this.linkMatchUI.currentDraggedFloatingWord != null)
        {
            indexRecentlyDraggedFromGrid = this.linkMatchUI.currentDraggedFloatingWord.GetComponent<WordfitWordOnPanel>().wordIndex;
        }

        List<int> correctWordIndexesList = new List<int>();
        for (int i = 0;i < this.wordGame.currentMatch.numWords; i++)
        {
            if (indexRecentlyDraggedFromGrid == i)
            {
                continue;
            }
            string currWord = this.wordGame.currentMatch.correctWordsUnnaccented[i];
            if (this.linkMatchUI.IsWordPlacedOnGrid(currWord))
            {
                continue;
            }
            // Filtering uses the length of the unaccented text.
            if (!this.IsWordSizeVisibleDueToFilter(currWord.Length))
            {
                continue;
            }
            correctWordIndexesList.Add(i);
        }

        // Sorts the kept indices alphabetically by unaccented text with string.CompareTo, which is
        // culture-sensitive; creation order then sets the order inside each container's
        // GridLayoutGroup.
        correctWordIndexesList.Sort(delegate (int p1, int p2) {
            string p1String = this.wordGame.currentMatch.correctWordsUnnaccented[p1];
            string p2String = this.wordGame.currentMatch.correctWordsUnnaccented[p2];
            return p1String.CompareTo(p2String);
        });

        for (int i = 0; i < correctWordIndexesList.Count; i++)
        {
            try
            {
                this.CreateWordFloatingOrOnPanel(correctWordIndexesList[i], true);
            }
            catch (Exception e)
            {
                // Dont let an exception make the list stop appearing.
                string currWord = this.wordGame.currentMatch.correctWordsUnnaccented[correctWordIndexesList[i]];
                Debug.LogException(e);
                Debug.Log("Except Word: " + currWord);
            }
        }
        // HACK to force the panel with words to resize to the content inside
        LayoutRebuilder.ForceRebuildLayoutImmediate(this.linkTopWordsAreaSize3.transform.parent.GetComponent<RectTransform>());
    }

    /// <summary>
    /// While a word is being dragged, only that word's slot size counts as visible, overriding
    /// every filter. Otherwise All shows every length, and a single length follows its own flag.
    /// </summary>
    private bool IsWordSizeVisibleDueToFilter(int wordSize)
    {

        if (this.linkMatchUI.currentDraggedFloatingWord != null)
        {
            WordfitWordOnPanel currDraggedWordPanel = this.linkMatchUI.currentDraggedFloatingWord.GetComponent<WordfitWordOnPanel>();
            int wordIndex = currDraggedWordPanel.wordIndex;
            WordfitGridSlot wordSlot = this.wordGame.currentMatch.gridSlots[wordIndex];

            return wordSlot.wordSize == wordSize;
        }

        if (this.filterButtonStates[(int)WordfitFilterType.SIZE_ALL])
        {
            return true;
        }
        WordfitFilterType wordFilterType = this.GetFilterTypeByWordSize(wordSize);
        return this.filterButtonStates[(int)wordFilterType];
    }

    /// <summary>
    /// Maps lengths 3 to 8 onto their filter entries, so the result can index filterButtonStates
    /// directly.
    /// </summary>
    public WordfitFilterType GetFilterTypeByWordSize(int wordSize)
    {
        switch (wordSize)
        {
            case 3: return WordfitFilterType.SIZE_3;
            case 4: return WordfitFilterType.SIZE_4;
            case 5: return WordfitFilterType.SIZE_5;
            case 6: return WordfitFilterType.SIZE_6;
            case 7: return WordfitFilterType.SIZE_7;
            case 8: return WordfitFilterType.SIZE_8;
            default: return WordfitFilterType.SIZE_3;
        }
    }

    /// <summary>
    /// Only raises the flag; the work happens in the next Update, and any number of calls before
    /// then produce a single rebuild.
    /// </summary>
    public void SetPendingRebuildTopBarAndFilters()
    {
        this.isPendingRebuildTopBarAndFilters = true;
    }

    /// <summary>
    /// Creates one word UI for a correct-word index, using the accented text for display, width and
    /// container choice. With isOnPanel it goes into its size container. Otherwise it goes into the
    /// drag area, becomes the match UI's dragged word, and the match UI is asked to fetch its
    /// position later.
    /// </summary>
    public void CreateWordFloatingOrOnPanel(int correctWordIndex, bool isOnPanel)
    {
        string correctWordText = this.wordGame.currentMatch.correctWordsOriginalAccented[correctWordIndex];
        GameObject wordUIGameObject = Instantiate(this.linkPrefabForWordOnPanel, Vector3.zero, Quaternion.identity);
        wordUIGameObject.name = "Word_" + correctWordIndex;

        if (isOnPanel)
        {
            wordUIGameObject.transform.SetParent(
                    this.GetTopWordContainerBySize(correctWordText.Length).transform,
                    false);
        }
        else
        {
            wordUIGameObject.transform.SetParent(
                    this.linkWordDragArea.transform,
                    false);
            this.linkMatchUI.currentDraggedFloatingWord = wordUIGameObject;
            wordUIGameObject.GetComponent<WordfitWordOnPanel>().SetBeingDragged();
            this.linkMatchUI.isPendingRetrievePositionOfFloatingWord = true;
        }

        WordfitPlayModeType currPlayMode = this.wordGame.currentMatch.boardPlayMode;
        wordUIGameObject.transform.localPosition = new Vector3(-999, -999, 0); // invisible at first, so we can hide position change
        // Sized explicitly so that a floating word matches the width of its panel cell; inside a
        // size container the GridLayoutGroup cell size from InitializeTopPanel uses the same width
        // function.
        wordUIGameObject.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, GetWordUIWidthBySize(correctWordText.Length, currPlayMode));
        wordUIGameObject.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, WordfitMatchUITopBar.WORD_UI_HEIGHT);
        wordUIGameObject.GetComponent<WordfitWordOnPanel>().SetWordContents(
            correctWordIndex,
            correctWordText,
            this.GetComponent<WordfitMatchUIScript>());
    }
    
    /// <summary>
    /// Collects the children first so the transform is not changed while it is being enumerated.
    /// Destroy is deferred, so DetachChildren empties the parent at once, and childCount and the
    /// forced layout rebuild see an empty container immediately.
    /// </summary>
    private void DestroyChildrenOfObject(GameObject refParent)
    {
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in refParent.transform)
        {
            children.Add(child.gameObject);
        }

        children.ForEach(child => {
            Destroy(child, 0.01f);
        });
        refParent.transform.DetachChildren();
    }

    /// <summary>
    /// Tests every word in every row under linkWordsContainer against the point, using world
    /// corners with inclusive edges. Returns the first word that contains the point, or null if
    /// none does.
    /// </summary>
    public WordfitWordOnPanel GetDraggableWordFromTopBar(Vector2 canvasPos)
    {
        Vector3[] canvasCornersArray = new Vector3[4];
        foreach (Transform wordsRowContainer in this.linkWordsContainer)
        {
            foreach (Transform wordContainer in wordsRowContainer)
            {
                RectTransform wordRectTransform = wordContainer as RectTransform;
                wordRectTransform.GetWorldCorners(canvasCornersArray);
                /*     [1] 3---------2 [2]
                       |             |
                       |             |
                       [0] 0---------1 [3]
                 */
                if (canvasCornersArray[0].x > canvasPos.x)
                {
                    continue;
                }
                if (canvasCornersArray[2].x < canvasPos.x)
                {
                    continue;
                }
                if (canvasCornersArray[0].y > canvasPos.y)
                {
                    continue;
                }
                if (canvasCornersArray[2].y < canvasPos.y)
                {
                    continue;
                }
                return wordContainer.GetComponent<WordfitWordOnPanel>();
            }
        }
        return null;
    }

    /// <summary>
    /// Lengths up to 3 share the size-3 container, and anything over 7 goes to the size-8 one, so a
    /// 10-letter word is listed with the 8-letter words.
    /// </summary>
    private GameObject GetTopWordContainerBySize(int wordSize)
    {
        if (wordSize <= 3)
        {
            return linkTopWordsAreaSize3;
        }

        if (wordSize <= 4)
        {
            return linkTopWordsAreaSize4;
        }

        if (wordSize <= 5)
        {
            return linkTopWordsAreaSize5;
        }

        if (wordSize <= 6)
        {
            return linkTopWordsAreaSize6;
        }

        if (wordSize <= 7)
        {
            return linkTopWordsAreaSize7;
        }

        // all the yet Larger
        return linkTopWordsAreaSize8;
    }

    #region Filter Buttons

    /// <summary>
    /// Ignored while a modal panel shows or outside an active match. Clicking All selects it
    /// outright; clicking a size clears All and toggles that size, and FixFilterStatesIfNeeded
    /// resolves the result on the next rebuild.
    /// </summary>
    private void HandleClickedFilter(WordfitFilterType refFilterType)
    {
        if (this.linkMatchUI.IsModalPanelShowing() || this.wordGame.currentMatch == null || this.wordGame.currentMatch.finished)
        {
            return;
        }
        this.wordGame.soundManager.PlayButtonSound();
        this.linkMatchUI.ResetSelectedGridSlot();

        if (refFilterType == WordfitFilterType.SIZE_ALL)
        {
            this.SetSelectedFilterAll();
            return;
        }

        this.filterButtonStates[(int)WordfitFilterType.SIZE_ALL] = false;
        // Starting from All, clicking size 4 turns only 4 on; clicking 4 again leaves no size
        // requested, so the next rebuild switches back to All.
        bool newStateToggleFlag = !this.filterButtonStates[(int)refFilterType];
        this.filterButtonStates[(int)refFilterType] = newStateToggleFlag;
        this.SetPendingRebuildTopBarAndFilters();
    }

    /// <summary>
    /// This refreshes the filter buttons states, based on current state
    /// Filter buttons are only visible if there are unplaced words for this size
    /// Filter buttons are hidden if only a few words remain, so this way player doenst mistakenly get stuck
    /// </summary>
    private void RefreshFilterButtons()
    {
        // when word count is almost complete
        // refresh the UI to show all

        // First, retrieve the number of unplaced words.
        int numUnplacedWords = 0;
        // Counts the null entries of placedWords; 12 words with 8 placed gives 4, which is within
        // the limit, so All is forced and every size button is hidden.
        for (int x = 0; x < this.wordGame.currentMatch.numWords; x++)
        {
            if (this.wordGame.currentMatch.placedWords[x] == null)
            {
                numUnplacedWords++;
            }
        }

        // If there's only a few words remaining to place, set "ALL"
        if (numUnplacedWords <= WordfitMatchUITopBar.MIN_WORDS_TO_DISABLE_INDIVIDUAL_FILTERS)
        {
            // This may request another rebuild, which runs as one extra pass next frame; on that
            // pass the flags already match, so nothing more is requested.
            this.SetSelectedFilterAll();
        }

        // Then, set the state (visible?) of the filter buttons accordingly
        for (int i = 0; i <= (int)WordfitFilterType.SIZE_ALL; i++)
        {
            // last one is the "select all"; always visible.
            bool isButtonCurrentlyVisible = false;
            if (i == (int)WordfitFilterType.SIZE_ALL)
            {
                isButtonCurrentlyVisible = true;
            }
            else
            {
                // i values for filter states: 0-5, added 3 because size 0 is 3-letter word.
                int wordSize = i + 3;
                // A size button shows only if at least one word of that length is unplaced and not
                // being dragged.
                isButtonCurrentlyVisible = this.HasUnplacedWordOfSize(wordSize);

                // If there are only a few words remaining, set as not visible
                // because probably the words can all fit in a single set,
                // so there's no harm in simplifying the word list by not listing them separately.
                if (numUnplacedWords <= WordfitMatchUITopBar.MIN_WORDS_TO_DISABLE_INDIVIDUAL_FILTERS)
                {
                    isButtonCurrentlyVisible = false;
                }
            }
            GetFilterButtonByType((WordfitFilterType)i).gameObject.SetActive(isButtonCurrentlyVisible);
        }

        // Finally, reset the state (on/off) of the buttons if they're not visible
        // This also ensures the sprite is being changed between enabled / disabled state
        for (int i = 0; i <= (int)WordfitFilterType.SIZE_ALL; i++)
        {
            // Flags cleared here for hidden buttons feed the next FixFilterStatesIfNeeded call,
            // which counts visible buttons only.
            if (!GetFilterButtonByType((WordfitFilterType)i).gameObject.activeSelf)
            {
                this.filterButtonStates[i] = false;
                continue;
            }
            GetFilterButtonByType((WordfitFilterType)i).GetComponent<Image>().sprite = this.GetCurrentFilterButtonSprite((WordfitFilterType)i);
        }
    }

    /// <summary>
    /// Uses the same exclusions as RebuildTopBarWords but ignores the filters: it skips the dragged
    /// word and placed words, and returns on the first word of matching length.
    /// </summary>
    private bool HasUnplacedWordOfSize(int wordSize)
    {

        int indexRecentlyDraggedFromGrid = -1;
        if (this.linkMatchUI.currentDraggedFloatingWord != null)
        {
            indexRecentlyDraggedFromGrid = this.linkMatchUI.currentDraggedFloatingWord.GetComponent<WordfitWordOnPanel>().wordIndex;
        }

       
        for (int i = 0; i < this.wordGame.currentMatch.numWords; i++)
        {
            if (indexRecentlyDraggedFromGrid == i)
            {
                continue;
            }
            string currWord = this.wordGame.currentMatch.correctWordsUnnaccented[i];
            if (currWord.Length != wordSize)
            {
                continue;
            }
            if (this.linkMatchUI.IsWordPlacedOnGrid(currWord))
            {
                continue;
            }

            return true;
        }
        return false;
    }

    private Button GetFilterButtonByType(WordfitFilterType refFilterType)
    {
        // These are the "scroll" filters at the top of the game
        switch (refFilterType)
        {
            case WordfitFilterType.SIZE_3: return this.linkTopButtonFilter3;
            case WordfitFilterType.SIZE_4: return this.linkTopButtonFilter4;
            case WordfitFilterType.SIZE_5: return this.linkTopButtonFilter5;
            case WordfitFilterType.SIZE_6: return this.linkTopButtonFilter6;
            case WordfitFilterType.SIZE_7: return this.linkTopButtonFilter7;
            case WordfitFilterType.SIZE_8: return this.linkTopButtonFilter8;
            case WordfitFilterType.SIZE_ALL: return this.linkTopButtonFilterAll;
            // Any value outside the listed members yields null.
            default: return null;
        }
    }

    /// <summary>
    /// Turns every size flag off and All on, but requests a rebuild only if that changes something.
    /// Frequent callers, such as the 0.73-second empty check and each RefreshFilterButtons run,
    /// therefore cause at most one extra rebuild.
    /// </summary>
    public void SetSelectedFilterAll()
    {
        bool hasActiveChange = false;
        for (int x = 0; x <= (int)WordfitFilterType.SIZE_ALL; x++)
        {
            if (x < (int)WordfitFilterType.SIZE_ALL)
            {
                if (this.filterButtonStates[x])
                {
                    hasActiveChange = true;
                }
            }
            else
            {
                if (!this.filterButtonStates[x])
                {
                    hasActiveChange = true;
                }
            }
        }

        if (!hasActiveChange)
        {
            return;
        }

        for (int i = 0;i <= (int)WordfitFilterType.SIZE_ALL; i++)
        {
            if (i < (int)WordfitFilterType.SIZE_ALL)
            {
                this.filterButtonStates[i] = false;
            }
            else
            {
                this.filterButtonStates[i] = true;
            }
        }
        this.SetPendingRebuildTopBarAndFilters();
    }

    /// <summary>
    /// Clears every flag, including All, and turns on only the filter for this length. If that
    /// size's button is hidden, the next FixFilterStatesIfNeeded sees no visible request and turns
    /// All back on.
    /// </summary>
    public void SetSingleFilterEnabledDueToWordSelected(int wordSize)
    {
        for (int i = 0;i <= (int)WordfitFilterType.SIZE_ALL; i++)
        {
            this.filterButtonStates[i] = false;
        }
        WordfitFilterType filterTypeToEnable = this.GetFilterTypeByWordSize(wordSize);
        this.filterButtonStates[(int)filterTypeToEnable] = true;
        this.SetPendingRebuildTopBarAndFilters();
    }

    /// <summary>
    /// Important method to define filter logic.
    /// It was getting hard to manage all the if-else that were spread in code...
    /// So I have this method to define and see the logic when you setting the buttonstates
    /// Things considered:
    ///     all selected count as none
    ///     for the remaining, total selected >= 1 and <= filterButtonsSize-1, otherwise select all
    /// </summary>
    private void FixFilterStatesIfNeeded()
    {

        int allFilterButtonStateNum = (int)WordfitFilterType.SIZE_ALL;
        // If user requests "ALL", set all flags off and all to selected
        if (this.filterButtonStates[allFilterButtonStateNum])
        {
            // All wins: the individual flags are cleared so that only the All sprite appears
            // selected.
            for (int x = 0;x < allFilterButtonStateNum; x++)
            {
                this.filterButtonStates[x] = false;
            }
            return;
        }


        // if theres any requested state into filter, then ensure filter ALL is off
        int numFilterRequested = 0;
        int numFilterNotRequested = 0;
        // Counts only visible buttons, using activeSelf from the previous RefreshFilterButtons.
        // With no visible size buttons both counts stay 0, and All is turned on.
        for (int i = 0; i < allFilterButtonStateNum; i++)
        {
            if (!this.GetFilterButtonByType((WordfitFilterType)i).gameObject.activeSelf)
            {
                continue;
            }
            if (this.filterButtonStates[i])
            {
                numFilterRequested = numFilterRequested + 1;
            } else
            {
                numFilterNotRequested = numFilterNotRequested + 1;
            }
        }

        // Example with buttons 3, 4 and 5 visible: requesting 3 and 4 keeps that selection, while
        // requesting none or all three turns All on; in the all-three case the individual flags
        // are also cleared.
        if (numFilterRequested == 0 || numFilterNotRequested == 0)
        {
            this.filterButtonStates[allFilterButtonStateNum] = true;
        }

        if (numFilterNotRequested == 0)
        {
            for (int x = 0; x < allFilterButtonStateNum; x++)
            {
                this.filterButtonStates[x] = false;
            }
        }
    }

    /// <summary>
    /// The All button has its own sprite pair; each sprite reflects the flag as it stands when
    /// RefreshFilterButtons runs.
    /// </summary>
    private Sprite GetCurrentFilterButtonSprite(WordfitFilterType filterType)
    {
        Sprite selectedSprite = this.linkFilterButtonSpriteSelected;
        Sprite unselectedSprite = this.linkFilterButtonSpriteUnselected;
        if (filterType == WordfitFilterType.SIZE_ALL)
        {
            selectedSprite = this.linkFilterAllButtonSpriteSelected;
            unselectedSprite = this.linkFilterAllButtonSpriteUnselected;
        }
        return this.filterButtonStates[(int)filterType] ? selectedSprite : unselectedSprite;
    }

    /// <summary>
    /// Parameterless click entry points, one per filter type, each forwarding to
    /// HandleClickedFilter with its enum value.
    /// </summary>
    public void HandleClickedFilter3()
    {
        this.HandleClickedFilter(WordfitFilterType.SIZE_3);
    }

    public void HandleClickedFilter4()
    {
        this.HandleClickedFilter(WordfitFilterType.SIZE_4);
    }

    public void HandleClickedFilter5()
    {
        this.HandleClickedFilter(WordfitFilterType.SIZE_5);
    }

    public void HandleClickedFilter6()
    {
        this.HandleClickedFilter(WordfitFilterType.SIZE_6);
    }

    public void HandleClickedFilter7()
    {
        this.HandleClickedFilter(WordfitFilterType.SIZE_7);
    }

    public void HandleClickedFilter8()
    {
        this.HandleClickedFilter(WordfitFilterType.SIZE_8);
    }

    public void HandleClickedFilterAll()
    {
        this.HandleClickedFilter(WordfitFilterType.SIZE_ALL);
    }
    #endregion Filter Buttons

    #region rubber button
    /// <summary>
    /// Erases the word in the selected slot, with no sound, under the same modal and match checks
    /// as the filters.
    /// </summary>
    public void HandleClickRubber()
    {
        if (this.linkMatchUI.IsModalPanelShowing() || this.wordGame.currentMatch == null || this.wordGame.currentMatch.finished)
        {
            return;
        }
        this.linkMatchUI.ClearWordOnCurrentSelectedSlot();
    }

    #endregion rubber button

    public void HandleClickedCloseBanner()
    {
        if (this.linkMatchUI.IsModalPanelShowing() || this.wordGame.currentMatch == null || this.wordGame.currentMatch.finished)
        {
            return;
        }

        this.wordGame.soundManager.PlayButtonSound();
        this.wordGame.adsManager.HandleClickedHideBanner();
        // Makes the next Update re-check the hide-banner button instead of waiting up to 3.27
        // seconds.
        this.lastUpdatedHideBannerButtonTime = -999f;
    }
}
