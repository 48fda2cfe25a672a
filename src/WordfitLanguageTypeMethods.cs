using System;
using UnityEngine;

/// <summary>
/// Extension methods on the language enum.
/// </summary>
static class WordfitLanguageTypeMethods
{
    /// <summary>
    /// The language's name in that language, as the main menu shows it.
    /// </summary>
    public static string GetLanguageName(this WordfitLanguageType langType) {
        switch (langType) {
        case WordfitLanguageType.EN:
            return "English";

        case WordfitLanguageType.ES:
            return "Español";

        case WordfitLanguageType.PT:
            return "Português";

        case WordfitLanguageType.FR:
            return "Français";
        }

        // Unknown value
        return null;
    }

    /// <summary>
    /// Enum.Parse throws on a code that is not a member of the enum; matching is case-sensitive.
    /// </summary>
    public static WordfitLanguageType GetLanguageTypeFromLangCode(String langCode) {
        return (WordfitLanguageType)Enum.Parse(typeof(WordfitLanguageType), langCode);
    }
}
