/*
 * Manages the modal panels over a match: options, tutorial and restart confirmation, each shown
 * inside a shared container. The container's active state is the test for whether a modal is open.
 * Start hides every panel. The first Update syncs the sound buttons with the prefs manager. Escape
 * closes the panels when the container is active and otherwise tries to open options. Restart and
 * exit are handed to the match UI script.
 */
using UnityEngine;
using UnityEngine.UI;

public class WordfitMatchUIPanels : MonoBehaviour
{
	// Link prefabs
	public GameObject linkPanelsContainer;
	public GameObject linkPanelOptions;
	public GameObject linkPanelTutorial;
	public GameObject linkPanelOptionsButtonSoundOn;
	public GameObject linkPanelOptionsButtonSoundOff;
	public GameObject linkPanelConfirmRestart;
	public WordfitMatchUIScript linkMatchUI;

	// Properties
	private WordfitGameManager  wordGame;
	private bool  isInitialized;

	// Initialization
	void Start()
	{
        this.wordGame = WordfitGameManager.INSTANCE;
		// Start hides every panel, without the button sound of the close button.
		this.linkPanelOptions.SetActive(false);
		this.linkPanelTutorial.SetActive(false);
		this.linkPanelConfirmRestart.SetActive(false);
		this.linkPanelsContainer.SetActive(false);
	}

	// Update frame
	void Update()
	{
		// The sound buttons are synced once, on the first frame.
		this.InitializeIfNeeded();
		this.UpdateCheckBackKey();
	}
	private void InitializeIfNeeded() {
		if (this.isInitialized) {
			// Already initialized
			return;
		}
		this.isInitialized = true;

		// Refresh sound buttons
		this.RefreshSoundButtons();
	}

	private void UpdateCheckBackKey() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			// Escape acts as a toggle: close when a modal is open, otherwise open options.
			if (this.IsModalPanelOpen()) {
				this.HandleClickedCloseAllPanels();
			}
			else {
				this.HandleClickedShowOptionsPanel();
			}
		}
	}

	public bool IsModalPanelOpen() {
		// This is the only open test, so each Show method activates the container together with
		// one panel.
		return this.linkPanelsContainer.activeSelf;
	}

	#region Click Events
	public void HandleClickedCloseAllPanels() {
        this.wordGame.soundManager.PlayButtonSound();
		this.linkPanelOptions.SetActive(false);
		this.linkPanelTutorial.SetActive(false);
		this.linkPanelConfirmRestart.SetActive(false);
		this.linkPanelsContainer.SetActive(false);
	}

	public void HandleClickedShowOptionsPanel() {
		// Modal panel already showing OR no match OR match already finished
		if (this.linkMatchUI.IsModalPanelShowing() || this.wordGame.currentMatch == null || this.wordGame.currentMatch.finished) {
			return;
		}
		this.wordGame.soundManager.PlayButtonSound();
		// The game is saved before the options panel opens.
		this.linkMatchUI.SaveGameNow();
		this.linkPanelOptions.SetActive(true);
		this.linkPanelTutorial.SetActive(false);
		this.linkPanelConfirmRestart.SetActive(false);
		this.linkPanelsContainer.SetActive(true);
	}

	/// <summary>
	/// No button sound here; the tutorial script calls this from code, not from a click.
	/// </summary>
	public void ShowTutorialPanel() {
		this.linkPanelOptions.SetActive(false);
		this.linkPanelTutorial.SetActive(true);
		this.linkPanelConfirmRestart.SetActive(false);
		this.linkPanelsContainer.SetActive(true);
	}

	public void HandleClickedOptionsShowPanelRestartMatch() {
        this.wordGame.soundManager.PlayButtonSound();
		this.linkPanelOptions.SetActive(false);
		this.linkPanelTutorial.SetActive(false);
		this.linkPanelConfirmRestart.SetActive(true);
		this.linkPanelsContainer.SetActive(true);
	}
	public void HandleClickedConfirmRestartBoard() {
        this.wordGame.soundManager.PlayButtonSound();
		// The confirmation panel is not hidden here; the match UI script does the restart.
		this.linkMatchUI.RestartBoard();
	}

	public void HandleClickedOptionsSound() {
		// Reads the current preference, saves its opposite, then redraws the buttons from the
		// saved value.
		bool finalSoundEnabled = !this.wordGame.prefsManager.IsSoundEnabled();
		this.wordGame.prefsManager.SetSoundEnabled(finalSoundEnabled);
		this.RefreshSoundButtons();
	}

	private void RefreshSoundButtons() {
		// Exactly one of the two buttons is active, matching the saved sound preference.
		this.linkPanelOptionsButtonSoundOn.SetActive(this.wordGame.prefsManager.IsSoundEnabled());
		this.linkPanelOptionsButtonSoundOff.SetActive(!this.wordGame.prefsManager.IsSoundEnabled());
	}

	public void HandleClickedOptionsExitMatch() {
        this.wordGame.soundManager.PlayButtonSound();
		this.linkMatchUI.ExitCurrentMatch();
	}
	#endregion
}
