/*
 * Drives the board selection screen: it shows one page of board tiles for the current difficulty,
 * play mode and language, pages through them, opens a board into the match scene, and animates a
 * star for a just-finished board. Start creates as many tile prefabs as fit the container and sets
 * a pending flag. Update rebuilds tile contents only while that flag is set, so the page buttons
 * just move the stored middle board number and raise the flag again. A pending star request on the
 * game manager is consumed in Update and runs the circle mask, then the star flight, then the
 * rating panel or an interstitial.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.UI;
using System;

// ----------------------------------------------------------------------

public class WordfitSelectBoardUIController : MonoBehaviour {

	public Sprite[] linkBoardBookBkgOpen;
	public Sprite[] linkBoardBookBkgClosed;
	public Sprite[] linkBoardBookBkgOpenPressed;
	public Sprite[] linkBoardBookBkgClosedPressed;
	public Image linkBigStarForMatchEnd;
	public GameObject linkContainerForBoards;
	public GameObject linkPrefabForBoardElement;
	public GameObject linkButtonPrevPage;
	public GameObject linkButtonNextPage;
	public GameObject linkPanelRateTheGame;
	public GameObject linkCanvas;

	/// <summary>
	/// Cleared before each rebuild, so every request triggers exactly one rebuild.
	/// </summary>
	private bool isPendingRefreshBoardsContents;
	/// <summary>
	/// Number of tiles that fit in the container; used as the page size everywhere.
	/// </summary>
	private int numVisibleBoards;
	private WordfitGameManager wordGame;

	// ----------

	void Start() {
		wordGame = WordfitGameManager.INSTANCE;
		// The database must be ready before the first refresh reads match data.
		wordGame.databaseManager.InitializeIfNeeded();

		PopulateWithEmptyBoards();
		this.isPendingRefreshBoardsContents = true;

		wordGame.adsManager.HideBanner();
		linkPanelRateTheGame.SetActive (false);

		wordGame.translationManager.RunTranslationOnCurrentScreen();

		// Debug -- Force show Rating UI
		if (WordfitDebugOptions.IsDebugForceShowRating()) {
			// With this debug option, the rating-or-interstitial step runs at once, with no
			// finished match.
			ShowInterstitalOrRateTheGameIfApplicable ();
		}
	}

	// ----------

	void Update() {
		RefreshBoardsContentsIfNeeded();
		UpdateStartMatchEndAnimIfNeeded();
		UpdateCheckBackKey();
	}

	// ----------

	void UpdateStartMatchEndAnimIfNeeded() {
		if (wordGame.isPendingAnimateStarToBoardNum < 0) {
			return;
		}

		// ----------

		WordfitSelectBoardElement refBoardElem = this.GetBoardElemByBoardNum(wordGame.isPendingAnimateStarToBoardNum);
		// The request is cleared even when no visible tile has that number, so a board off the
		// current page gets no animation and no retry.
		wordGame.isPendingAnimateStarToBoardNum = -1;

		if (refBoardElem == null) {
			return;
		}

		// ----------

		StartCoroutine(StartAnimationMatchEndCircle(refBoardElem));
	}

	// ----------

	WordfitSelectBoardElement GetBoardElemByBoardNum(int refBoardNum) {
		// Only active tiles among the first numVisibleBoards are searched, so a hidden tile that
		// still holds an old board number never matches; returns null otherwise.
		for (int i = 0; i < numVisibleBoards; ++i) {
			WordfitSelectBoardElement refBoardElem = linkContainerForBoards.transform.GetChild(i).GetComponent<WordfitSelectBoardElement>();

			if (!refBoardElem.gameObject.activeInHierarchy) {
				continue;
			}

			if (refBoardElem.boardNumber == refBoardNum) {
				return refBoardElem;
			}
		}

		return null;
	}

	// ----------

	void UpdateCheckBackKey() {
		if (!Input.GetKeyDown (KeyCode.Escape)) {
			return;
		}

		this.HandleClickedReturnToMainMenu ();
	}

	// ----------

	void RefreshBoardsContentsIfNeeded() {
		if (!this.isPendingRefreshBoardsContents) {
			return;
		}

		this.isPendingRefreshBoardsContents = false;

		// ----------

		this.RefreshNextPrevPageButtons();


		WordfitDifficultyType refSelectedDifficulty = wordGame.selectedDifficulty;
		WordfitPlayModeType refSelectedPlayMode = wordGame.selectedPlayMode;

		WordfitLanguageType refSelectedLanguage = wordGame.prefsManager.GetSelectedLanguage();
		// Boards in modes other than WORDS are always read under EN.
		if (refSelectedPlayMode != WordfitPlayModeType.WORDS) {
			refSelectedLanguage = WordfitLanguageType.EN;
		}

		int middleBoardNum = wordGame.prefsManager.GetMiddleElementBoardNumber(refSelectedDifficulty, refSelectedPlayMode, refSelectedLanguage);
		int maxBoardNum = wordGame.GetMaxBoardNumberOfMode(refSelectedDifficulty, refSelectedPlayMode, refSelectedLanguage);

		// The page is centred on the stored middle board. With 7 tiles and a middle of 10, this
		// gives 8, so the page shows boards 8 to 14; a middle of 0 gives -2, which is clamped to
		// 1.
		int firstBoardNum = 1 + middleBoardNum - (numVisibleBoards / 2);
		if (firstBoardNum < 1) {
			firstBoardNum = 1;
		}

		// The last board is capped at the mode's maximum: with first board 8, 7 tiles and a
		// maximum of 12, the tiles for 13 and 14 are hidden.
		int refLastVisibleBoardNum = Math.Min(firstBoardNum + numVisibleBoards - 1, maxBoardNum);

		for (int i = 0; i < numVisibleBoards; ++i) {
			// We try to reuse existing instances of the Prefab
			WordfitSelectBoardElement refBoardElem = linkContainerForBoards.transform.GetChild(i).GetComponent<WordfitSelectBoardElement>();

			int refCurrentBoardNum = firstBoardNum + i;

			if (refCurrentBoardNum <= refLastVisibleBoardNum) {
				refBoardElem.gameObject.SetActive(true);

				// ----------

				WordfitRawBoardHeader refBoardSaveHeader = wordGame.saveLoadManager.ReadBoardHeader(refCurrentBoardNum, refSelectedDifficulty, refSelectedPlayMode, refSelectedLanguage);
				// A board with no header hides its tile, leaving a gap rather than shifting later
				// boards up.
				if (refBoardSaveHeader == null) {
					refBoardElem.gameObject.SetActive (false);
					continue;
				}

				// ----------

				WordfitRawBoardSave savedMatchData = wordGame.databaseManager.LoadMatchHeaderOnlyRawData(refCurrentBoardNum, refSelectedDifficulty, refSelectedPlayMode, refSelectedLanguage);

				// Without a saved match, the best time is 0 and the board is not in progress; a
				// current time of at least 1 second marks it as in progress.
				int savedBestTimeSolved = 0;
				int savedCurrentTime = 0;
				if (savedMatchData != null) {
					savedBestTimeSolved = savedMatchData.saveBestTime;
					savedCurrentTime = savedMatchData.saveCurrentTime;
				}

				// ----------

				refBoardElem.SetContents(refCurrentBoardNum, refBoardSaveHeader.symbolType, refSelectedPlayMode, savedBestTimeSolved, savedCurrentTime >= 1);
			} else {
				refBoardElem.gameObject.SetActive(false);
			}
		}
	}

	// ----------

	void RefreshNextPrevPageButtons() {
		int middleBoardNum = wordGame.prefsManager.GetMiddleElementBoardNumber(wordGame.selectedDifficulty, wordGame.selectedPlayMode, wordGame.prefsManager.GetSelectedLanguage());
		int maxBoardNum = wordGame.GetMaxBoardNumberOfMode(wordGame.selectedDifficulty, wordGame.selectedPlayMode, wordGame.prefsManager.GetSelectedLanguage());

		// With 7 tiles (half = 3) and a maximum of 20, Prev shows when the middle is above 3, and
		// Next shows when it is below 17.
		linkButtonPrevPage.SetActive(middleBoardNum > numVisibleBoards / 2);
		linkButtonNextPage.SetActive(middleBoardNum < maxBoardNum - numVisibleBoards / 2);
	}

	// ----------

	void PopulateWithEmptyBoards() {
		// We try to populate the least amount of Board Elements as we can fit on the area
		int i = 0;
		// GetWorldCorners fills bottom-left first, so index 0 is used as the bottom edge.
		Vector3[] refParentRBoardCorners = new Vector3[4];
		Vector3[] refChildRBoardCorners = new Vector3[4];

		linkContainerForBoards.GetComponent<RectTransform>().GetWorldCorners(refParentRBoardCorners);

		// Adds tiles one at a time, up to 30, rebuilding the layout after each so its corners are
		// current, until a tile's bottom reaches the container's bottom.
		while (i < 30) {
			i = i + 1;
			GameObject refBoardElemInstance = GameObject.Instantiate(linkPrefabForBoardElement, Vector3.zero, Quaternion.identity);
			refBoardElemInstance.name = "BoardElem_" + i;
			refBoardElemInstance.transform.SetParent(linkContainerForBoards.transform, false);

			// Forces rebuild -- otherwise it will be buggy
			LayoutRebuilder.ForceRebuildLayoutImmediate(linkContainerForBoards.GetComponent<RectTransform>());

			refBoardElemInstance.GetComponent<RectTransform>().GetWorldCorners(refChildRBoardCorners);
			if (refChildRBoardCorners [0].y <= refParentRBoardCorners [0].y) {
				// Detaching before Destroy matters because Destroy is deferred to the end of the
				// frame, and childCount below would otherwise still include the tile.
				refBoardElemInstance.transform.SetParent(null);
				Destroy(refBoardElemInstance);
				break;
			}
		}

		// If all 30 fit, all 30 stay; if even the first overflows, the count is 0 and no tiles
		// show.
		this.numVisibleBoards = linkContainerForBoards.transform.childCount;
	}

	// ----------------------------------------------------------------------

	public void HandleClickedBoard(int clickedBoardNum) {
		wordGame.soundManager.PlayButtonSound();

		// The language follows the same rule as the refresh: EN unless the mode is WORDS.
		WordfitLanguageType refSelectedLanguage = WordfitLanguageType.EN;
		WordfitPlayModeType refSelectedPlayMode = wordGame.selectedPlayMode;
		WordfitDifficultyType refSelectedDifficulty = wordGame.selectedDifficulty;

		if (refSelectedPlayMode == WordfitPlayModeType.WORDS) {
			refSelectedLanguage = wordGame.prefsManager.GetSelectedLanguage();
		}

		wordGame.saveLoadManager.CreateMatch(clickedBoardNum, refSelectedDifficulty, refSelectedPlayMode, refSelectedLanguage);
		SceneManager.LoadScene ("SceneMatch");
	}

	// ----------

	public void HandleClickedNextPage() {
		wordGame.soundManager.PlayButtonSound();

		int middleBoardNum = wordGame.prefsManager.GetMiddleElementBoardNumber(wordGame.selectedDifficulty, wordGame.selectedPlayMode, wordGame.prefsManager.GetSelectedLanguage());
		// A middle below half a page is raised to half, which is the middle of the first full page
		// (with 7 tiles, 3 gives boards 1 to 7).
		if (middleBoardNum < numVisibleBoards / 2) {
			middleBoardNum = numVisibleBoards / 2;
		}

		int maxBoardNum = wordGame.GetMaxBoardNumberOfMode(wordGame.selectedDifficulty, wordGame.selectedPlayMode, wordGame.prefsManager.GetSelectedLanguage());

		if (middleBoardNum >= maxBoardNum - numVisibleBoards / 2) {
			return;
		}

		// Moves forward a full page, capped at the maximum: with 7 tiles, a middle of 3 and a
		// maximum of 20, the new middle is 10, showing boards 8 to 14.
		int newMiddle = Math.Min(middleBoardNum + numVisibleBoards, maxBoardNum);
		wordGame.prefsManager.SetMiddleElementBoardNumber(newMiddle, wordGame.selectedDifficulty, wordGame.selectedPlayMode, wordGame.prefsManager.GetSelectedLanguage());

		isPendingRefreshBoardsContents = true;
	}

	// ----------

	public void HandleClickedPrevPage() {
		wordGame.soundManager.PlayButtonSound();

		// ----------

		int middleBoardNum = wordGame.prefsManager.GetMiddleElementBoardNumber(wordGame.selectedDifficulty, wordGame.selectedPlayMode, wordGame.prefsManager.GetSelectedLanguage());
		if (middleBoardNum <= numVisibleBoards / 2) {
			return;
		}

		// Moves back a full page, not below 1: a middle of 10 becomes 3, and a middle of 5 becomes
		// 1, which the refresh still shows from board 1.
		int newMiddle = Math.Max(middleBoardNum - numVisibleBoards, 1);
		wordGame.prefsManager.SetMiddleElementBoardNumber(newMiddle, wordGame.selectedDifficulty, wordGame.selectedPlayMode, wordGame.prefsManager.GetSelectedLanguage());

		isPendingRefreshBoardsContents = true;
	}

	// ----------

	public void HandleClickedReturnToMainMenu() {
		wordGame.soundManager.PlayButtonSound();
		SceneManager.LoadScene ("SceneMainMenu");
	}

	// ----------------------------------------------------------------------

	IEnumerator StartAnimationMatchEndCircle(WordfitSelectBoardElement refBoardElem) {
		ScreenTransitionImageEffect screenCircleEffect = Camera.main.GetComponent<ScreenTransitionImageEffect>();

		linkBigStarForMatchEnd.gameObject.SetActive (true);
		linkBigStarForMatchEnd.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		screenCircleEffect.maskValue = 1.0f;

		refBoardElem.linkStar.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

		// This is needed to guarantee the ScreenTransitionImageEffect mask will appear inside the screen
		// (some specs of the Unity 5.6 ScreenTransitionImageEffect don't handle orthogonal Canvas well)
		linkCanvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
		linkCanvas.GetComponent<Canvas>().worldCamera = Camera.main;

		yield return new WaitForSeconds(0.05f);

		float ANIM_TIME_SECS = 1.5f;
		float startTime = Time.realtimeSinceStartup;
		// Real time is used, so Time.timeScale does not change the animation's speed.
		while ((Time.realtimeSinceStartup - startTime) <= ANIM_TIME_SECS) {
			// The mask shrinks from 1.0 to 0.3 over 1.5 s; at 0.75 s the progress is 0.35 and the
			// mask is 0.65.
			float progressFactor = 0.7f * ((Time.realtimeSinceStartup - startTime) / ANIM_TIME_SECS);

			screenCircleEffect.maskValue = 1.0f - progressFactor;

			yield return null;
		}

		linkCanvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
		linkCanvas.GetComponent<Canvas>().worldCamera = null;

		screenCircleEffect.maskValue = 0.0f;

		// ----------

		StartCoroutine(this.StartAnimationMatchEndStar(refBoardElem));
	}

	// -----------------------------------

	IEnumerator StartAnimationMatchEndStar(WordfitSelectBoardElement refBoardElem) {
		linkBigStarForMatchEnd.gameObject.SetActive (true);
		linkBigStarForMatchEnd.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		yield return new WaitForSeconds(0.05f);

		float ANIM_TIME_SECS = 1.2f;
		float startTime = Time.realtimeSinceStartup;

		Vector3 startPos = linkBigStarForMatchEnd.transform.position;
		Vector3 targetPos = refBoardElem.linkStar.GetComponent<RectTransform>().position;
		refBoardElem.linkStar.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

		// The final scale makes the big star's rect height equal the tile star's height: a 40-unit
		// star landing on a 10-unit one ends at 0.25.
		float targetScaleScalar = refBoardElem.linkStar.GetComponent<RectTransform>().rect.height / linkBigStarForMatchEnd.GetComponent<RectTransform>().rect.height;
		Vector3 startScale = new Vector3(1.0f, 1.0f, 1.0f);
		Vector3 targetScale = new Vector3(targetScaleScalar, targetScaleScalar, 1.0f);

		// The last frame can stop short of progress 1, so afterwards the big star is hidden and
		// the tile star is set to full opacity.
		while ((Time.realtimeSinceStartup - startTime) <= ANIM_TIME_SECS) {
			float progressFactor = (Time.realtimeSinceStartup - startTime) / ANIM_TIME_SECS;

			Vector3 currentPos = Vector3.Lerp(startPos, targetPos, progressFactor);
			Vector3 currentScale = Vector3.Lerp(startScale, targetScale, progressFactor);

			linkBigStarForMatchEnd.transform.position = currentPos;
			linkBigStarForMatchEnd.transform.localScale = currentScale;

			yield return null;
		}

		refBoardElem.linkStar.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

		linkBigStarForMatchEnd.gameObject.SetActive(false);
		linkBigStarForMatchEnd.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		// ----------

		float originalCanvasScale = linkCanvas.GetComponent<Canvas>().scaleFactor;
		// A 2% canvas shrink for 0.05 s, together with the stomp sound, gives the landing a thump;
		// the original scale is then restored.
		linkCanvas.GetComponent<Canvas>().scaleFactor = originalCanvasScale * 0.98f;

		yield return new WaitForSeconds(0.05f);

		linkCanvas.GetComponent<Canvas>().scaleFactor = originalCanvasScale;

		wordGame.soundManager.PlaySoundStomp();

		// Invoke finds the method by its name string, so renaming
		// ShowInterstitalOrRateTheGameIfApplicable would stop this call, which runs 0.8 s later.
		Invoke ("ShowInterstitalOrRateTheGameIfApplicable", 0.8f);
	}

	// -----------------------------------

	public void HandleClickedRateGameAccept() {
		wordGame.soundManager.PlayButtonSound();

		// ----------

		linkPanelRateTheGame.SetActive (false);
		wordGame.ExecuteRateTheGame ();
	}

	// -----------------------------------

	public void HandleClickedRateGameReject() {
		wordGame.soundManager.PlayButtonSound();

		// ----------

		linkPanelRateTheGame.SetActive (false);
	}

	// ----------------------------------------------------------------------

	void ShowInterstitalOrRateTheGameIfApplicable() {
		// Returns early if the rating panel is already open, so repeated calls cannot reopen or
		// stack it.
		if (linkPanelRateTheGame.activeInHierarchy) {
			return;
		}

		// Being asked is recorded when the panel opens, before the player answers, so both accept
		// and reject count as asked.
		if (wordGame.IsPendingRateTheGame()) {
			wordGame.prefsManager.SetAskedRateTheGameNow();
			linkPanelRateTheGame.SetActive (true);
		} else {
			wordGame.adsManager.OnPointThatCanShowInterstitial();
		}
	}
}
