using UnityEngine;
using UnityEngine.EventSystems;

// Class to handle touches/actions by the user. It receives events from the slots.
public class WordfitMatchUITouchHandler : MonoBehaviour {
    public WordfitMatchUIScript linkMatchUIScript;
    public GameObject linkCanvas;

    // Temp vars (current frame)
    private bool mTouchCurrentUnderUIElement;
    private Vector2 mTouchCurrentScreenPos;
    private Vector3 mTouchCurrentWorldPos;
    private int mTouchCurrentLine;
    private int mTouchCurrentCol;
    private WordfitWorldSquare mTouchCurrentSquare;
    private Vector2 mTouchCurrentDelta;
    private float mTouchCurrentTime;

    // Touch start vars
    private int mTouchStartWorldGridSlotIndex;  // = -1 if not on valid slot
    private int mTouchStartTopBarWordIndex;  // = -1 if not on valid slot
    private bool mTouchStartUnderUIElement;
    private Vector2 mTouchStartScreenPos;
    private Vector3 mTouchStartWorldPos;
    private float mTouchStartTime;
    private int mTouchStartGridLine;
    private int mTouchStartGridCol;
    private WordfitWorldSquare mTouchStartSquare;

    // Touch finish vars
    private float mTouchFinishTime;

    // Drag states
    private WordfitDragMode mDragMode;

    // References
    private WordfitGameManager wordfitGame;
    private Touch lastFakeTouch = new Touch();

    // Run at the start
    void Start() {
        wordfitGame = WordfitGameManager.INSTANCE;
    }

    // Main loop
    void Update() {
        UpdateCheckTouches();
    }

    /// <summary>
    /// Runs every frame; only the first touch's Began, Moved and Ended phases drive state, and a
    /// Canceled phase ends a drag as Ended does; Stationary phases change nothing.
    /// </summary>
    private void UpdateCheckTouches() {
        // Cancel if there is a modal showing at the moment, or if the match is over.
        if (linkMatchUIScript.IsModalPanelShowing() ||
            wordfitGame.currentMatch == null || wordfitGame.currentMatch.finished) {
            return;
        }
        
        // Get required temporary vars
        var touchOrNull = GetFirstTouch();  // Only use the first touch
        if (!touchOrNull.HasValue) {
            return;
        }
        var touch = touchOrNull.Value;
        mTouchCurrentUnderUIElement = IsTouchUnderCanvasElement(touch);
        mTouchCurrentScreenPos = touch.position;
        // ScreenToWorldPoint keeps the camera's z, so only x and y of the world position are
        // meaningful for the grid lookup below.
        mTouchCurrentWorldPos = Camera.main.ScreenToWorldPoint(touch.position);
        mTouchCurrentLine = wordfitGame.currentMatch.ConvertWorldPosToLineCol(mTouchCurrentWorldPos, true);
        mTouchCurrentCol = wordfitGame.currentMatch.ConvertWorldPosToLineCol(mTouchCurrentWorldPos, false);
        // May be null when the touch is outside the grid; the click handler relies on that null
        // check.
        mTouchCurrentSquare = linkMatchUIScript.GetGridSquare(mTouchCurrentLine, mTouchCurrentCol);
        mTouchCurrentDelta = touch.deltaPosition;
        mTouchCurrentTime = Time.realtimeSinceStartup;

        // Handle events
        if (touch.phase == TouchPhase.Began) {
            HandleStartedTouch();
        } else if (touch.phase == TouchPhase.Moved) {
            HandleDraggedTouch();
        } else if (touch.phase == TouchPhase.Ended || (touch.phase == TouchPhase.Canceled && mDragMode != WordfitDragMode.NOT_DRAGGING)) {
            HandleFinishedTouch();
        }
    }

    private bool IsTouchUnderCanvasElement(Touch refTouch) {
        return EventSystem.current.IsPointerOverGameObject(refTouch.fingerId);
    }


    //
    // Touch events
    //

