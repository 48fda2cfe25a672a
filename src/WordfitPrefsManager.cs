/*
 * Wraps Unity PlayerPrefs for settings and counters: the sound and music flags, the selected
 * language, a board number per difficulty and mode, the state of the rate-the-game prompt, and
 * counts of finished matches and executions. Flags are stored as ints, and any value of 1 or more
 * counts as true. A missing flag defaults to on for sound and music and to not rated for the
 * rating flag. The last time the player was asked to rate is kept as an invariant-culture string.
 * Every increment is a separate read followed by a write.
 */
using UnityEngine;
using System;

public class WordfitPrefsManager
{
    private readonly string PREF_IS_SOUND_ENABLED = "PREF_IS_SOUND_ENABLED";
    private readonly string PREF_IS_MUSIC_ENABLED = "PREF_IS_MUSIC_ENABLED";

    private WordfitGameManager wordGame;

    private readonly string PREF_LAST_ASKED_RATE_GAME = "PREF_LAST_ASKED_RATE_GAME";
    private readonly string PREF_NUM_TIMES_ASKED_RATE = "PREF_NUM_TIMES_ASKED_RATE";
    private readonly string PREF_HAS_RATED_THE_GAME = "PREF_HAS_RATED_THE_GAME";
    private readonly string PREF_SELECTED_LANGUAGE_CODE = "PREF_SELECTED_LANGUAGE_CODE";
    private readonly string PREF_BOARD_MIDDLE_ELEM_NUMBER_PREFIX = "PREF_PAGE_NUMBER_";
    private readonly string PREF_NUM_MATCHES_FINISHED = "PREF_NUM_MATCHES_FINISHED";
    private readonly string PREF_NUM_EXECUTIONS = "PREF_NUM_EXECUTIONS";

    public WordfitPrefsManager (WordfitGameManager wordGame)
    {
        this.wordGame = wordGame;
    }

    public void InitializePrefs()
    {
        // Debug option that erases every PlayerPrefs key at startup.
        if (WordfitDebugOptions.IsDebugForceDeletePrefs())
        {
            PlayerPrefs.DeleteAll();
        }
    }

    public bool IsSoundEnabled()
    {
        // Defaults to 1, so sound is on when the key has never been saved.
        return PlayerPrefs.GetInt(PREF_IS_SOUND_ENABLED, 1) >= 1;
    }

    public void SetSoundEnabled(bool newSoundState)
    {
        PlayerPrefs.SetInt(PREF_IS_SOUND_ENABLED, (newSoundState ? 1 : 0));
    }

    public int GetMiddleElementBoardNumber(WordfitDifficultyType refDifficulty, WordfitPlayModeType refPlayMode, WordfitLanguageType refLangType)
    {
        // In modes other than WORDS the language is forced to EN, and the language suffix is also
        // dropped below, so the key ignores the language. For EASY, WORDS and EN the key is
        // "PREF_PAGE_NUMBER_EASY_WORDS_EN".
        if (refPlayMode != WordfitPlayModeType.WORDS)
        {
            refLangType = WordfitLanguageType.EN;
        }

        string diffCode = refDifficulty.ToString();
        string refPlayModePart = "_" + refPlayMode.ToString();
        string refLangTypePart = "_" + refLangType.ToString();
        if (refPlayMode != WordfitPlayModeType.WORDS)
        {
            refLangTypePart = string.Empty;
        }

        // Returns 1 when nothing has been saved for this key.
        return PlayerPrefs.GetInt(this.PREF_BOARD_MIDDLE_ELEM_NUMBER_PREFIX + diffCode + refPlayModePart + refLangTypePart, 1);
    }

    public void SetMiddleElementBoardNumber(int newMiddleElemNum, WordfitDifficultyType refDifficulty, WordfitPlayModeType refPlayMode, WordfitLanguageType refLangType)
    {
        if (refPlayMode != WordfitPlayModeType.WORDS)
        {
            refLangType = WordfitLanguageType.EN;
        }

        string diffCode = refDifficulty.ToString();
        string refPlayModePart = "_" + refPlayMode.ToString();
        string refLangTypePart = "_" + refLangType.ToString();
        if (refPlayMode != WordfitPlayModeType.WORDS)
        {
            refLangTypePart = string.Empty;
        }
        // Builds its key the same way as GetMiddleElementBoardNumber; the two must stay in step or
        // saved values won't be found.
        PlayerPrefs.SetInt(this.PREF_BOARD_MIDDLE_ELEM_NUMBER_PREFIX + diffCode + refPlayModePart + refLangTypePart, newMiddleElemNum);
    }

