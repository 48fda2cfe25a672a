/*
 * Enum of analytics event kinds, holding the single value SELBOARD_SHOW_INTERSTITIAL.
 */
using UnityEngine;

// ----------------------------------------------------------------------

public enum WordfitAnalyticsEventType {
	SELBOARD_SHOW_INTERSTITIAL
}
