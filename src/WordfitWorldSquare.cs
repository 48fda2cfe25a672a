using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Represents a game square on the "world". Stores a letter index (or none), player selected indexes (or none) and includes methods to change its highlight.
public class WordfitWorldSquare : MonoBehaviour {
    private WordfitMatchUIScript linkMatchUIScript;
    private GameObject linkInnerLetter;
    public GameObject linkSelectedHighlightMiddle;
    public GameObject linkSelectedHighlightEnd;
    public Sprite linkStarSprite;

    // Index of the letter that is correct and goes here. -1 if not set.
    private int correctElemIndex = -1;
    // Index of the letter currently used by the player here. -1 if none.
    private int playerSelectedIndexHoriz = -1;  // Separated into horiz and vert manually, just to "debug" and alert if values are different.
    private int playerSelectedIndexVert = -1;
    // Index of the preview letter, is set / reset on hover (PC) and clear on end selection. -1 if none.
    private int previewLetterIndex = -1;
    // Whether this square shows a hint letter.
    private bool isHintLetter;
    // Preview letter fadeout timings.
    public static readonly float WORD_PREVIEW_DELAY_TO_START_FADEOUT_SECONDS = 0.35f;
    private static readonly float WORD_PREVIEW_FADEOUT_DURATION_SECONDS = 0.2f;
    // Last time a preview letter index was applied (PC hover or double click). Used to fade out the preview letter after a while.
    private float lastAppliedPreviewLetterTime;
    // Highligthing for the drag and drop mode.
    private WordfitWordHighlightType currentHighlightMode;
    private static readonly Color highlightColorValidPosition = new Color32(255, 138, 0, 255);  // orange
    private static readonly Color highlightColorInvalidLetters = new Color32(197, 49, 79, 255);  // red
    private static readonly Color highlightColorNotHighlighted = Color.white;
    // Match end animation
    public static readonly float ANIM_MATCH_END_TIME_PER_SLOT = 0.04f;
    private bool isAnimatingMatchEnd;

    public readonly List<int> correctWordIndexesThatPassesHere = new List<int>();  // Just to store this data if needed.
    private float baseLetterScaleValue = 1.0f;  // Used by the "pop" effect when the letter is placed.

    private WordfitBoardSymbolType symbolType;


    //
    // Common methods
    //

    void Awake() {
        // Depends on a scene object with exactly this name; Awake fails with a null reference if
        // it is missing.
        linkMatchUIScript = GameObject.Find("WordfitMatchUIController").GetComponent<WordfitMatchUIScript>();
        // The first child must be the letter sprite; its starting x scale becomes the rest size
        // for the pop animation.
        linkInnerLetter = transform.GetChild(0).gameObject;
        baseLetterScaleValue = linkInnerLetter.transform.localScale.x;
    }

    void Start () {
	}

    // Current frame - used to check preview fadeout.
    void Update() {
        UpdateWordPreviewFadeoutAnim();
    }