    public bool IsMusicEnabled()
    {
        return PlayerPrefs.GetInt(this.PREF_IS_MUSIC_ENABLED, 1) >= 1;
    }
    
    public void SetMusicEnabled(bool newMusicState)
    {
        PlayerPrefs.SetInt(this.PREF_IS_MUSIC_ENABLED, (newMusicState ? 1 : 0));
    }

    public int GetDaysSinceLastRateTheGame()
    {
        // Starts at the current time, so the result is 0 days when no date has been stored.
        DateTime tempLastDateTime = System.DateTime.Now;
        if(PlayerPrefs.HasKey(this.PREF_LAST_ASKED_RATE_GAME))
        {
            // The date is saved and parsed with the invariant culture, so a change of the device's
            // locale reads the same date.
            tempLastDateTime = Convert.ToDateTime(PlayerPrefs.GetString(this.PREF_LAST_ASKED_RATE_GAME), System.Globalization.CultureInfo.InvariantCulture);
        }
        else
        {
            // A read with no stored date records now as an ask and raises the ask count. For
            // example, with no key the count goes from 0 to 1 and the method returns 0.
            this.SetAskedRateTheGameNow();
        }

        TimeSpan interval = DateTime.Now.Subtract(tempLastDateTime);
        double tempTotalDays = interval.TotalDays;

        // Truncates toward zero, so 2.9 days gives 2.
        return (int)tempTotalDays;
    }
    
    public void SetAskedRateTheGameNow()
    {
        // Records the time of this ask and adds one to the ask count.
        PlayerPrefs.SetString(this.PREF_LAST_ASKED_RATE_GAME, System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
        int previousCount = PlayerPrefs.GetInt(this.PREF_NUM_TIMES_ASKED_RATE, 0);
        PlayerPrefs.SetInt(this.PREF_NUM_TIMES_ASKED_RATE, previousCount + 1);
    }

    public int GetNumTimesAskedForRate()
    {
        return PlayerPrefs.GetInt(this.PREF_NUM_TIMES_ASKED_RATE, 0);
    }
    
    public void SetHasRateFinished()
    {
        PlayerPrefs.SetInt(this.PREF_HAS_RATED_THE_GAME, 1);
    }
    
    public bool HasFinishedRateTheGame()
    {
        return PlayerPrefs.GetInt(this.PREF_HAS_RATED_THE_GAME, 0) >= 1;
    }

    public void SetSelectedLanguage(WordfitLanguageType newLanguage)
    {
        PlayerPrefs.SetString(this.PREF_SELECTED_LANGUAGE_CODE, newLanguage.ToString());
    }

    public WordfitLanguageType GetSelectedLanguage()
    {
        // EN is used when no language has been saved.
        string defaultLangCode = WordfitLanguageType.EN.ToString();
        
        string langCode = PlayerPrefs.GetString(this.PREF_SELECTED_LANGUAGE_CODE, defaultLangCode);

        WordfitLanguageType langSelected = WordfitLanguageTypeMethods.GetLanguageTypeFromLangCode(langCode);
        return langSelected;
    }
    
    public int GetNumMatchesFinished()
    {
        return PlayerPrefs.GetInt(this.PREF_NUM_MATCHES_FINISHED, 0);
    }

    public void IncrementNumberOfMatchesFinished()
    {
        int currValue = PlayerPrefs.GetInt(this.PREF_NUM_MATCHES_FINISHED, 0);
        PlayerPrefs.SetInt(this.PREF_NUM_MATCHES_FINISHED, currValue + 1);
    }

    public void IncrementNumberOfExecutions()
    {
        int currValue = PlayerPrefs.GetInt(this.PREF_NUM_EXECUTIONS, 0);
        PlayerPrefs.SetInt(this.PREF_NUM_EXECUTIONS, currValue + 1);
    }
}