    private void HandleStartedTouch() {
        // Cancel if there is a modal showing at the moment.
        if (linkMatchUIScript.IsModalPanelShowing()) {
            return;
        }

        mTouchStartGridLine = mTouchCurrentLine;
        mTouchStartGridCol = mTouchCurrentCol;
        mTouchStartWorldPos = mTouchCurrentWorldPos;
        mTouchStartTime = mTouchCurrentTime;
        mTouchStartSquare = mTouchCurrentSquare;
        mTouchStartScreenPos = mTouchCurrentScreenPos;
        // Both start indexes are captured at touch start and never updated while dragging, so the
        // word that gets dragged is always the one under the finger when it went down.
        mTouchStartWorldGridSlotIndex = linkMatchUIScript.GetDraggableSlotIndexFromSquare(mTouchStartGridLine, mTouchStartGridCol);
        mTouchStartTopBarWordIndex = linkMatchUIScript.GetDraggableWordFromTopBar(mTouchStartScreenPos);
        mTouchStartUnderUIElement = mTouchCurrentUnderUIElement;

        // Every new touch resets the drag mode, so a drag never carries over into the next touch.
        mDragMode = WordfitDragMode.NOT_DRAGGING;
    }
    private void HandleDraggedTouch() {
        // Cancel if there is a modal showing at the moment.
        if (linkMatchUIScript.IsModalPanelShowing()) {
            return;
        }

        // Positive when the finger moved down in world space; the sign matters for the
        // swipe-versus-drag test below, while the threshold test uses its absolute value.
        var currentWorldYDelta = (mTouchStartWorldPos.y - mTouchCurrentWorldPos.y);
        var currentWorldXDelta = System.Math.Abs(mTouchCurrentWorldPos.x - mTouchStartWorldPos.x);
        var wordAreaTopmostY = linkMatchUIScript.GetWordAreaTopmostY();
        // Screen y grows upward, so "inside top panel" means at or below the topmost y the UI
        // script reports.
        bool isTouchCurrentInsideTopPanel = mTouchCurrentScreenPos.y <= wordAreaTopmostY;
        bool isTouchStartInsideTopPanel = mTouchStartScreenPos.y <= wordAreaTopmostY;

        if (mDragMode == WordfitDragMode.NOT_DRAGGING) {
            // Test if we are doing the horizontal swipe to move the top words...
            var neededHSwipeMovement = 0.13f * Screen.width;
            bool isHorizontalSwiping = System.Math.Abs(mTouchCurrentScreenPos.x - mTouchStartScreenPos.x) > neededHSwipeMovement;
            if (isHorizontalSwiping && mTouchStartScreenPos.y <= wordAreaTopmostY && mTouchCurrentScreenPos.y <= wordAreaTopmostY) {
                // User swiped horizontally - check if not gonna cfonflict with the "free dragging" we might wanna do
                if (currentWorldYDelta * 1.5f > currentWorldXDelta) {
                    return;
                }
                mDragMode = WordfitDragMode.DRAGGING_TOP_WORDS_PANEL;
                return;
            }

            // Check if touch image is overlapping the top panel.
            if (isTouchCurrentInsideTopPanel) {
                return;
            }
            
            // To avoid problems with the start drags receiving slightly offset values and whatnot,
            //  we create a buffer zone of few pixels/units needed to start dragging something.
            // Don't bother if it hasn't moved enough, either vertically or horizontally.
            if (System.Math.Abs(currentWorldYDelta) < 0.5f && currentWorldXDelta < 0.5f) {
                return;
            }

            // Everything good to start dragging the tile.
            if ((isTouchStartInsideTopPanel && mTouchStartTopBarWordIndex >= 0) || (!isTouchStartInsideTopPanel && mTouchStartWorldGridSlotIndex >= 0)) {
                StartDragingWord();
            }
            return;  // Done with NOT_DRAGGING case
        }

        // If we ARE currently dragging something...
        if (mDragMode == WordfitDragMode.DRAGGING_SINGLE_WORD) {
            linkMatchUIScript.ContinueDragWord(mTouchCurrentScreenPos);
            return;
        }

        if (mDragMode == WordfitDragMode.DRAGGING_TOP_WORDS_PANEL) {
            // Handle switching "direction" - swiping on the top words panel could be done later to drag words there as well.
            var timeElapsed = Time.realtimeSinceStartup - mTouchStartTime;
            // After holding a panel swipe for 0.8 s, leaving the panel turns the swipe into a word
            // drag of the word touched at start.
            if (timeElapsed >= 0.8f && !isTouchCurrentInsideTopPanel) {
                StartDragingWord();
                return;
            }
            return;
        }
    }

    // Returns true if user touched something in the game ~recently.
    public bool IsTouchHappeningRightNow() {
        // A finish newer than the start means no touch is active; otherwise the last
        // Began/Moved/Ended frame (Stationary frames do not refresh it) must be within 1 s.
        if (mTouchFinishTime > mTouchStartTime) {
            return false;
        }
        return mTouchCurrentTime + 1.0f > Time.realtimeSinceStartup;
    }