    private void UpdateWordPreviewFadeoutAnim() {
        // A zero timestamp means "no preview pending"; SetPlayerSelectedLetterIndex and the fade
        // end both reset it to zero.
        if (lastAppliedPreviewLetterTime <= 0) {  // No current preview letter
            return;
        }
        // If there is a player selected index, don't fadeout the preview letter.
        if (GetAnyPlayerSelectedIndex() >= 0 && GetAnyPlayerSelectedIndex() == previewLetterIndex) {
            return;
        }
        // Update animation timer, don't do anything if it's too early.
        float delta = Time.realtimeSinceStartup - lastAppliedPreviewLetterTime;
        // Timeline: full opacity for 0.35 s, linear fade over the next 0.2 s, e.g. alpha 0.5 at
        // 0.45 s, then the preview is dropped at 0.55 s.
        if (delta <= WORD_PREVIEW_DELAY_TO_START_FADEOUT_SECONDS) {
            linkInnerLetter.GetComponent<SpriteRenderer>().color = Color.white;  // Idle
        } else if (delta <= WORD_PREVIEW_DELAY_TO_START_FADEOUT_SECONDS + WORD_PREVIEW_FADEOUT_DURATION_SECONDS) {
            // Apply fadeout to preview letter ass time passes.
            float timeElapsedForFadeoutAnim = delta - WORD_PREVIEW_DELAY_TO_START_FADEOUT_SECONDS;
            float newAlpha = Mathf.Lerp(1.0f, 0.0f, timeElapsedForFadeoutAnim / WORD_PREVIEW_FADEOUT_DURATION_SECONDS);
            linkInnerLetter.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, newAlpha);
        } else {
            // Hide the preview.
            previewLetterIndex = -1;
            lastAppliedPreviewLetterTime = 0;
            UpdateInnerLetter();
        }
    }

    public void StartHintAnimationWithRandomDelay() {
        if (!isHintLetter) {
            return;
        }
        linkInnerLetter.SetActive(true);
        // Hint squares always show the correct element, so the hint sprite is taken from
        // correctElemIndex.
        linkInnerLetter.GetComponent<SpriteRenderer>().sprite = linkMatchUIScript.GetSpriteForLetter(correctElemIndex, isHintLetter, symbolType);
        linkInnerLetter.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        // Hide the image (use alpha FadeIn), start after small delay, to look more like a 'ripple' back into real state after losing all current letters.
        float randomDelay = Random.Range(0.30f, 2.2f);
        StartCoroutine(FadeInLetter(randomDelay, linkInnerLetter.GetComponent<SpriteRenderer>()));
    }

    private IEnumerator FadeInLetter(float randomDelay, SpriteRenderer refImage) {
        var i = 0.0f;
        // The loop exits with alpha just under 1 and no final full-opacity step afterwards.
        while (i <= randomDelay) {
            refImage.color = new Color(1.0f, 1.0f, 1.0f, i / randomDelay);
            yield return null;
            i += Time.deltaTime;
        }
    }


    //
    // Word letters (game and preview)
    //

    // Retrieves the current player selected index (be it vert or horiz);
    private int GetAnyPlayerSelectedIndex() {
        CheckIfBothPlayerIndexesAreEqual();
        // Horizontal wins when both are set; the check above only logs a mismatch and does not
        // change which value is returned.
        return playerSelectedIndexHoriz >= 0 ? playerSelectedIndexHoriz : playerSelectedIndexVert;
    }

    public void InitializeSquare(int wordIndex, int correctElemIndexParam, WordfitBoardSymbolType symbolType) {
        this.symbolType = symbolType;
        // A square crossed by two words is initialised once per word, so the word list grows and a
        // differing correct index is only logged, then overwritten.
        AddCorrectWordToThisSquare(wordIndex);
        if (correctElemIndex >= 0 && correctElemIndex != correctElemIndexParam) {
            Debug.Log("ERROR - diff correctLetterIndexParam!! Word index: " + wordIndex);
        }
        correctElemIndex = correctElemIndexParam;
        // Clear/reset all
        SetPlayerSelectedLetterIndex(-1, true);
        SetPlayerSelectedLetterIndex(-1, false);
    }

    // Marks this square as a hint letter and shows the correct symbol.
    public void SetIsHintLetter() {
        isHintLetter = true;
        linkInnerLetter.SetActive(true);
        linkInnerLetter.GetComponent<SpriteRenderer>().sprite = linkMatchUIScript.GetSpriteForLetter(this.correctElemIndex, true, symbolType);
    }
    
    public void SetPlayerSelectedLetterIndex(int newIndex, bool isHoriz) {
        // Can't set a new player index if this is a hint letter and the value is different...
        if (isHintLetter && newIndex != correctElemIndex && newIndex >= 0) {
            Debug.Log("ERRO/BUG!!! tentou setar uma player letter diferente em lugar que ja tinha hint!!");
            Debug.Log("newIndex["+ newIndex+"] correctElemIndex["+ correctElemIndex +"]");
            return;
        }
        // Info check
        if (isHoriz) {
            playerSelectedIndexHoriz = newIndex;
        } else {
            playerSelectedIndexVert = newIndex;
        }
        CheckIfBothPlayerIndexesAreEqual();

        // Reset preview letter anim states just to be safe
        previewLetterIndex = -1;
        lastAppliedPreviewLetterTime = 0;

        UpdateInnerLetter();
    }
    
    private void CheckIfBothPlayerIndexesAreEqual() {
        if (playerSelectedIndexHoriz < 0 || playerSelectedIndexVert < 0) {
            return;  // Ignore if either is not set
        }
        if (playerSelectedIndexHoriz != playerSelectedIndexVert) {
            Debug.Log("ERRO!! Indexes diferentes!!");
        }
    }

    public void SetPreviewLetterIndex(int newIndex) {
        // Hint squares never show previews, so the hint letter cannot be covered.
        if (isHintLetter) {
            return;
        }
        // Info check
        previewLetterIndex = newIndex;
        lastAppliedPreviewLetterTime = Time.realtimeSinceStartup;
        UpdateInnerLetter();
    }

    // Sets the inner letter of this square to either hint, preview, player value, or empty, as per our data.
    private void UpdateInnerLetter() {
        // Clear 
        if (GetAnyFilledElementId() < 0 && previewLetterIndex < 0) {
            linkInnerLetter.SetActive(false);
            linkInnerLetter.GetComponent<SpriteRenderer>().sprite = null;
            return;
        }

        // Use hint over user value if applicable, and fallback to empty
        int letterIndexToShow = -1;
        // Display priority: hint, then preview, then the player's letter.
        if (isHintLetter) {
            letterIndexToShow = correctElemIndex;
        } else if (previewLetterIndex >= 0) {
            letterIndexToShow = previewLetterIndex;
        } else {
            letterIndexToShow = GetAnyPlayerSelectedIndex();
        }
        linkInnerLetter.SetActive(true);
        linkInnerLetter.GetComponent<SpriteRenderer>().sprite = linkMatchUIScript.GetSpriteForLetter(letterIndexToShow, this.isHintLetter, symbolType);
        linkInnerLetter.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);  // maintain opacity 100%
    }
    
    // ********************** OBSSSS - this method doesn't take into account when a LETTER is not used, in the case of inexact words, e.g. "NAO NA HORA" - "NA" word passed in "NA HORA".
    public void AddCorrectWordToThisSquare(int wordIndex) {
        correctWordIndexesThatPassesHere.Add(wordIndex);
    }

    // Returns the 'filled' letter element for this square. Horiz means if this square is for usage on horizontal words. Letter==Symbol here for readability, as they are the same (index)
    public int GetFilledElementId(bool isHoriz) {
        if (isHintLetter) {
            return this.correctElemIndex;
        }
        return isHoriz ? this.playerSelectedIndexHoriz : this.playerSelectedIndexVert;
    }
    public int GetAnyFilledElementId() {
        CheckIfBothPlayerIndexesAreEqual();
        if (isHintLetter) {
            return this.correctElemIndex;
        }
        return playerSelectedIndexHoriz >= 0 ? playerSelectedIndexHoriz : playerSelectedIndexVert;  // We know both are the same
    }

    //
    // Highlight system for the destination placeholders after drag.
    //

    public void SetDragHighlightMode(WordfitWordHighlightType newHighlightMode) {
        // Use higher priority
        if (currentHighlightMode == WordfitWordHighlightType.OK_VALID_DESTINATION || newHighlightMode == WordfitWordHighlightType.OK_VALID_DESTINATION) {
            newHighlightMode = WordfitWordHighlightType.OK_VALID_DESTINATION;  // OK
        } else if (currentHighlightMode == WordfitWordHighlightType.INVALID_LETTERS || newHighlightMode == WordfitWordHighlightType.INVALID_LETTERS) {
            newHighlightMode = WordfitWordHighlightType.INVALID_LETTERS;  // ERROR (destination valid, letters invalid) - mistake
        } else {
            newHighlightMode = WordfitWordHighlightType.NOT_HIGHLIGHTED;
        }
        currentHighlightMode = newHighlightMode;
        // Apply color to selection image
        GetComponent<SpriteRenderer>().color = GetColorOfCurrentHighlightMode();
    }

    private Color GetColorOfCurrentHighlightMode() {
        switch (currentHighlightMode) {
        case WordfitWordHighlightType.NOT_HIGHLIGHTED: return highlightColorNotHighlighted;
        case WordfitWordHighlightType.OK_VALID_DESTINATION: return highlightColorValidPosition;
        case WordfitWordHighlightType.INVALID_LETTERS: return highlightColorInvalidLetters;
        }
        return highlightColorNotHighlighted;
    }

    public void ResetDragHighlightMode() {
        currentHighlightMode = WordfitWordHighlightType.NOT_HIGHLIGHTED;
        GetComponent<SpriteRenderer>().color = GetColorOfCurrentHighlightMode();
    }


    //
    // Player selected.
    //

    public int GetCountOfWordsThatPassesHere() {
        return correctWordIndexesThatPassesHere.Count;
    }

    public void SetSlotSelectedHighlight(bool isHoriz, bool isFirst, bool isLast) {
        // Card placement glow
        if (isFirst || isLast) {
            linkSelectedHighlightEnd.SetActive(true);
        } else {
            linkSelectedHighlightMiddle.SetActive(true);
        }

        if (isFirst) {
            // Rotations orient the end cap outward: the first end points to the start of the word
            // and the other end to its finish, for both directions.
            linkSelectedHighlightEnd.transform.localEulerAngles = new Vector3(0, 0, isHoriz ? -90 : 180);
        } else {
            linkSelectedHighlightEnd.transform.localEulerAngles = new Vector3(0, 0, isHoriz ? 90 : 0);
        }
        linkSelectedHighlightMiddle.transform.localEulerAngles = new Vector3(0, 0, isHoriz ? 90 : 0);
    }

    // Called when the user selects ANOTHER slot that isn't this one.
    public void ResetSlotSelectedHighlight() {
        linkSelectedHighlightMiddle.SetActive(false);
        linkSelectedHighlightEnd.SetActive(false);
    }

    public bool IsHintLetter() {
        return isHintLetter;
    }

    // Minor anim for when a warehouse letter has been placed here
    public void StartPlacedLetterAnim(int letterIndex) {
        // Staggers letters by 0.1 s each, e.g. the third letter (index 2) starts 0.3 s from now.
        float startTime = Time.realtimeSinceStartup + 0.1f * (letterIndex + 1);  // Stagger them
        linkInnerLetter.SetActive(true);
        linkInnerLetter.transform.localScale = new Vector3(baseLetterScaleValue, baseLetterScaleValue, 1.0f);
        StartCoroutine(PlacedLetterScaleAnim(startTime));
    }
    private IEnumerator PlacedLetterScaleAnim(float startTime) {
        float animDelay = 0.4f;
        while (Time.realtimeSinceStartup < startTime + animDelay) {
            float timeElapsed = Time.realtimeSinceStartup - startTime;
            // Before its start time the letter is held at the base scale.
            float currentScale = baseLetterScaleValue;
            if (timeElapsed >= 0) {
                // Shrinks linearly from base+1.6 to the base scale over 0.4 s, e.g. base 1 gives
                // 2.6 at start and 1.8 halfway.
                currentScale = baseLetterScaleValue + 1.6f * (1.0f - (timeElapsed / animDelay));
            }
            linkInnerLetter.transform.localScale = new Vector3(currentScale, currentScale, 1.0f);
            yield return null;
        }
        // One sound per letter, played when that letter's pop ends, so the sounds follow the same
        // stagger.
        WordfitGameManager.INSTANCE.soundManager.PlaySubtleLetterPlacedSound();
        linkInnerLetter.transform.localScale = new Vector3(baseLetterScaleValue, baseLetterScaleValue, 1.0f);
    }

    // Called when the match is finished.
    public void StartMatchEndSquareAnim(int refSlotIndex, int letterIndex) {
        // Runs once per square; squares shared by two words would otherwise get a second star.
        if (isAnimatingMatchEnd) {
            return;
        }
        isAnimatingMatchEnd = true;
        // Delay grows 0.04 s per slot and per letter, e.g. slot 3, letter 2 starts 0.2 s from now.
        float startTime = Time.realtimeSinceStartup + ANIM_MATCH_END_TIME_PER_SLOT * refSlotIndex + ANIM_MATCH_END_TIME_PER_SLOT * letterIndex;
        // Create new image here on the fly.
        GameObject newObj = new GameObject();
        newObj.name = "MatchEndStar";
        newObj.transform.SetParent(this.gameObject.transform, false);
        // Negative local z puts the star in front of the square's sprites.
        newObj.transform.localPosition = new Vector3(0, 0, -1);
        newObj.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
        newObj.AddComponent<SpriteRenderer>().sprite = linkStarSprite;
        newObj.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        StartCoroutine(MatchEndAnimStarFadeIn(startTime, newObj.GetComponent<SpriteRenderer>()));
    }
    private IEnumerator MatchEndAnimStarFadeIn(float startTime, SpriteRenderer refImage) {
        float animDelay = 0.4f;
        while (Time.realtimeSinceStartup < startTime + animDelay) {
            float timeElapsed = Time.realtimeSinceStartup - startTime;
            float currentAlpha = 0.0f;
            if (timeElapsed >= 0) {
                currentAlpha = timeElapsed / animDelay;
            }
            refImage.color = new Color(1, 1, 1, currentAlpha);
            yield return null;
        }
        refImage.color = new Color(1, 1, 1, 1);
    }

    // Called by the hint system - resets the currently used highlighting in any square (e.g. the 'fadeout' used by the hints and the other hint messages), keeping a drag highlight
    public void ResetHighlightOfSquare() {
        GetComponent<SpriteRenderer>().color = GetColorOfCurrentHighlightMode();
    }
    public void SetSquareHighlightFadedOut() {
        GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.7f);
    }
}
