/*
 * Runs the main menu. Start gets the shared game manager, initializes its database and sound
 * managers, hides the banner ad, shows only the selected mode's image, starts an endless rocking
 * coroutine for each of the three mode images, fills the language and mode labels, translates the
 * screen and counts the execution. Difficulty buttons store the chosen difficulty on the manager
 * and load the board selection scene. The language arrows cycle and save the language through the
 * prefs manager. The mode arrows cycle the manager's selected play mode and slide the old image
 * out while the new one slides in; isAnimatingChangeMode blocks further mode clicks until a slide
 * ends.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WordfitMainMenuUIScript : MonoBehaviour
{
	// Properties
	private WordfitGameManager  wordGame;

	// Link prefabs
	public GameObject linkCanvas;
	public Text linkLanguageName;
	public GameObject linkImageModeWords;
	public GameObject linkImageModeNumbers;
	public GameObject linkImageModeSymbols;
	public Text linkPlayModeTitleText;

	// Properties
	private bool isAnimatingChangeMode;

	// Initialization
	void Start()
	{
		// Every other method here goes through this reference, so it is set before anything else
		// in Start.
		this.wordGame = WordfitGameManager.INSTANCE;
		this.wordGame.databaseManager.InitializeIfNeeded();
		this.wordGame.soundManager.InitializeIfNeeded();
		this.wordGame.adsManager.HideBanner();

		// Unselected images are hidden with alpha 0 rather than deactivated, so they stay active
		// and the rocking and slide coroutines can still run on them.
		this.ShowOnlyCurrentSelectedMode();
		this.StartInfiniteModeFloatingAnimation();

		this.RefreshLanguageNameAndPlayMode();
		this.wordGame.translationManager.RunTranslationOnCurrentScreen();

		// Eval rate popup
		this.wordGame.IncrementNumberOfExecutionsIfNewExec();
	}

	#region Floating Animations
	/// <summary>
	/// One coroutine per image, hidden ones included, so each image rocks on its own. None is ever
	/// stopped; they end only when this component stops running coroutines.
	/// </summary>
	private void StartInfiniteModeFloatingAnimation() {
		StartCoroutine(this.InfiniteLoopFloatMode(this.linkImageModeWords));
		StartCoroutine(this.InfiniteLoopFloatMode(this.linkImageModeNumbers));
		StartCoroutine(this.InfiniteLoopFloatMode(this.linkImageModeSymbols));
	}
	/// <summary>
	/// Rocks the image about z between roughly -5 and +5 degrees. eulerAngles.z is reported in
	/// 0..360, so a negative tilt reads above 180 and the -5 limit is reached at 355 or below.
	/// </summary>
	private IEnumerator InfiniteLoopFloatMode(GameObject refObject) {
		// Starting at 0 makes the first loop pass check the angle limits at once.
		float nextUpdateAngleTime = 0;
		bool currentTargetIsPositive = true;
		while (true) {
			// Update rotation direction
			if (nextUpdateAngleTime <= Time.realtimeSinceStartup) {
				// Limits are checked only every 0.5 s of real time, so the image can turn past a
				// limit before reversing: at 8 degrees per second, a check at z = 4.9 keeps
				// turning positive until the next check at about 8.9.
				nextUpdateAngleTime = Time.realtimeSinceStartup + 0.5f;

				// Check angle limits
				if (refObject.transform.eulerAngles.z >= 5 && refObject.transform.eulerAngles.z < 180) {
					currentTargetIsPositive = false;
				}
				// An angle of exactly 180 matches neither range and keeps the current direction.
				if (refObject.transform.eulerAngles.z > 180 && refObject.transform.eulerAngles.z <= 355) {
					currentTargetIsPositive = true;
				}
			}

			// Move towards target
			refObject.transform.Rotate(0, 0, 8 * Time.deltaTime * (currentTargetIsPositive ? 1 : -1));

			// Yields once per frame, so the rotation step above is applied once per frame.
			yield return new WaitForEndOfFrame();
		}
	}
	#endregion

	#region Change & Show Mode Functions
	/// <summary>
	/// The switch has no default branch, so a mode not listed leaves all three images transparent.
	/// </summary>
	private void ShowOnlyCurrentSelectedMode() {
		linkImageModeWords.GetComponent<Image>().color = new Color(1,1,1,0);
		linkImageModeNumbers.GetComponent<Image>().color = new Color(1,1,1,0);
		linkImageModeSymbols.GetComponent<Image>().color = new Color(1,1,1,0);
		switch (this.wordGame.selectedPlayMode) {
		case WordfitPlayModeType.WORDS:
			linkImageModeWords.GetComponent<Image>().color = new Color(1,1,1,1);
			break;

		case WordfitPlayModeType.NUMBERS:
			linkImageModeNumbers.GetComponent<Image>().color = new Color(1,1,1,1);
			break;

		case WordfitPlayModeType.SYMBOLS:
			linkImageModeSymbols.GetComponent<Image>().color = new Color(1,1,1,1);
			break;
		}
	}
	#endregion

	// Update frame
	void Update()
	{
		this.UpdateCheckBackKey();
	}
	/// <summary>
	/// Escape quits from the menu with no confirmation.
	/// </summary>
	private void UpdateCheckBackKey() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			// Quit game
			Application.Quit();
		}
	}

	#region Click Events
	/// <summary>
	/// The four difficulty handlers differ only in the value stored. It is written to the shared
	/// manager before LoadScene, because this menu scene is replaced by the load.
	/// </summary>
	public void HandleClickDifficultyEasy() {
		this.wordGame.soundManager.PlayButtonSound();
		this.wordGame.selectedDifficulty = WordfitDifficultyType.EASY;
		SceneManager.LoadScene("SceneSelectBoard");
	}
	public void HandleClickDifficultyMedium() {
		this.wordGame.soundManager.PlayButtonSound();
		this.wordGame.selectedDifficulty = WordfitDifficultyType.MEDIUM;
		SceneManager.LoadScene("SceneSelectBoard");
	}
	public void HandleClickDifficultyHard() {
		this.wordGame.soundManager.PlayButtonSound();
		this.wordGame.selectedDifficulty = WordfitDifficultyType.HARD;
		SceneManager.LoadScene("SceneSelectBoard");
	}
	public void HandleClickDifficultyInsane() {
		this.wordGame.soundManager.PlayButtonSound();
		this.wordGame.selectedDifficulty = WordfitDifficultyType.INSANE;
		SceneManager.LoadScene("SceneSelectBoard");
	}
	public void HandleClickChangeLanguageRight() {
		this.wordGame.soundManager.PlayButtonSound();

		// Cycle languages
		WordfitLanguageType selLanguage = this.wordGame.prefsManager.GetSelectedLanguage();
		WordfitLanguageType finalLanguage = selLanguage;
		// Order is EN, ES, PT, FR and back to EN. The else branch sends FR, and any language not
		// listed, to EN.
		if (selLanguage == WordfitLanguageType.EN) {
			finalLanguage = WordfitLanguageType.ES;
		}
		else if (selLanguage == WordfitLanguageType.ES) {
			finalLanguage = WordfitLanguageType.PT;
		}
		else if (selLanguage == WordfitLanguageType.PT) {
			finalLanguage = WordfitLanguageType.FR;
		}
		else {
			finalLanguage = WordfitLanguageType.EN;
		}
		// Saved before the refresh, so RefreshLanguageNameAndPlayMode reads the new language.
		this.wordGame.prefsManager.SetSelectedLanguage(finalLanguage);
		this.RefreshLanguageNameAndPlayMode();

		// Force refresh language
		this.wordGame.translationManager.RunTranslationOnCurrentScreen();
	}
	public void HandleClickChangeLanguageLeft() {
		this.wordGame.soundManager.PlayButtonSound();

		// Cycle languages
		WordfitLanguageType selLanguage = this.wordGame.prefsManager.GetSelectedLanguage();
		WordfitLanguageType finalLanguage = selLanguage;
		// Reverse order: EN, FR, PT, ES. The else branch sends ES, and any language not listed, to
		// EN.
		if (selLanguage == WordfitLanguageType.EN) {
			finalLanguage = WordfitLanguageType.FR;
		}
		else if (selLanguage == WordfitLanguageType.FR) {
			finalLanguage = WordfitLanguageType.PT;
		}
		else if (selLanguage == WordfitLanguageType.PT) {
			finalLanguage = WordfitLanguageType.ES;
		}
		else {
			finalLanguage = WordfitLanguageType.EN;
		}
		this.wordGame.prefsManager.SetSelectedLanguage(finalLanguage);
		this.RefreshLanguageNameAndPlayMode();

		// Force refresh language
		this.wordGame.translationManager.RunTranslationOnCurrentScreen();
	}
	public void HandleClickChangePlayModeRight() {
		// Mode clicks are ignored while a slide runs, so a slide never starts from an image that
		// is still moving.
		if (this.isAnimatingChangeMode) {
			return;
		}
		this.wordGame.soundManager.PlayButtonSound();

		// Cycle modes
		WordfitPlayModeType oldPlayMode = this.wordGame.selectedPlayMode;
		// WORDS to NUMBERS to SYMBOLS. The else branch sends SYMBOLS, and any other value, back to
		// WORDS.
		if (this.wordGame.selectedPlayMode == WordfitPlayModeType.WORDS) {
			this.wordGame.selectedPlayMode = WordfitPlayModeType.NUMBERS;
		}
		else if (this.wordGame.selectedPlayMode == WordfitPlayModeType.NUMBERS) {
			this.wordGame.selectedPlayMode = WordfitPlayModeType.SYMBOLS;
		}
		else {
			this.wordGame.selectedPlayMode = WordfitPlayModeType.WORDS;
		}
		WordfitPlayModeType finalPlayMode = this.wordGame.selectedPlayMode;
		// true makes the old image exit to the left while the new one enters from the right.
		this.AnimatePlayModeChange(oldPlayMode, finalPlayMode, true);
		this.RefreshLanguageNameAndPlayMode();
	}
	public void HandleClickChangePlayModeLeft() {
		if (this.isAnimatingChangeMode) {
			return;
		}
		this.wordGame.soundManager.PlayButtonSound();

		// Cycle modes
		WordfitPlayModeType oldPlayMode = this.wordGame.selectedPlayMode;
		// WORDS to SYMBOLS to NUMBERS. The else branch sends NUMBERS, and any other value, back to
		// WORDS.
		if (this.wordGame.selectedPlayMode == WordfitPlayModeType.WORDS) {
			this.wordGame.selectedPlayMode = WordfitPlayModeType.SYMBOLS;
		}
		else if (this.wordGame.selectedPlayMode == WordfitPlayModeType.SYMBOLS) {
			this.wordGame.selectedPlayMode = WordfitPlayModeType.NUMBERS;
		}
		else {
			this.wordGame.selectedPlayMode = WordfitPlayModeType.WORDS;
		}
		WordfitPlayModeType finalPlayMode = this.wordGame.selectedPlayMode;
		this.AnimatePlayModeChange(oldPlayMode, finalPlayMode, false);
		this.RefreshLanguageNameAndPlayMode();
	}
	#endregion

	#region Animation Functions
	/// <summary>
	/// The mode title is translated by the translation manager with its second argument set to
	/// true, then lowercased.
	/// </summary>
	private void RefreshLanguageNameAndPlayMode() {
		// Set language name from prefs manager
		this.linkLanguageName.text = this.wordGame.prefsManager.GetSelectedLanguage().GetLanguageName();

		// Translate play mode
		this.linkPlayModeTitleText.text = this.wordGame.translationManager.GetPlayModeName(this.wordGame.selectedPlayMode, true).ToLower();
	}
	private void AnimatePlayModeChange(WordfitPlayModeType oldPlayMode, WordfitPlayModeType newPlayMode, bool isMovingRight) {
		// Load game objects
		GameObject oldMode = this.GetImageForMode(oldPlayMode);
		GameObject newMode = this.GetImageForMode(newPlayMode);

		// Calculate old object target
		float centralX = 0;
		// The off-screen positions are one full canvas width either side of x = 0, which is where
		// the selected image rests.
		float leftX = centralX - this.linkCanvas.GetComponent<RectTransform>().rect.width;
		float rightX = centralX + this.linkCanvas.GetComponent<RectTransform>().rect.width;

		// Execute movement animation
		StartCoroutine(this.MoveModeImageFromTo(oldMode, centralX, isMovingRight ? leftX : rightX, true));
		StartCoroutine(this.MoveModeImageFromTo(newMode, isMovingRight ? rightX : leftX, centralX, false));
	}
	/// <summary>
	/// Places the image at initialX, then moves it toward finalX each frame and fades it by
	/// progress. If initialX equals finalX, the loop never runs, which also avoids dividing by zero
	/// below.
	/// </summary>
	private IEnumerator MoveModeImageFromTo(GameObject refImage, float initialX, float finalX, bool isExiting) {
		// Set initial position
		refImage.transform.localPosition = new Vector3(initialX, refImage.transform.localPosition.y, refImage.transform.localPosition.z);

		// Move image
		float deltaMoveAbs = 2000 * Time.deltaTime;
		// Both slide coroutines share this flag. It is set here and cleared by whichever slide
		// finishes first.
		this.isAnimatingChangeMode = true;
		// MoveTowards lands exactly on finalX once the remaining distance is within one step, so
		// the last pass places the image at its target.
		while (Math.Abs(refImage.transform.localPosition.x - finalX) > 1) {
			// Move closer
			refImage.transform.localPosition = new Vector3(
				Mathf.MoveTowards(refImage.transform.localPosition.x,
					finalX,
					deltaMoveAbs),
				refImage.transform.localPosition.y,
				refImage.transform.localPosition.z
			);

			// Check alpha
			float progressFactor = Math.Abs(refImage.transform.localPosition.x - initialX) / Math.Abs(finalX - initialX);
			// progressFactor runs from 0 at initialX to 1 at finalX. An entering image fades in
			// with it; an exiting image fades out with 1 minus it.
			float currentAlpha = 0;
			if (isExiting) {
				currentAlpha = 1 - progressFactor;
			}
			else {
                currentAlpha = progressFactor;
			}

			// Check if close to either extremes
			if (currentAlpha >= 0.8f) {
				currentAlpha = 1;
			}
			// The snapping means the fade happens only across the middle of the travel: at
			// progress 0.85 an entering image is fully opaque, and an exiting one (alpha 0.15) is
			// fully transparent.
			if (currentAlpha <= 0.2f) {
				currentAlpha = 0;
			}

			// Set Alpha
			refImage.GetComponent<Image>().color = new Color(1, 1, 1, currentAlpha);

			// One movement step per frame, the same per-frame pacing as the rocking coroutine.
			yield return new WaitForEndOfFrame();
		}
		// Cleared only after the loop ends, so a mode click during the slide is ignored.
		this.isAnimatingChangeMode = false;
	}
	#endregion

	#region References
	/// <summary>
	/// Any mode other than WORDS or NUMBERS maps to the symbols image.
	/// </summary>
	private GameObject GetImageForMode(WordfitPlayModeType refMode) {
		if (refMode == WordfitPlayModeType.WORDS) {
			return this.linkImageModeWords;
		}
		else if (refMode == WordfitPlayModeType.NUMBERS) {
			return this.linkImageModeNumbers;
		}
		else {
			return this.linkImageModeSymbols;
		}
	}
	#endregion
}
