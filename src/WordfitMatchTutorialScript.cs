using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Shows the tutorial panel once, near the start of a match.
/// </summary>
public class WordfitMatchTutorialScript : MonoBehaviour
{
	// Properties
	private bool  isInitialized;
    private WordfitGameManager  wordGame;

	// Link prefabs
	public WordfitMatchUIPanels linkMatchPanelsScript;
	public Animator linkAnimController;

	// Initialization
	void Start()
	{
        wordGame = WordfitGameManager.INSTANCE;
	}

	// Update frame
	void Update()
	{
		this.UpdateInitializeIfNeeded();
	}
	/// <summary>
	/// Runs in the first Update rather than in Start, so it reads currentMatch after other Start
	/// methods have run.
	/// </summary>
	private void UpdateInitializeIfNeeded() {
		if (this.isInitialized) {
			// Already initialized
			return;
		}
		this.isInitialized = true;

		// Set tutorial as visible if forced by debug, or if enabled and the match has just started
		bool finalVisible = false;
		if (WordfitDebugOptions.IsDebugForceShowTutorial()) {
			finalVisible = true;
		}
		if (this.wordGame.currentMatch.isTutorialEnabled) {
			// Shown only if less than 2 seconds have been played, so a resumed match does not show
			// the tutorial again.
			if (this.wordGame.currentMatch.currentTimeSeconds < 2f) {
				finalVisible = true;
			}
		}
		// Disabling the component stops Update for good once the check is done.
		this.enabled = finalVisible;

		// Start tutorial animation
		if (finalVisible) {
			this.StartTutorialAnimation();
		}
	}

	#region Tutorial Animation
	private void StartTutorialAnimation() {
		this.linkMatchPanelsScript.ShowTutorialPanel();
		this.linkAnimController.Play("Drag Friend");
	}
	#endregion
}
