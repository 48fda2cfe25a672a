using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's texts in the language selected on the main menu. The strings come from the
/// Resources file "translations": one row per text, English, Spanish, Portuguese and French split
/// by tabs, the English text being the key. A text with no row keeps its English.
/// </summary>
public class WordfitTranslationManager
{
    private readonly WordfitGameManager wordGame;
    private Dictionary<string, string[]> translationsByEnglish;
    /// <summary>
    /// The English text each translated element held at first, so it can change language again.
    /// </summary>
    private readonly Dictionary<Text, string> englishKeyOfElement = new Dictionary<Text, string>();

    public WordfitTranslationManager(WordfitGameManager wordGame)
    {
        this.wordGame = wordGame;
    }

    private string Translate(string englishText)
    {
        if (translationsByEnglish == null)
        {
            translationsByEnglish = new Dictionary<string, string[]>();
            TextAsset translationsAsset = Resources.Load("translations") as TextAsset;
            foreach (string line in translationsAsset.text.Split('\n'))
            {
                string[] columns = line.Split('\t');
                if (columns.Length == 4)
                {
                    translationsByEnglish[columns[0]] = columns;
                }
            }
        }

        string[] row;
        if (englishText == null || !translationsByEnglish.TryGetValue(englishText, out row))
        {
            return englishText;
        }
        return row[(int)this.wordGame.prefsManager.GetSelectedLanguage()];
    }

    public void RunTranslationOnCurrentScreen()
    {
        // Elements of scenes already left are forgotten.
        foreach (Text oldElement in new List<Text>(englishKeyOfElement.Keys))
        {
            if (oldElement == null)
            {
                englishKeyOfElement.Remove(oldElement);
            }
        }

        foreach (WordfitTranslationElementsPool pool in Object.FindObjectsOfType<WordfitTranslationElementsPool>())
        {
            foreach (Text element in pool.translationElements)
            {
                if (!englishKeyOfElement.ContainsKey(element))
                {
                    englishKeyOfElement[element] = element.text;
                }
                element.text = Translate(englishKeyOfElement[element]);
            }
        }
    }

    public string GetPlayModeName(WordfitPlayModeType playMode, bool isPlayerLanguage)
    {
        string englishName = playMode.GetPlayModeName();
        return isPlayerLanguage ? Translate(englishName) : englishName;
    }

    public string GetSymbolGroupTypeName(WordfitBoardSymbolType symbolType)
    {
        switch (symbolType)
        {
            case WordfitBoardSymbolType.LETTER: return Translate("Letters");
            case WordfitBoardSymbolType.NUMBER: return Translate("Numbers");
            case WordfitBoardSymbolType.FOOD_AND_DRINK: return Translate("Food and Drink");
            case WordfitBoardSymbolType.SPORT_AND_PROFESSIONS: return Translate("Sports and Professions");
            case WordfitBoardSymbolType.MUSICAL_INSTRUMENT: return Translate("Musical Instruments");
            case WordfitBoardSymbolType.FLAG: return Translate("Flags");
            case WordfitBoardSymbolType.ANIMALS: return Translate("Animals");
            case WordfitBoardSymbolType.VEHICLE: return Translate("Vehicles");
            case WordfitBoardSymbolType.TOOL: return Translate("Tools");
            case WordfitBoardSymbolType.SOCIAL_APP: return Translate("Social Apps");
            case WordfitBoardSymbolType.VIDEO_GAME: return Translate("Video Games");
            default: return symbolType.ToString();
        }
    }

    public string GetFilterAllText()
    {
        return Translate("All");
    }
}