    private void StartDragingWord() {
        // Guard for the swipe-to-drag path, where the touch may have started on neither a panel
        // word nor a grid slot.
        if (mTouchStartTopBarWordIndex < 0 && mTouchStartWorldGridSlotIndex < 0) {
            return;
        }
        mDragMode = WordfitDragMode.DRAGGING_SINGLE_WORD;
        // Start "grabbing" word
        if (mTouchStartTopBarWordIndex >= 0) {
            linkMatchUIScript.StartDraggingWordFromTopBar(mTouchStartTopBarWordIndex);
        } else {
            // this app doesn't allow for "free drags" movement
            linkMatchUIScript.StartDraggingWordFromGrid(mTouchStartWorldGridSlotIndex);
        }
    }

    public bool IsDraggingTopWordsPanel() {
        return mDragMode == WordfitDragMode.DRAGGING_TOP_WORDS_PANEL;
    }

    private void HandleFinishedTouch() {
        // Recorded before the modal check so IsTouchHappeningRightNow reports the touch as over
        // even when the release is otherwise ignored.
        mTouchFinishTime = Time.realtimeSinceStartup;
        // Cancel if there is a modal showing at the moment.
        if (linkMatchUIScript.IsModalPanelShowing()) {
            return;
        }

        // Handle already finished drag if applicable
        if (mDragMode == WordfitDragMode.NOT_DRAGGING) {
            HandleSingleClickOnWorldIfApplicable(mTouchStartGridLine, mTouchStartGridCol);
            HandleSingleClickOnTopBarUI(mTouchStartTopBarWordIndex);  // Call even if it's -1 just to hide the destination selection
            return;
        } else {
            // The mode is cleared before FinishDragWord, so the drag counts as ended here whatever
            // that call does.
            mDragMode = WordfitDragMode.NOT_DRAGGING;
            linkMatchUIScript.FinishDragWord(mTouchCurrentScreenPos);
        }
    }

    private void HandleSingleClickOnTopBarUI(int refTopBarWordIndex) {
        // Only touches that began over a canvas element count as taps on the top panel; grid taps
        // are handled by the world handler, and exactly one of the two paths proceeds.
        if (!mTouchStartUnderUIElement) {
            return;
        }
        if (refTopBarWordIndex < 0) {
            linkMatchUIScript.ResetSelectedGridSlot();
            return;
        }

        // Try to place the clicked word on selected grid slot.
        bool sendFailedSoundIfApplicable = linkMatchUIScript.currentClickedSlotIndex >= 0;
        if (linkMatchUIScript.TryToPlaceWordOnSelectedSlot(refTopBarWordIndex)) {
            sendFailedSoundIfApplicable = false;
        }
        if (sendFailedSoundIfApplicable) {
            wordfitGame.soundManager.PlaySoundWordDroppedOnInvalidSlot();
        }
    }

    private void HandleSingleClickOnWorldIfApplicable(int refLine, int refCol) {
        // Cancel if the touch started on a UI element
        if (mTouchStartUnderUIElement) {
            return;
        }

        // Check if the touch has been a single click... it means it wasn't dragged a lot, or "held" for a while.
        float worldDistanceDelta = (mTouchCurrentWorldPos - mTouchStartWorldPos).magnitude;
        // A tap must move less than 1 world unit and last under 0.5 s; anything longer or farther
        // is treated as neither a drag nor a tap.
        if (worldDistanceDelta >= 1.0) {
            return;
        }

        var timeElapsed = Time.realtimeSinceStartup - mTouchStartTime;
        if (timeElapsed >= 0.5f) {
            return;
        }

        WordfitWorldSquare clickedSquare = linkMatchUIScript.GetGridSquare(refLine, refCol);
        // Tapping outside the grid clears the current slot selection.
        if (clickedSquare == null) {
            linkMatchUIScript.ResetSelectedGridSlot();
            return;
        }

        linkMatchUIScript.SetSelectedGridSlot(refLine, refCol);
    }


    //
    // Util
    //

    private Touch? GetFirstTouch() {
        // Mouse input is not read here; only real touches drive this handler.
        if (Input.touchCount >= 1) {
            return Input.GetTouch(0);
        }
        return null;
    }
}
