/*
 * Reports to the engine's analytics service: errors go out as one event type carrying their code,
 * and game events are sent by name with no parameters.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Reports errors and game events to the engine's analytics service.
/// </summary>
public class WordfitAnalyticsEventManager
{
    private readonly WordfitGameManager wordGame;

    public WordfitAnalyticsEventManager(WordfitGameManager wordGame)
    {
        this.wordGame = wordGame;
    }

    public void SendErrorCode(string errorCode)
    {
        // Every error shares the event name "ERROR", and only the "code" entry tells them apart.
        Analytics.CustomEvent("ERROR", new Dictionary<string, object> { { "code", errorCode } });
    }

    public void SendEvent(WordfitAnalyticsEventType eventType)
    {
        // The enum member's name becomes the event name, such as SELBOARD_SHOW_INTERSTITIAL.
        Analytics.CustomEvent(eventType.ToString());
    }
}
