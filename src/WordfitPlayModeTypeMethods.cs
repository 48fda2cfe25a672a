/*
 * Extension methods give an English name for each play mode (null for any value not listed) and
 * parse a mode from its enum name. Enum.Parse is case-sensitive and throws on a null or unknown
 * string.
 */
using System;
using UnityEngine;

static class WordfitPlayModeTypeMethods
{
    public static string GetPlayModeName(this WordfitPlayModeType playModeType) {
        switch (playModeType) {
        case WordfitPlayModeType.WORDS:
            return "Words";

        case WordfitPlayModeType.NUMBERS:
            return "Numbers";

        case WordfitPlayModeType.SYMBOLS:
            return "Symbols";
        }

        // Unknown value
        return null;
    }

    public static WordfitPlayModeType GetTypeFromCode(String elemString) {
        return (WordfitPlayModeType)Enum.Parse(typeof(WordfitPlayModeType), elemString);
    }
}
