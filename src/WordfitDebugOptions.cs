/*
 * Holds debug switches that other code reads through static getters. Each getter first checks
 * IsDebugModeActive, which needs both a Unity development build and the _DEBUG_FLAGS_ACTIVE master
 * switch, so a release build reports every option as off whatever the individual fields hold. The
 * fields are private and have no setters, so a switch changes only by editing its initializer.
 */
using UnityEngine;

// ----------------------------------------------------------------------

public class WordfitDebugOptions {
	/// <summary>
	/// Individual switches, each read only while the master switch below is also true.
	/// </summary>
	private static bool DEBUG_FORCE_DELETE_DATABASE = false;
	private static bool DEBUG_FORCE_DELETE_PREFS = false;
	private static bool DEBUG_FORCE_SHOW_RATING = false;
	private static bool DEBUG_FORCE_CHEAT_MODE = false;
	private static bool DEBUG_FORCE_MATCH_END = false;
	private static bool DEBUG_FORCE_ALWAYS_SHOW_INTERSTITIAL = false;
	private static bool DEBUG_RANDOMIZE_BANNER_SIZE = false;
	private static bool DEBUG_FORCE_SHOW_TUTORIAL = false;
	private static bool DEBUG_FORCE_REMOVE_BANNER = false;
	private static bool DEBUG_FORCE_FAKE_MATCH_COMPLETED_FOR_SCREENSHOT = false;
	/// <summary>
	/// Master switch that gates every field above.
	/// </summary>
	private static bool _DEBUG_FLAGS_ACTIVE = false;

	// ----------

	// WARN: DEBUG FLAGS SHOULD NOT BE COMMITTED ACTIVE!!
	public static bool IsDebugModeActive() {
		// Debug.isDebugBuild is false in release players and true in the Unity editor, so this
		// short-circuits all options in release.
		if (!Debug.isDebugBuild) {
			return false;
		}

		return WordfitDebugOptions._DEBUG_FLAGS_ACTIVE;
	}

	// ----------

	public static bool IsDebugForceShowRating() {
		// Same gate as every getter below: a flag set to true still reads false unless debug mode
		// is active.
		if (!WordfitDebugOptions.IsDebugModeActive()) {
			return false;
		}

		return WordfitDebugOptions.DEBUG_FORCE_SHOW_RATING;
	}

	// ----------

	public static bool IsDebugForceDeletePrefs() {
		if (!WordfitDebugOptions.IsDebugModeActive()) {
			return false;
		}

		return WordfitDebugOptions.DEBUG_FORCE_DELETE_PREFS;
	}

	// ----------

	public static bool IsDebugForceDeleteDatabase() {
		if (!WordfitDebugOptions.IsDebugModeActive()) {
			return false;
		}

		return WordfitDebugOptions.DEBUG_FORCE_DELETE_DATABASE;
	}

	// ----------

	public static bool IsDebugCheatModeActive() {
		if (!WordfitDebugOptions.IsDebugModeActive()) {
			return false;
		}

		return WordfitDebugOptions.DEBUG_FORCE_CHEAT_MODE;
	}

	// ----------

	public static bool IsDebugForceMatchEnd() {
		if (!WordfitDebugOptions.IsDebugModeActive()) {
			return false;
		}

		return WordfitDebugOptions.DEBUG_FORCE_MATCH_END;
	}

	// ----------

	public static bool IsDebugAlwaysShowInterstitial() {
		if (!WordfitDebugOptions.IsDebugModeActive()) {
			return false;
		}

		return WordfitDebugOptions.DEBUG_FORCE_ALWAYS_SHOW_INTERSTITIAL;
	}

	// ----------

	public static bool IsDebugRandomizeBannerSize() {
		if (!WordfitDebugOptions.IsDebugModeActive()) {
			return false;
		}

		return WordfitDebugOptions.DEBUG_RANDOMIZE_BANNER_SIZE;
	}

	// ----------

	public static bool IsDebugForceShowTutorial() {
		if (!WordfitDebugOptions.IsDebugModeActive()) {
			return false;
		}

		return WordfitDebugOptions.DEBUG_FORCE_SHOW_TUTORIAL;
	}

	// ----------

	public static bool IsDebugForceRemoveBanner() {
		if (!WordfitDebugOptions.IsDebugModeActive()) {
			return false;
		}

		return WordfitDebugOptions.DEBUG_FORCE_REMOVE_BANNER;
	}

	// ----------

	public static bool IsDebugForceFakeMatchesCompletedForScreenshot() {
		if (!WordfitDebugOptions.IsDebugModeActive()) {
			return false;
		}

		return WordfitDebugOptions.DEBUG_FORCE_FAKE_MATCH_COMPLETED_FOR_SCREENSHOT;
	}
}
