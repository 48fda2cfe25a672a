/*
 * Runs the match screen of a crossword-style puzzle in which player words are dropped into grid
 * slots. Start builds one shared square per occupied grid cell from the match's slots, then fits
 * the camera around the grid, and only after that replays saved words, because every later step
 * indexes the worldGridSquare array by line and column. Dragging, tapping and deleting all write
 * both to the squares and to currentMatch.placedWords, which is indexed by slot. Update then
 * drives the drag preview, a finish check throttled to about once a second, a timer-based save and
 * the return flight of rejected words. The end-of-match animation finishes by loading the board
 * selection scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class WordfitMatchUIScript : MonoBehaviour
{
    /// <summary>
    /// Cached in Awake from the global manager instance and used for the current match, sounds,
    /// saving, prefs, ads and translation.
    /// </summary>
    private WordfitGameManager wordGame;

    /// <summary>
    /// Sprite tables indexed by element id, one table per board symbol type; GetSpriteForLetter
    /// chooses among them.
    /// </summary>
    public Sprite[] linkAtlasLetters;
    public Sprite[] linkAtlasNumbers;

    public Sprite[] linkAtlasSymbolsFoodAndDrink;
    public Sprite[] linkAtlasSymbolsSportAndProfessions;
    public Sprite[] linkAtlasSymbolsMusicalInstruments;
    public Sprite[] linkAtlasSymbolsFlags;
    public Sprite[] linkAtlasSymbolsAnimals;
    public Sprite[] linkAtlasSymbolsVehicles;
    public Sprite[] linkAtlasSymbolsTools;
    public Sprite[] linkAtlasSymbolsSocialApps;
    public Sprite[] linkAtlasSymbolsVideoGames;

    public GameObject linkPrefabForWorldSquare;
    private SpriteRenderer linkMatchBkgSpriteRenderer;
    public GameObject linkCanvas;
    public GameObject linkWordDragArea;
    public GameObject linkWorldSquareGrid;
    public GameObject linkTopPanel;
    public GameObject linkBottomWordsPanel;
    public LayoutElement linkContentForWordsLayoutElem;
    /// <summary>
    /// Indexed [line, col]; cells that no slot passes through stay null, so loops over the whole
    /// grid must skip nulls.
    /// </summary>
    private WordfitWorldSquare[,] worldGridSquare;

    /// <summary>
    /// The word being dragged; null when no drag is in progress. Several methods read its
    /// WordfitWordOnPanel.wordIndex, so they may only run while it is set.
    /// </summary>
    public GameObject currentDraggedFloatingWord;
    private Vector2 lastWordPreviewDragPosition;
    private float lastWordPreviewTime = 0;
    private Vector2 lastDragCanvasPosition;
    /// <summary>
    /// Realtime at which the next save is due; setting it to 0 makes the next Update save at once.
    /// </summary>
    private float isPendingSaveMatchAtTime = 0;
    private float lastCheckedMatchFinishedTime = 0;
    /// <summary>
    /// A rejected dragged word that is flying back to the top bar; it is destroyed when it arrives.
    /// </summary>
    private GameObject currentAnimatingWordBackToTopBar = null;

    /// <summary>
    /// Slot picked by tapping, or -1 when none; lastValidClickedSlotIndex keeps the last
    /// non-negative value so selection can be restored after a delete.
    /// </summary>
    public int currentClickedSlotIndex = -1;
    public int lastValidClickedSlotIndex = -1;
    /// <summary>
    /// When set, the next ContinueDragWord records the floating word's position as the spot that
    /// rejected words fly back to.
    /// </summary>
    public bool isPendingRetrievePositionOfFloatingWord = false;
    

    void Awake()
    {
        wordGame = WordfitGameManager.INSTANCE;
        linkMatchBkgSpriteRenderer = GameObject.Find("WorldBkgImage").GetComponent<SpriteRenderer>();
    }

    // Use this for initialization
    void Start()
    {

        // The managers are initialized before anything reads the match, board or sounds.
        wordGame.databaseManager.InitializeIfNeeded();
        wordGame.soundManager.InitializeIfNeeded();

        // Only for debugging scene
        wordGame.InitializeWithFirstBoardIfNull();
        
        // Init board elements
        InitializeWorldGrid();
        // Camera sizing reads the laid-out RectTransforms of the top and bottom panels, so it must
        // run after the grid exists and the canvas has its size.
        AdjustCameraToGridSize();

        // expand right panel to occupy space
        linkContentForWordsLayoutElem.minWidth = linkCanvas.GetComponent<RectTransform>().rect.width;

        // initialize words that already were applied
        InitializeAlreadyAppliedWords();

        // Start hint animations
        if (wordGame.currentMatch.currentTimeSeconds <= 0.0f)
        {
            // Hint animations play only when the match timer is at zero, i.e. on a fresh board and
            // not on a resumed save.
            StartShowHintsAnimation();
        }

        wordGame.isPendingAnimateStarToBoardNum = -1;
        // The first periodic save happens 30 seconds after the scene starts.
        isPendingSaveMatchAtTime = Time.realtimeSinceStartup + 30;

        wordGame.adsManager.BannerShouldBeVisibleNow();

        // run translation replacements for strings
        wordGame.translationManager.RunTranslationOnCurrentScreen();
    }

    /// <summary>
    /// For each slot that has a hint (hintIndex &gt;= 0), locates the hinted square by stepping
    /// hintIndex cells from the slot start along its direction, then starts that square's delayed
    /// hint animation.
    /// </summary>
    private void StartShowHintsAnimation()
    {
        for (int wordSlotIndex = 0; wordSlotIndex < wordGame.currentMatch.numWords; wordSlotIndex++)
        {
            WordfitGridSlot refSlot = wordGame.currentMatch.gridSlots[wordSlotIndex];
            if (refSlot.hintIndex < 0) { continue; } 

            // Every slot walk in this class uses the same rule: a horizontal slot moves along
            // columns from startCol, a vertical one along lines from startLine. For example,
            // startLine 2, startCol 3, horizontal, index 1 gives square (2, 4).
            int squareLine = refSlot.startLine;
            int squareCol = refSlot.startCol;
            if ( refSlot.isHoriz ) {
                squareCol = refSlot.startCol + refSlot.hintIndex;
            }
            else {
                squareLine = refSlot.startLine + refSlot.hintIndex;
            }

            worldGridSquare[squareLine, squareCol].StartHintAnimationWithRandomDelay();
        }

    }

    /// <summary>
    /// Replays saved placements onto the squares without animation; null or empty entries mean the
    /// slot was never filled.
    /// </summary>
    private void InitializeAlreadyAppliedWords()
    {
        for (int slotIndex = 0; slotIndex < wordGame.currentMatch.numWords; slotIndex++)
        {
            string playerAppliedWord = wordGame.currentMatch.placedWords[slotIndex];
            if (playerAppliedWord == null || playerAppliedWord.Length == 0) {
                continue;
            }

            // isPreview is false here, so placedWords is rewritten with the same value and a save
            // is scheduled, but the placement animation is skipped.
            ApplyPlayerWordToSlots(slotIndex, playerAppliedWord, false, false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Order inside the frame: drag preview, finish check, pending save, then the fly-back
        // animation of a rejected word.
        UpdateContinueShowingWordPreviewIfDragging();
        UpdateCheckIfMatchFinished();
        UpdateSaveMatchIfPending();        
        UpdateAnimationMoveWrongPlacedWordBackToTopBar();
    }

    private void LateUpdate()
    {
        // Runs in LateUpdate so the background is sized against the camera zoom set during the
        // frame.
        UpdateBkgGreenFollowCamera();
    }

    /// <summary>
    /// Scales the background sprite to cover the camera view with a 10% margin. Example:
    /// orthographicSize 8.75 on a 1080x1920 screen gives 17.5 by 9.84 world units; with a 10x20
    /// sprite the scale becomes about 1.083 by 0.9625.
    /// </summary>
    private void UpdateBkgGreenFollowCamera()
    {
        float spriteWorldSize_X = linkMatchBkgSpriteRenderer.sprite.bounds.size.x;
        float spriteWorldSize_Y = linkMatchBkgSpriteRenderer.sprite.bounds.size.y;

        float cameraWorldHeight = Camera.main.orthographicSize * 2;
        float cameraWorldWidth = cameraWorldHeight / Screen.height * Screen.width;

        linkMatchBkgSpriteRenderer.transform.localScale = new Vector3(1.1f * (cameraWorldWidth / spriteWorldSize_X), 1.1f * (cameraWorldHeight / spriteWorldSize_Y), 1.0f);
    }

    private void UpdateAnimationMoveWrongPlacedWordBackToTopBar()
    {
        if (currentAnimatingWordBackToTopBar == null) { return; }
        
        // 1500 world units per second, multiplied by deltaTime so the speed does not depend on
        // frame rate.
        const float ANIM_SPEED = 1500.0f;
        float timeIndependentMovement = ANIM_SPEED * Time.deltaTime;

        Vector3 currentPos = currentAnimatingWordBackToTopBar.transform.position;
        Vector3 destinationPos = this.GetComponent<WordfitMatchUITopBar>().GetLastPositionToReturnWrongWords();

        currentAnimatingWordBackToTopBar.transform.position = Vector3.MoveTowards(currentPos, destinationPos, timeIndependentMovement);

        // The distance is measured from the position before this frame's move, so the object is
        // destroyed on the frame after it gets within 1 unit of the target.
        if ((destinationPos - currentPos).magnitude > 1.0f) { return; }
        
        // animation ends
        Destroy(currentAnimatingWordBackToTopBar);
        currentAnimatingWordBackToTopBar = null;
    }

    private void UpdateCheckIfMatchFinished()
    {
        // Throttled to at most one check every 1.1 seconds of realtime.
        if (lastCheckedMatchFinishedTime + 1.1f > Time.realtimeSinceStartup) {
            return;
        }
        lastCheckedMatchFinishedTime = Time.realtimeSinceStartup;

        // Avoid check match finished when showing the Ad ending screens (after isMatchFinished flag became true)
        if (wordGame.currentMatch == null || wordGame.currentMatch.finished ) { return; }

        bool isMatchFinished = wordGame.currentMatch.CheckMatchEnded();
        if (!isMatchFinished) { return; }

        // The flag is set before saving so the finished state is part of what gets saved.
        wordGame.currentMatch.finished = true;

        wordGame.saveLoadManager.SaveFinishedCurrentMatch();
        wordGame.prefsManager.IncrementNumberOfMatchesFinished();
       
        StartMatchEndAnimation();
    }

    /// <summary>
    /// Plays the end animation on every slot's squares, with the slots in random order, and
    /// schedules the circle transition for after the square animations.
    /// </summary>
    private void StartMatchEndAnimation()
    {
        List<int> allWordsIndexList = new List<int>();
        for (int wordSlotIndex = 0; wordSlotIndex < wordGame.currentMatch.numWords; wordSlotIndex++)
        {
            allWordsIndexList.Add(wordSlotIndex);
        }

        System.Random rng = new System.Random();

        // Fisher–Yates shuffle: each position from the end swaps with a random index at or below
        // it, so every order of the slots is equally likely.
        int n = allWordsIndexList.Count;
        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            int temp_value = allWordsIndexList[k];
            allWordsIndexList[k] = allWordsIndexList[n];
            allWordsIndexList[n] = temp_value;
        }
        
        // Play random square background animation
        for (int shuffledListIndex = 0; shuffledListIndex < allWordsIndexList.Count; shuffledListIndex++)
        {
            int wordSlotIndex = allWordsIndexList[shuffledListIndex];
            WordfitGridSlot refSlot = wordGame.currentMatch.gridSlots[wordSlotIndex];

            for ( int slotChar = 0; slotChar < refSlot.wordSize; slotChar++ ) {
                int squareLine = refSlot.startLine;
                int squareCol = refSlot.startCol;
                if ( refSlot.isHoriz ) {
                    squareCol = refSlot.startCol + slotChar;
                }
                else {
                    squareLine = refSlot.startLine + slotChar;
                }

                // Crossing squares get this call once for each slot through them; the slot index
                // and the letter position are passed so the square can time its part of the
                // animation.
                worldGridSquare[squareLine, squareCol].StartMatchEndSquareAnim(wordSlotIndex, slotChar);
            }
           
        }

        // Start screen from rect2 to circle with increment radius after all squares animation ended
        float circleTimeDelay = (allWordsIndexList.Count + 10 ) * WordfitWorldSquare.ANIM_MATCH_END_TIME_PER_SLOT + 0.5f;
        StartCoroutine(StartAnimationMatchEndCircle(circleTimeDelay));
    }

    /// <summary>
    /// Waits, then switches the canvas to camera space so the screen mask effect on the main camera
    /// also covers the UI, and grows the mask over 1.5 s before leaving the scene.
    /// </summary>
    private IEnumerator StartAnimationMatchEndCircle(float delayBefore)
    {
        yield return new WaitForSeconds(delayBefore);

        var screenCircleEffect = Camera.main.GetComponent<ScreenTransitionImageEffect>();
        screenCircleEffect.maskValue = 0.0f;

        linkCanvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        linkCanvas.GetComponent<Canvas>().worldCamera = Camera.main;

        // A short wait so the canvas render mode change takes effect before the mask starts to
        // animate.
        yield return new WaitForSeconds(0.05f);

        float ANIM_TIME_SECS = 1.5f;

        float startTime = Time.realtimeSinceStartup;

        wordGame.soundManager.PlaySoundVictory();

        while (Time.realtimeSinceStartup - startTime <= ANIM_TIME_SECS)
        {
            float currentTime = Time.realtimeSinceStartup;
            // Starts at 0.2 instead of 0 so the circle shows at once. At 0 s it is 0.2, at 0.75 s
            // it is 0.6 and at 1.5 s it is 1.0.
            float progressFactor = 0.2f + 0.8f * ( (currentTime - startTime) / ANIM_TIME_SECS); // the circle should appear as early as possible

            screenCircleEffect.maskValue = progressFactor;

            yield return null;
        }
        
        screenCircleEffect.maskValue = 1.0f;
        // Stores the finished board number so the board selection scene can animate that board's
        // star.
        wordGame.isPendingAnimateStarToBoardNum = wordGame.currentMatch.boardNumber;
        SceneManager.LoadScene("SceneSelectBoard");
    }

    /// <summary>
    /// Waits delayBeforeStartSecs, then plays the victory sound once and records the board for the
    /// star animation, keeps looping until fadeInDurationSecs have also passed, and then loads the
    /// board selection scene.
    /// </summary>
    private IEnumerator StartBigStarAnimationAfterDelay(float delayBeforeStartSecs, float fadeInDurationSecs)
    {
        bool hasPlayedVictorySound = false;
        float startTime = Time.realtimeSinceStartup + delayBeforeStartSecs;
        while (Time.realtimeSinceStartup < startTime + fadeInDurationSecs)
        {
            float timeElapsed = Time.realtimeSinceStartup - startTime;
            float currentAlpha = 0.0f; // should be hidden when delay not expired
            if (timeElapsed >= 0.0f)
            {
                if (!hasPlayedVictorySound) {
                    wordGame.soundManager.PlaySoundVictory();
                }
                hasPlayedVictorySound = true;

                wordGame.isPendingAnimateStarToBoardNum = wordGame.currentMatch.boardNumber;
                currentAlpha = timeElapsed / fadeInDurationSecs;
            }

            yield return null;
        }
        
        SceneManager.LoadScene("SceneSelectBoard");
    }

    /// <summary>
    /// No bounds or null check; GetGridSquare is the checked version.
    /// </summary>
    public WordfitWorldSquare GetWorldGridSquare(int squareLine, int squareCol)
    {
        return worldGridSquare[squareLine, squareCol];
    }

    /// <summary>
    /// Runs when the due time set by Start, a placement, a delete or a previous run has passed, and
    /// then reschedules itself 30 seconds later.
    /// </summary>
    private void UpdateSaveMatchIfPending()
    {
        if (isPendingSaveMatchAtTime > Time.realtimeSinceStartup) { return; }

        // Derived words are recorded before saving so that slots completed by crossing words are
        // stored too.
        AddDerivedWordsIfNeeded();
        SaveGameNow();

        isPendingSaveMatchAtTime = Time.realtimeSinceStartup + 30.0f;
    }

    /// <summary>
    /// Finds slots with no placed word whose squares crossing words have fully filled with a valid
    /// word, and records that word on the slot.
    /// </summary>
    private void AddDerivedWordsIfNeeded()
    {
        for (int wordSlotIndex = 0; wordSlotIndex < wordGame.currentMatch.numWords; wordSlotIndex++)
        {
            if (wordGame.currentMatch.placedWords[wordSlotIndex] != null) { continue; } // only create empty slots

            string wordOnSlot = GetStringOfWordOnSlotIfComplete(wordSlotIndex);
            if (wordOnSlot == null) { continue; }
            
            // Another slot holding the same word as a normal placement is cleared first, so the
            // word stays only where the crossings spell it. A copy that is itself fully derived is
            // kept.
            RemoveDerivedWordFromOtherSlotsIfApplicable(wordOnSlot, wordSlotIndex);
            ApplyPlayerWordToSlots(wordSlotIndex, wordOnSlot, false, true);
        }
    }

    /// <summary>
    /// Clears every other slot whose placed word equals wordOnSlot, unless that slot's letters all
    /// come from crossing words.
    /// </summary>
    private void RemoveDerivedWordFromOtherSlotsIfApplicable(string wordOnSlot, int refDerivedSlotIndex)
    {
        for (int wordSlotIndex = 0; wordSlotIndex < wordGame.currentMatch.numWords; wordSlotIndex++)
        {
            if (wordSlotIndex == refDerivedSlotIndex) { continue; }
            if (wordGame.currentMatch.placedWords[wordSlotIndex] == null) { continue; }
            if (!wordGame.currentMatch.placedWords[wordSlotIndex].Equals(wordOnSlot)) { continue; }
            if (IsPlacedWordFullyDerived(wordSlotIndex)) { continue; }

            ClearWordPlacedOnSlot(wordSlotIndex);
        }
    }

    /// <summary>
    /// Called every frame while dragging so the preview refreshes even when the pointer stays
    /// still; the throttle is in ShowDraggedWordPreviewNearPosition.
    /// </summary>
    private void UpdateContinueShowingWordPreviewIfDragging()
    {
        if ( currentDraggedFloatingWord == null) { return; }

        ShowDraggedWordPreviewNearPosition(lastDragCanvasPosition);
    }

    /// <summary>
    /// Two passes: the first creates or shares a square for every cell of every slot, and the
    /// second marks hint squares, which needs all squares to exist.
    /// </summary>
    private void InitializeWorldGrid()
    {
        worldGridSquare = new WordfitWorldSquare[wordGame.currentMatch.numLines, wordGame.currentMatch.numCols];

        for (int wordSlotIndex = 0; wordSlotIndex < wordGame.currentMatch.numWords; wordSlotIndex++)
        {
            try
            {
                // Slot i's correct word is correctWordsUnnaccented[i], so word indexes and slot
                // indexes match across this class.
                AddWordToWorldGrid(wordGame.currentMatch.correctWordsUnnaccented[wordSlotIndex], wordSlotIndex);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Debug.Log("Except Word: " + wordGame.currentMatch.correctWordsUnnaccented[wordSlotIndex] );
            }
        }

        for (int wordSlotIndex = 0; wordSlotIndex < wordGame.currentMatch.numWords; wordSlotIndex++) {
            InitializeHintsOfSlotIfNeeded(wordSlotIndex);
        }
    }

    /// <summary>
    /// Measures how much of the canvas the top and bottom panels cover, zooms the camera so the
    /// grid fits in what remains, then moves the camera vertically so the grid sits between the
    /// panels.
    /// </summary>
    public void AdjustCameraToGridSize()
    {
        Vector3[] cornerPos_TopPanel = new Vector3[4];
        Vector3[] cornerPos_BottomPanel = new Vector3[4];
        Vector3[] cornerPos_MainCanvas = new Vector3[4];

        linkTopPanel.GetComponent<RectTransform>().GetWorldCorners(cornerPos_TopPanel);
        linkBottomWordsPanel.GetComponent<RectTransform>().GetWorldCorners(cornerPos_BottomPanel);
        linkCanvas.GetComponent<RectTransform>().GetWorldCorners(cornerPos_MainCanvas);

        // Both factors are divided by the canvas's top world y (corner 1 is top-left, corner 0
        // bottom-left), giving fractions on a scale where that y is 1.
        float blockedTopAreaFactor = (cornerPos_MainCanvas[1].y - cornerPos_TopPanel[0].y) / cornerPos_MainCanvas[1].y;
        float blockedBottomAreaFactor = (cornerPos_BottomPanel[1].y - cornerPos_MainCanvas[0].y) / cornerPos_MainCanvas[1].y;

        AdjustCameraZoom(blockedTopAreaFactor, blockedBottomAreaFactor);

        // after setting zoom we have to recalc the factors based on corner distance from screen limits relative to screen size = 1.0f height
        float finalGridTopAreaPlusBlockedFactor = blockedTopAreaFactor * 0.5f;
        float finalGridBottomAreaPlusBlockedFactor = -blockedBottomAreaFactor * 0.5f;
        // this gives the percentage of the screen height before and after the main canvas where the top or bottom panel stop to get out the screen limits
        // here we can acquire the distance relative to the screen height, so we multiply it by the current final screen height, wich is OrthographicSize * 2.0f;
        // if percentTopArea + percent BottomArea > 0, the final camera position will be above center (positive y).
        float absoluteShiftYCamera = (finalGridTopAreaPlusBlockedFactor + finalGridBottomAreaPlusBlockedFactor) * (2.0f * Camera.main.orthographicSize);
        Camera.main.transform.position = new Vector3(0, absoluteShiftYCamera, Camera.main.transform.position.z);
    }

    /// <summary>
    /// Tap-to-place path: needs a selected slot and a word that the match accepts there. The word
    /// is then written with the placement animation.
    /// </summary>
    public bool TryToPlaceWordOnSelectedSlot(int refWordIndex)
    {
        if ( currentClickedSlotIndex < 0 ) { return false; }
        if ( !wordGame.currentMatch.CanWordBePlacedOnSlot(worldGridSquare, refWordIndex, wordGame.currentMatch.gridSlots[currentClickedSlotIndex], true)) { return false; }

        // The top bar is flagged for a rebuild because a word it listed has just been placed.
        this.GetComponent<WordfitMatchUITopBar>().SetPendingRebuildTopBarAndFilters();

        return ApplyPlayerWordToSlots(currentClickedSlotIndex, wordGame.currentMatch.correctWordsUnnaccented[refWordIndex], false, true);
    }

    /// <summary>
    /// Sets orthographicSize, which is half the visible height, to the larger of the sizes needed
    /// to fit the grid's width and its height, each with 5% padding.
    /// </summary>
    private void AdjustCameraZoom(float blockedTopAreaFactor, float blockedBottomAreaFactor)
    {
        // vertical space to keep occupied by the grid
        float gridAreaFreeFactor = 1.0f - (blockedTopAreaFactor + blockedBottomAreaFactor);

        const float tilePaddingFactor = 1.05f;
        float screenWidthOnHeightOneFactor = (float)Screen.width / Screen.height;

        // Example: 8 columns on a 1080x1920 screen (ratio 0.5625) need 8 × 0.5 / 0.5625 × 1.05 ≈
        // 7.47.
        float sizeByWidthFactor = wordGame.currentMatch.numCols * 0.5f / screenWidthOnHeightOneFactor * tilePaddingFactor;
        // Example: 10 lines with 60% of the height free need 10 / 1.2 × 1.05 = 8.75, so the height
        // decides here and the size is 8.75.
        float sizeByHeightFactor = wordGame.currentMatch.numLines / (gridAreaFreeFactor * 2.0f) * tilePaddingFactor;

        Camera.main.orthographicSize = Math.Max(sizeByHeightFactor, sizeByWidthFactor);
    }

    /// <summary>
    /// Marks the square at the slot's hintIndex as a hint letter; slots with a negative hintIndex
    /// have no hint.
    /// </summary>
    private void InitializeHintsOfSlotIfNeeded(int slotIndex)
    {
        WordfitGridSlot refSlot = wordGame.currentMatch.gridSlots[slotIndex];
        if (refSlot.hintIndex < 0) { return; }

        int squareLine = refSlot.startLine;
        int squareCol = refSlot.startCol;
        if (refSlot.isHoriz)
        {
            squareCol = refSlot.startCol + refSlot.hintIndex;
        }
        else
        {
            squareLine = refSlot.startLine + refSlot.hintIndex;
        }

        worldGridSquare[squareLine, squareCol].SetIsHintLetter();
    }

    /// <summary>
    /// Walks the slot's cells. A cell already created by an earlier word only records this slot as
    /// passing through it. A new cell gets a square instantiated under the grid parent at the
    /// match's world position, holding this word's letter as the correct element.
    /// </summary>
    private void AddWordToWorldGrid(string wordToPut, int slotIndex)
    {
        WordfitGridSlot refGridSlot = wordGame.currentMatch.gridSlots[slotIndex];
        for (int wordGameProcessingCharIndex = 0; wordGameProcessingCharIndex < refGridSlot.wordSize; wordGameProcessingCharIndex++)
        {
            int squareLine = refGridSlot.startLine;
            int squareCol = refGridSlot.startCol;
            if (refGridSlot.isHoriz) {
                squareCol = refGridSlot.startCol + wordGameProcessingCharIndex;
            }
            else {
                squareLine = refGridSlot.startLine + wordGameProcessingCharIndex;
            }

            // The word processed has a square already initialized with another word
            if ( worldGridSquare[squareLine, squareCol] != null ) {
                // At a crossing, the square's correct element stays the one set by the first word
                // that created it.
                worldGridSquare[squareLine, squareCol].AddCorrectWordToThisSquare(slotIndex);
            }
            else { // This could be the first word passing through this square
                float posX = wordGame.currentMatch.ConvertGridColToWorldX(squareCol);
                float posY = wordGame.currentMatch.ConvertGridLineToWorldY(squareLine);

                GameObject tileObj = Instantiate(linkPrefabForWorldSquare, Vector3.zero, Quaternion.identity);
                tileObj.name = "WorldSquare_Line" + squareLine + "_Col" + squareCol;
                // worldPositionStays is false so the square takes the grid parent's transform
                // before its local position is set.
                tileObj.transform.SetParent(linkWorldSquareGrid.transform, false);

                tileObj.transform.localPosition = new Vector3(posX, posY, 0);

                int correctElementIndex = wordGame.currentMatch.ConvertLetterToElementId(wordToPut[ wordGameProcessingCharIndex ]);

                worldGridSquare[squareLine, squareCol] = tileObj.GetComponent<WordfitWorldSquare>();
                worldGridSquare[squareLine, squareCol].InitializeSquare(slotIndex, correctElementIndex, wordGame.currentMatch.boardSymbolType);
            }
        }
    }

    public bool HasDraggedWordStartedFloating()
    {
        return currentDraggedFloatingWord != null;
    }

    /// <summary>
    /// Swaps any current floating word for a new one made from the top bar word, then updates the
    /// highlights of every slot against the dragged word.
    /// </summary>
    public void StartDraggingWordFromTopBar(int correctWordIndex)
    {
        ResetDragHighlightOfAllSquares();

        DeleteCurrentDraggedWordIfApplicable();
        this.GetComponent<WordfitMatchUITopBar>().CreateWordFloatingOrOnPanel(correctWordIndex, false);
        
        UpdateDragHighlights();

        this.GetComponent<WordfitMatchUITopBar>().SetPendingRebuildTopBarAndFilters();
    }

    /// <summary>
    /// Picks up a word already on the grid: a floating copy is created, the slot is cleared, and a
    /// save is forced on the next frame.
    /// </summary>
    public void StartDraggingWordFromGrid(int slotIndex)
    {
        ResetDragHighlightOfAllSquares();

        DeleteCurrentDraggedWordIfApplicable();
        string sameText = wordGame.currentMatch.placedWords[slotIndex];
        int correctIndex = wordGame.currentMatch.GetCorrectWordIndexForWord(sameText);

        // Returns when the placed text is not one of the match's correct words, e.g. null for an
        // empty slot, and no floating word is created.
        if (correctIndex < 0) { return; }

        this.GetComponent<WordfitMatchUITopBar>().CreateWordFloatingOrOnPanel(correctIndex, false);
        ClearWordPlacedOnSlot(slotIndex);

        UpdateDragHighlights();

        this.GetComponent<WordfitMatchUITopBar>().SetPendingRebuildTopBarAndFilters();

        isPendingSaveMatchAtTime = 0.0f;
    }

    /// <summary>
    /// Moves the floating word to the pointer and stores the position so Update can keep refreshing
    /// the preview between input events.
    /// </summary>
    public void ContinueDragWord(Vector2 canvasPosition)
    {
        if ( currentDraggedFloatingWord == null) { return; }

        currentDraggedFloatingWord.transform.position = new Vector3(canvasPosition.x, canvasPosition.y, 0.0f);
        lastDragCanvasPosition = canvasPosition;

        if (isPendingRetrievePositionOfFloatingWord)
        {
            isPendingRetrievePositionOfFloatingWord = false;
            // Records the drag position as the point where a rejected word flies back to.
            this.GetComponent<WordfitMatchUITopBar>().lastPositionToReturnWrongWord = currentDraggedFloatingWord.transform.position;
        }
    }

    /// <summary>
    /// Corner 1 of GetWorldCorners is the top-left corner, so its y is the top edge of the bottom
    /// words panel.
    /// </summary>
    public float GetWordAreaTopmostY()
    {
        Vector3[] cornerRectWords = new Vector3[4];
        linkBottomWordsPanel.GetComponent<RectTransform>().GetWorldCorners(cornerRectWords);

        // Y increases from bottom to top
        float bottomPanelTopY = cornerRectWords[1].y;
        return bottomPanelTopY;
    }

    /// <summary>
    /// On drop, a successful placement destroys the floating word; a failed one hands it to the
    /// fly-back animation, which destroys it on arrival.
    /// </summary>
    public void FinishDragWord(Vector2 canvasPosition)
    {
        if ( currentDraggedFloatingWord == null) { return; }

        bool applyResult = ApplyDraggedWordToLocation(canvasPosition);
        if (!applyResult)
        {
            MakeAnimationMoveDraggedWordBackToTopPanel();
        }
        else {
            DeleteCurrentDraggedWordIfApplicable();
        }

        ResetDragHighlightOfAllSquares();

        this.GetComponent<WordfitMatchUITopBar>().SetPendingRebuildTopBarAndFilters();
    }

    /// <summary>
    /// Hands ownership of the floating object to the fly-back animation; any word already flying
    /// back is replaced in the field without being destroyed.
    /// </summary>
    private void MakeAnimationMoveDraggedWordBackToTopPanel()
    {
        currentAnimatingWordBackToTopBar = currentDraggedFloatingWord;
        currentDraggedFloatingWord = null;
    }

    private void ResetDragHighlightOfAllSquares()
    {
        for (int squareLine = 0; squareLine < wordGame.currentMatch.numLines; squareLine++)
        {
            for (int squareCol = 0; squareCol < wordGame.currentMatch.numCols; squareCol++)
            {
                if (worldGridSquare[squareLine, squareCol] == null) { continue; }
                worldGridSquare[squareLine, squareCol].ResetDragHighlightMode();
            }
        }
    }

    /// <summary>
    /// Needs currentDraggedFloatingWord to be set; both drag-start paths create it before this
    /// call.
    /// </summary>
    private void UpdateDragHighlights()
    {
        int correctWordIndex = currentDraggedFloatingWord.GetComponent<WordfitWordOnPanel>().wordIndex;
        string draggedText = wordGame.currentMatch.correctWordsUnnaccented[correctWordIndex];

        for (int wordSlotIndex = 0; wordSlotIndex < wordGame.currentMatch.numWords; wordSlotIndex++)
        {
            WordfitWordHighlightType matchType = MatchGridWordToString(wordGame.currentMatch.gridSlots[wordSlotIndex], draggedText);
            SetDragHighlightModeOfSquares(wordGame.currentMatch.gridSlots[wordSlotIndex], matchType);
        }
    }

    private void SetDragHighlightModeOfSquares( WordfitGridSlot refGridWord, WordfitWordHighlightType highlightType )
    {
        for (int charIndex = 0; charIndex < refGridWord.wordSize; charIndex++)
        {
            int squareLine = refGridWord.startLine;
            int squareCol = refGridWord.startCol;
            if (refGridWord.isHoriz) {
                squareCol = refGridWord.startCol + charIndex;
            }
            else {
                squareLine = refGridWord.startLine + charIndex;
            }

            worldGridSquare[squareLine, squareCol].SetDragHighlightMode(highlightType);
        }
    }

    /// <summary>
    /// Checks only squares that are already filled: any mismatch gives INVALID_LETTERS, otherwise
    /// OK_VALID_DESTINATION, which includes an empty slot. Example: dragging TREE onto a 4-letter
    /// slot whose only filled square, at index 2, holds E gives OK; if it held A the result is
    /// INVALID.
    /// </summary>
    private WordfitWordHighlightType MatchGridWordToString(WordfitGridSlot refGridSlot, String wordText )
    {
        // This shouldn't happen
        if ( refGridSlot.wordSize != wordText.Length ) { return WordfitWordHighlightType.NOT_HIGHLIGHTED; }

        int lettersFilledCount = 0;
        bool isInvalidLetters = false;
        for (int charIndex = 0; charIndex < refGridSlot.wordSize; charIndex++)
        {
            int squareLine = refGridSlot.startLine;
            int squareCol = refGridSlot.startCol;
            if (refGridSlot.isHoriz) {
                squareCol = refGridSlot.startCol + charIndex;
            }
            else {
                squareLine = refGridSlot.startLine + charIndex;
            }

            int filledElementIndex = worldGridSquare[squareLine, squareCol].GetAnyFilledElementId();
            if ( filledElementIndex < 0 ) { continue; } // not filled, this is prob a hint char
            lettersFilledCount++;

            if (filledElementIndex != wordGame.currentMatch.ConvertLetterToElementId(wordText[charIndex])) {
                isInvalidLetters = true;
            }
        }

        if ( isInvalidLetters ) { return WordfitWordHighlightType.INVALID_LETTERS; }

        return WordfitWordHighlightType.OK_VALID_DESTINATION;
    }

    /// <summary>
    /// Rebuilds the preview when the pointer has moved more than 50 canvas units or when the square
    /// fade-out delay has passed since the last preview; otherwise it returns, so the preview is
    /// not rewritten every frame.
    /// </summary>
    private void ShowDraggedWordPreviewNearPosition(Vector2 touchCanvasPosition)
    {
        // Prevent setting the same area if it is reset during drag after time expired
        bool shouldRecalcPreview = false;
        if (lastWordPreviewTime + WordfitWorldSquare.WORD_PREVIEW_DELAY_TO_START_FADEOUT_SECONDS < Time.realtimeSinceStartup)
        {
            shouldRecalcPreview = true; // should recalc even if if touch position didn't change, to reset preview if not valid.
        }
        if ((lastWordPreviewDragPosition - touchCanvasPosition).magnitude > 50.0f)
        {
            shouldRecalcPreview = true;
        }
        if (!shouldRecalcPreview) { return; }

        lastWordPreviewDragPosition = touchCanvasPosition;
        lastWordPreviewTime = Time.realtimeSinceStartup;

        int refCorrectWordIndex = currentDraggedFloatingWord.GetComponent<WordfitWordOnPanel>().wordIndex;
        int nearestValidSlotIndex = wordGame.currentMatch.GetNearestValidSlotToPlaceWord(worldGridSquare, touchCanvasPosition, refCorrectWordIndex);
        // No valid slot near the pointer leaves the grid without a new preview.
        if (nearestValidSlotIndex < 0) { return; }

        ApplyPlayerWordToSlots(nearestValidSlotIndex, wordGame.currentMatch.correctWordsUnnaccented[refCorrectWordIndex], true, true);
    }

    /// <summary>
    /// Places the dragged word on the nearest valid slot. If there is none, the error sound plays
    /// only when the drop point is over an existing square, and the method returns false.
    /// </summary>
    private bool ApplyDraggedWordToLocation(Vector2 canvasPosition)
    {
        int correctWordIndex = currentDraggedFloatingWord.GetComponent<WordfitWordOnPanel>().wordIndex;
        string draggedText = wordGame.currentMatch.correctWordsUnnaccented[correctWordIndex];

        int nearestValidSlotIndex = wordGame.currentMatch.GetNearestValidSlotToPlaceWord(worldGridSquare, canvasPosition, correctWordIndex);
        if (nearestValidSlotIndex < 0) {
            PlayErrorSoundIfPositionIsInsideSlot(canvasPosition);
            return false;
        }

        return ApplyPlayerWordToSlots(nearestValidSlotIndex, draggedText, false, true);
    }

    private void PlayErrorSoundIfPositionIsInsideSlot(Vector2 refCanvasPosition)
    {
        // The canvas position is used as a screen point and turned into world space, then into
        // line and column.
        Vector2 squarePos = Camera.main.ScreenToWorldPoint(refCanvasPosition);
        int lineOfTouchPoint = wordGame.currentMatch.ConvertWorldPosToLineCol(squarePos, true);
        int colOfTouchPoint = wordGame.currentMatch.ConvertWorldPosToLineCol(squarePos, false);

        // Square empty, or out of limits, return -1
        if (GetGridSquare(lineOfTouchPoint, colOfTouchPoint) == null) { return; }

        wordGame.soundManager.PlaySoundWordDroppedOnInvalidSlot();
    }

    /// <summary>
    /// Searches the letters on the grid rather than placedWords, so words completed by crossings
    /// also count.
    /// </summary>
    public bool IsWordPlacedOnGrid(string wordBeingSearched)
    {
        for (int wordSlotIndex = 0; wordSlotIndex < wordGame.currentMatch.numWords; wordSlotIndex++)
        {
            string wordOnSlot = GetStringOfWordOnSlotIfComplete(wordSlotIndex);
            if (wordOnSlot == null) { continue; } // not a complete word
            if (!wordOnSlot.Equals(wordBeingSearched)) { continue; }

            return true; // was found
        }

        return false;
    }

    /// <summary>
    /// Builds the slot's text from the squares' filled elements, including letters placed by
    /// crossing words. Returns null if any square is empty or if the text is not one of the match's
    /// correct words.
    /// </summary>
    private string GetStringOfWordOnSlotIfComplete(int wordSlotIndex)
    {
        WordfitGridSlot refGridWord = wordGame.currentMatch.gridSlots[wordSlotIndex];
        string result = string.Empty;

        for (int charIndex = 0; charIndex < refGridWord.wordSize; charIndex++)
        {
            int squareLine = refGridWord.startLine;
            int squareCol = refGridWord.startCol;
            if (refGridWord.isHoriz) {
                squareCol = refGridWord.startCol + charIndex;
            }
            else {
                squareLine = refGridWord.startLine + charIndex;
            }

            int elemId = worldGridSquare[squareLine, squareCol].GetAnyFilledElementId();
            if (elemId < 0) // This slot doesnt contain a complete word
            {
                if ( wordGame.currentMatch.placedWords[wordSlotIndex] != null ) {
                    Debug.Log("GetStringOfWordOnSlotIfComplete BUG: vai retornar null mas tem placedWord nesse index " + wordSlotIndex + "   word: " + wordGame.currentMatch.placedWords[wordSlotIndex] );
                }
                return null; 
            }

            result += wordGame.currentMatch.ConvertElementIdToLetter(elemId);
        }

        if ( GetWordIndexFromString(result) < 0 ) { return null; }
        return result;
    }

    /// <summary>
    /// Checks length first. A real placement writes placedWords, plays the click sound, schedules a
    /// save in 0.5 s, flags the top bar and sets each square's player letter. A preview only sets
    /// preview letters and plays a softer sound. Returns false only on a length mismatch.
    /// </summary>
    private bool ApplyPlayerWordToSlots(int gridSlotIndex, string playerWordToApply, bool isPreview, bool shouldMakeWordPlacementAnim )
    {
        WordfitGridSlot refSlot = wordGame.currentMatch.gridSlots[gridSlotIndex];
        if ( refSlot.wordSize != playerWordToApply.Length )
        {
            Debug.Log("ERROR word sizes doesnt match!!");
            return false;
        }

        // set to the array in the game logic
        if (!isPreview)
        {
            wordGame.currentMatch.placedWords[gridSlotIndex] = playerWordToApply;

            wordGame.soundManager.PlayWordClickSound();

            isPendingSaveMatchAtTime = Time.realtimeSinceStartup + 0.5f; // Save Match after complete word  placement

            this.GetComponent<WordfitMatchUITopBar>().SetPendingRebuildTopBarAndFilters();
        }
        else
        {
            wordGame.soundManager.PlaySubtleWordPreviewSound();
        }

        for ( int wordLetterPosition = 0; wordLetterPosition < refSlot.wordSize; wordLetterPosition++)
        {
            // Apply grid element squares
            int squareLine = refSlot.startLine;
            int squareCol = refSlot.startCol;
            if (refSlot.isHoriz ) {
                squareCol = refSlot.startCol + wordLetterPosition;
            }
            else {
                squareLine = refSlot.startLine + wordLetterPosition;
            }

            int elementId = wordGame.currentMatch.ConvertLetterToElementId( playerWordToApply[wordLetterPosition] );
            
            if ( isPreview ) {
                worldGridSquare[squareLine, squareCol].SetPreviewLetterIndex(elementId);
            }
            else {
                // The slot direction is passed so the square knows whether the horizontal or the
                // vertical word set this letter.
                worldGridSquare[squareLine, squareCol].SetPlayerSelectedLetterIndex(elementId, refSlot.isHoriz);
            }
        }

        // The placement animation runs only for real placements that ask for it, not for previews
        // or replayed saves.
        if ( !isPreview && shouldMakeWordPlacementAnim) {
            StartAnimationOfDroppedWordOnGrid(gridSlotIndex);
        }

        return true;
    }

    private void StartAnimationOfDroppedWordOnGrid(int gridSlotIndex)
    {
        WordfitGridSlot refSlot = wordGame.currentMatch.gridSlots[gridSlotIndex];
        // Each square gets its letter position so the animation can run along the word.
        for (int charIndex = 0; charIndex < refSlot.wordSize; charIndex++) { // Start animation on the matrix squares
            int squareLine = refSlot.startLine;
            int squareCol = refSlot.startCol;
            if (refSlot.isHoriz) {
                squareCol = refSlot.startCol + charIndex;
            }
            else {
                squareLine = refSlot.startLine + charIndex;
            }

            worldGridSquare[squareLine, squareCol].StartPlacedLetterAnim(charIndex);
        }
    }
    
    private void DeleteCurrentDraggedWordIfApplicable()
    {
        if ( currentDraggedFloatingWord == null) { return; }

        Destroy(currentDraggedFloatingWord);
        currentDraggedFloatingWord = null;
    }

    /// <summary>
    /// elemIndex indexes the atlas for the board's symbol type; any other symbol type throws. The
    /// isHint parameter does not affect which sprite is picked.
    /// </summary>
    public Sprite GetSpriteForLetter(int elemIndex, bool isHint, WordfitBoardSymbolType symbolType)
    {
        switch (symbolType)
        {
            case WordfitBoardSymbolType.LETTER: {
                return linkAtlasLetters[elemIndex];
            }
            case WordfitBoardSymbolType.NUMBER: {
                return linkAtlasNumbers[elemIndex];
            }
            // Different sprite for symbols because they are bigger
            case WordfitBoardSymbolType.FOOD_AND_DRINK: {
                return linkAtlasSymbolsFoodAndDrink[elemIndex];
            }
            case WordfitBoardSymbolType.SPORT_AND_PROFESSIONS: {
                return linkAtlasSymbolsSportAndProfessions[elemIndex];
            }
            case WordfitBoardSymbolType.MUSICAL_INSTRUMENT: {
                return linkAtlasSymbolsMusicalInstruments[elemIndex];
            }
            case WordfitBoardSymbolType.FLAG: {
                return linkAtlasSymbolsFlags[elemIndex];
            }
            case WordfitBoardSymbolType.ANIMALS: {
                return linkAtlasSymbolsAnimals[elemIndex];
            }
            case WordfitBoardSymbolType.VEHICLE: {
                return linkAtlasSymbolsVehicles[elemIndex];
            }
            case WordfitBoardSymbolType.TOOL: {
                return linkAtlasSymbolsTools[elemIndex];
            }
            case WordfitBoardSymbolType.SOCIAL_APP: {
                return linkAtlasSymbolsSocialApps[elemIndex];
            }
            case WordfitBoardSymbolType.VIDEO_GAME: {
                return linkAtlasSymbolsVideoGames[elemIndex];
            }
            default:
                throw new Exception("Unknown Symbol type: " + symbolType);
        }
    }

    public bool IsModalPanelShowing() {
        return this.GetComponent<WordfitMatchUIPanels>().IsModalPanelOpen();
    }

    /// <summary>
    /// Bounds-checked lookup that returns null outside the grid or for a cell no slot uses.
    /// </summary>
    public WordfitWorldSquare GetGridSquare(int refLine, int refCol)
    {
        if ( refLine < 0 || refLine >= wordGame.currentMatch.numLines ) { return null; }
        if (refCol < 0 || refCol >= wordGame.currentMatch.numCols) { return null; }

        return worldGridSquare[refLine, refCol];
    }

    public int GetDraggableWordFromTopBar(Vector2 canvasPos)
    {
        WordfitWordOnPanel wordTouched = this.GetComponent<WordfitMatchUITopBar>().GetDraggableWordFromTopBar(canvasPos);
        if (wordTouched == null) { return -1; }

        return wordTouched.wordIndex;
    }

    /// <summary>
    /// Lists every complete slot that passes through the tapped square (up to two at a crossing),
    /// then chooses which one to drag.
    /// </summary>
    public int GetDraggableSlotIndexFromSquare(int squareLine, int squareCol)
    {
        if (squareLine < 0 || squareCol < 0 || squareLine >= wordGame.currentMatch.numLines || squareCol >= wordGame.currentMatch.numCols) { return -1; }
        if (worldGridSquare[squareLine, squareCol] == null) { return -1; }

        List<int> dragCandidatesSlotIndex = new List<int>();

        for (int wordSlotIndex = 0; wordSlotIndex < wordGame.currentMatch.numWords; wordSlotIndex++)
        {
            WordfitGridSlot refGridWord = wordGame.currentMatch.gridSlots[wordSlotIndex];

            string wordOnSlot = GetStringOfWordOnSlotIfComplete(wordSlotIndex);
            if (wordOnSlot == null) { continue; } // not a complete word

            for (int charIndex = 0; charIndex < refGridWord.wordSize; charIndex++)
            {
                int refLine = refGridWord.startLine;
                int refCol = refGridWord.startCol;
                if (refGridWord.isHoriz) {
                    refCol = refGridWord.startCol + charIndex;
                }
                else {
                    refLine = refGridWord.startLine + charIndex;
                }

                if (refLine == squareLine && refCol == squareCol ) {
                    dragCandidatesSlotIndex.Add(wordSlotIndex);
                }
            }
        }

        if ( dragCandidatesSlotIndex.Count == 0 ) { return -1; }

        int wordSlotToDrag = GetDraggableWordSlotFromList(dragCandidatesSlotIndex);
        return wordSlotToDrag;
    }

    /// <summary>
    /// Only the first two candidates are examined. A fully derived slot is never chosen because
    /// lifting it would remove letters held by crossing words. When both slots have letters of
    /// their own, the horizontal one wins.
    /// </summary>
    private int GetDraggableWordSlotFromList(List<int> dragCandidatesSlotIndex)
    {
        if (dragCandidatesSlotIndex.Count == 1) {
            if ( IsPlacedWordFullyDerived(dragCandidatesSlotIndex[0] ) ) { return -1; }
            return dragCandidatesSlotIndex[0];
        }

        if (IsPlacedWordFullyDerived(dragCandidatesSlotIndex[0]))
        {
            if (IsPlacedWordFullyDerived(dragCandidatesSlotIndex[1])) { return -1; }
            return dragCandidatesSlotIndex[1];
        }

        if (IsPlacedWordFullyDerived(dragCandidatesSlotIndex[1]))
        {
            if (IsPlacedWordFullyDerived(dragCandidatesSlotIndex[0])) { return -1; }
            return dragCandidatesSlotIndex[0];
        }

        // both words has at least 1 new char, prefer horizontal one
        WordfitGridSlot refSlot = wordGame.currentMatch.gridSlots[dragCandidatesSlotIndex[0]];
        if (refSlot.isHoriz) { return dragCandidatesSlotIndex[0]; }
        else { return dragCandidatesSlotIndex[1]; }
    }

    /// <summary>
    /// True when every non-hint square is shared by at least two slots and every slot through it
    /// has a placed word, i.e. crossings supply all its letters. A slot with wordSize 0 returns
    /// true.
    /// </summary>
    private bool IsPlacedWordFullyDerived(int wordSlotIndex)
    {
        WordfitGridSlot refGridWord = wordGame.currentMatch.gridSlots[wordSlotIndex];
        for (int charIndex = 0; charIndex < refGridWord.wordSize; charIndex++)
        {
            int refLine = refGridWord.startLine;
            int refCol = refGridWord.startCol;
            if (refGridWord.isHoriz) {
                refCol = refGridWord.startCol + charIndex;
            }
            else {
                refLine = refGridWord.startLine + charIndex;
            }

            if (worldGridSquare[refLine, refCol].IsHintLetter()) { continue; }
            if (worldGridSquare[refLine, refCol].GetCountOfWordsThatPassesHere() <= 1) { return false; }
            if (!AreAllWordsOnThisSquareFilled(refLine, refCol)) { return false; }
        }

        return true;
    }
    
    private bool AreAllWordsOnThisSquareFilled(int refLine, int refCol)
    {
        for (int i = 0; i < worldGridSquare[refLine, refCol].correctWordIndexesThatPassesHere.Count; i++)
        {
            int wordSlotIndex = worldGridSquare[refLine, refCol].correctWordIndexesThatPassesHere[i];
            if (wordGame.currentMatch.placedWords[wordSlotIndex] == null) { return false; }
        }

        return true; // all words present
    }
    
    /// <summary>
    /// Clears placedWords for the slot and resets each square's player letter for this slot's
    /// direction, then plays the erase sound.
    /// </summary>
    private void ClearWordPlacedOnSlot(int slotIndex)
    {
        WordfitGridSlot refSlot = wordGame.currentMatch.gridSlots[slotIndex];
        wordGame.currentMatch.placedWords[slotIndex] = null;

        for (int wordLetterPosition = 0; wordLetterPosition < refSlot.wordSize; wordLetterPosition++)
        {
            // Apply grid element squares
            int squareLine = refSlot.startLine;
            int squareCol = refSlot.startCol;
            if (refSlot.isHoriz) {
                squareCol = refSlot.startCol + wordLetterPosition;
            }
            else {
                squareLine = refSlot.startLine + wordLetterPosition;
            }

            worldGridSquare[squareLine, squareCol].SetPlayerSelectedLetterIndex(-1, refSlot.isHoriz);
        }
        
        wordGame.soundManager.PlaySoundEraseWord();
    }
    
    /// <summary>
    /// Returns the first slot whose correct word equals refString, or -1; a word used twice always
    /// maps to the first slot.
    /// </summary>
    private int GetWordIndexFromString(string refString)
    {
        for (int wordSlotIndex = 0; wordSlotIndex < wordGame.currentMatch.numWords; wordSlotIndex++)
        {
            if (wordGame.currentMatch.correctWordsUnnaccented[wordSlotIndex].Equals(refString)) { return wordSlotIndex; }
        }

        return -1;
    }

    /// <summary>
    /// Tapping a square crossed by the selected slot prefers the other direction, so a second tap
    /// at a crossing switches between across and down. Otherwise horizontal is preferred.
    /// </summary>
    public void SetSelectedGridSlot(int refLine, int refCol)
    {
        bool preferredHoriz = true;
        if ( currentClickedSlotIndex >= 0) { // had already selected another word, so prefer at least the opposite orientation
            for (int i = 0; i < GetGridSquare(refLine, refCol).correctWordIndexesThatPassesHere.Count; i++)
            {
                if (GetGridSquare(refLine, refCol).correctWordIndexesThatPassesHere[i] == currentClickedSlotIndex)
                {
                    WordfitGridSlot currentSelectedSlot = wordGame.currentMatch.gridSlots[currentClickedSlotIndex];
                    preferredHoriz = !currentSelectedSlot.isHoriz;
                    break;
                }
            }
        }

        int clickedWordSlotIndex = GetWordSlotIndexFromSquare(refLine, refCol, preferredHoriz);
        if (clickedWordSlotIndex < 0) { return; }

        SetSelectedGridSlotByIndex(clickedWordSlotIndex);
    }

    /// <summary>
    /// Selects and highlights the slot, limits the top bar to words of its length and plays the
    /// selection sound. The slot index must be valid because gridSlots is indexed with it.
    /// </summary>
    private void SetSelectedGridSlotByIndex(int refSlotIndex)
    {
        currentClickedSlotIndex = refSlotIndex;

        if (refSlotIndex >= 0) { lastValidClickedSlotIndex = refSlotIndex;  } // used to set active slot after delete

        WordfitGridSlot refSlot = wordGame.currentMatch.gridSlots[refSlotIndex];

        SetSelectedSlotHighlight(refSlot);

        this.GetComponent<WordfitMatchUITopBar>().SetSingleFilterEnabledDueToWordSelected(refSlot.wordSize);

        wordGame.soundManager.PlaySoundSelectedSlot();

        // In debug cheat mode, the slot's correct word is placed at once and the timer gains 2.1 s
        // per letter; e.g. a 5-letter word adds 10.5 s.
        if (WordfitDebugOptions.IsDebugCheatModeActive() ) {
            ApplyPlayerWordToSlots(currentClickedSlotIndex, wordGame.currentMatch.correctWordsUnnaccented[currentClickedSlotIndex], false, true);

            wordGame.currentMatch.currentTimeSeconds += 2.1f * wordGame.currentMatch.correctWordsUnnaccented[currentClickedSlotIndex].Length;
        }
    }

    /// <summary>
    /// Deletes only a complete, valid word that has letters of its own; a fully derived word only
    /// has the selection restored.
    /// </summary>
    public void ClearWordOnCurrentSelectedSlot()
    {
        if ( currentClickedSlotIndex < 0 ) { return; } // no slot selected, so cant delete
        string placedWord = wordGame.currentMatch.placedWords[currentClickedSlotIndex];
        if (wordGame.currentMatch.GetCorrectWordIndexForWord(placedWord) < 0) { return; } // only delete complete words

        string wordOnSlot = GetStringOfWordOnSlotIfComplete(currentClickedSlotIndex);
        if (wordOnSlot == null) { return; } // not a complete word
        if (wordGame.currentMatch.GetCorrectWordIndexForWord(wordOnSlot) < 0) { return; } // not a valid word
        if (IsPlacedWordFullyDerived(currentClickedSlotIndex)) {
            // The reselect is delayed by 0.05 s, which lets other handlers in the same input
            // frame, such as the top bar filter reset, run first.
            Invoke("SetPreviouslySelectedSlotIndex", 0.05f); // reset slot selection
            return;
        }

        ClearWordPlacedOnSlot(currentClickedSlotIndex);
        this.GetComponent<WordfitMatchUITopBar>().SetPendingRebuildTopBarAndFilters();

        isPendingSaveMatchAtTime = 0.0f; // force a save now

        Invoke("SetPreviouslySelectedSlotIndex", 0.05f);
    }

    private void SetPreviouslySelectedSlotIndex()
    {
        if (lastValidClickedSlotIndex < 0) { return; }
        SetSelectedGridSlotByIndex(lastValidClickedSlotIndex);
    }

    /// <summary>
    /// Restores the top bar's "all" filter only if a slot was selected, then clears the highlights
    /// and the selection.
    /// </summary>
    public void ResetSelectedGridSlot()
    {
        if (currentClickedSlotIndex >= 0)
        {
            this.GetComponent<WordfitMatchUITopBar>().SetSelectedFilterAll();
        }

        ResetSelectedWordHighlights();
        currentClickedSlotIndex = -1;
    }

    /// <summary>
    /// Returns the first slot through the square in the preferred direction, otherwise the first
    /// slot through it, or -1 when the square is missing or empty.
    /// </summary>
    private int GetWordSlotIndexFromSquare(int refLine, int refCol, bool preferredIsHoriz)
    {
        WordfitWorldSquare refSquare = GetGridSquare(refLine, refCol);
        if (refSquare == null || refSquare.correctWordIndexesThatPassesHere.Count <= 0) { return -1; }

        WordfitGridSlot wordCandidate = null;
        for (int i = 0; i < refSquare.correctWordIndexesThatPassesHere.Count; i++)
        {
            wordCandidate = wordGame.currentMatch.gridSlots[refSquare.correctWordIndexesThatPassesHere[i]];
            if (wordCandidate.isHoriz != preferredIsHoriz) { continue; }

            return refSquare.correctWordIndexesThatPassesHere[i]; // return first preferred word index
        }

        return refSquare.correctWordIndexesThatPassesHere[0]; // otherwise return the first candidate possible for the current square
    }

    private void SetSelectedSlotHighlight(WordfitGridSlot refSlot)
    {
        ResetSelectedWordHighlights();

        for ( int charIndex = 0; charIndex < refSlot.wordSize; charIndex++)
        {
            int refLine = refSlot.startLine;
            int refCol = refSlot.startCol;
            if (refSlot.isHoriz) {
                refCol = refSlot.startCol + charIndex;
            }
            else {
                refLine = refSlot.startLine + charIndex;
            }

            // The first and last flags let the square draw the ends of the selection highlight.
            worldGridSquare[refLine, refCol].SetSlotSelectedHighlight(refSlot.isHoriz, charIndex == 0, charIndex == refSlot.wordSize - 1);
        }
    }

    private void ResetSelectedWordHighlights()
    {
        for (int refLine = 0; refLine < wordGame.currentMatch.numLines; refLine++)
        {
            for (int refCol = 0; refCol < wordGame.currentMatch.numCols; refCol++)
            {
                if ( worldGridSquare[refLine, refCol] == null) { continue; }
                worldGridSquare[refLine, refCol].ResetSlotSelectedHighlight();
            }
        }
    }

    /// <summary>
    /// Saves before leaving so progress survives the scene change.
    /// </summary>
    public void ExitCurrentMatch() {
        SaveGameNow();
        SceneManager.LoadScene("SceneMainMenu");
    }

    public void SaveGameNow()
    {
        // avoid save match when no words was placed or any time elapsed
        if (wordGame.currentMatch.currentTimeSeconds >= 10.0f || wordGame.currentMatch.GetNumberOfWordsPlaced() >= 1)
        {
            wordGame.saveLoadManager.SaveCurrentMatch();
        }
    }

    /// <summary>
    /// Empties every placed word and saves, which still happens once 10 seconds have passed, then
    /// reloads the match scene so the grid is rebuilt from empty data.
    /// </summary>
    public void RestartBoard() {
        for (int i = 0; i < wordGame.currentMatch.numWords; i++) {
            wordGame.currentMatch.placedWords[i] = null;
        }

        SaveGameNow();
        SceneManager.LoadScene("SceneMatch");
    }
}
