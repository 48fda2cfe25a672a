using UnityEngine;
using System;

/// <summary>
/// Process-wide singleton that owns the shared managers and survives scene loads.
/// </summary>
public class WordfitGameManager : MonoBehaviour
{

    // ### timing / rate the game constants... 
    private static int DAYS_BETWEEN_RATES = 3;
    private static int MATCHES_NEEDED_TO_RATE = 4;

    // Singletons work only within one scene. 
    // If you switch back and forward between Main scene and the Playground scene, 
    // this script will get instantiated twice. Not Good!
    private static volatile WordfitGameManager _instance = null;
    private static object _lock = new object();

    public WordfitCurrentMatch currentMatch;
    public WordfitSaveLoadManager saveLoadManager;

    public   WordfitSoundManager soundManager;
    public  WordfitPrefsManager prefsManager;
    public  WordfitDatabaseManager databaseManager;
    public  WordfitAdsManager adsManager;
    public  WordfitTranslationManager translationManager;
    public  WordfitAnalyticsEventManager analyticsEventManager;

    public int isPendingAnimateStarToBoardNum = -1;
    public WordfitDifficultyType selectedDifficulty;
    public WordfitPlayModeType selectedPlayMode;

    public int lastBoardNumberLoadedCacheValue = -1;
    public WordfitDifficultyType lastBoardNumberLoadedCacheDiff;
    public WordfitPlayModeType lastBoardNumberLoadedCachePlayMode;
    public WordfitLanguageType lastBoardNumberLoadedCacheLangType;

    //hack other
    private float lastCheckedLoadInterstitialTime = 0f;

    private bool isNewExecution;

    public static WordfitGameManager INSTANCE
    {
        get
        {
            // Unlocked fast path; the lock and the second null check make sure only one GameObject
            // is built when the instance is first needed.
            if (_instance != null)
            {
                return _instance;
            }

            lock (_lock) // let's do this, nice n safe...
            {
                // and another _instance check for extra safety
                if (_instance == null)
                {
                    GameObject singletonObject = new GameObject();

                    _instance = singletonObject.AddComponent<WordfitGameManager>();

                    //add sound manager
                    _instance.soundManager = singletonObject.AddComponent<WordfitSoundManager>();
                    
                    // InitializeManagers runs after the sound component is attached, so the sound
                    // component is already there when prefs are loaded.
                    _instance.InitializeManagers();
                    _instance.isNewExecution = true;

                    singletonObject.name = "WordfitGameManager";

                    DontDestroyOnLoad(singletonObject);
                    
                }
            }

            return _instance;
        }
    }

   private void InitializeManagers()
    {
        this.saveLoadManager = new WordfitSaveLoadManager(this);
        this.prefsManager = new WordfitPrefsManager(this);
        this.databaseManager = new WordfitDatabaseManager(this);
        this.adsManager = new WordfitAdsManager(this);
        this.translationManager = new WordfitTranslationManager(this);
        this.analyticsEventManager = new WordfitAnalyticsEventManager(this);


        //don't reposition order, first prefs and only then sound
        this.prefsManager.InitializePrefs();
        // Turning vSync off is required here, because Application.targetFrameRate has no effect
        // while vSync is on.
        this.SetLimitTo30FPS();
    }

    private void SetLimitTo30FPS()
    {
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 30;
    }

    private void Awake()
    {
        if (_instance == null)
        {
            // A scene-placed copy that wakes first becomes the instance and gets the sound
            // component and the managers here, as the getter gives them to the copy it builds
            // while it holds the lock; any later copy destroys itself, so only one manager
            // survives across scenes.
            _instance = this;
            if (!System.Threading.Monitor.IsEntered(_lock))
            {
                this.soundManager = this.gameObject.AddComponent<WordfitSoundManager>();
                this.InitializeManagers();
                this.isNewExecution = true;
            }
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Debug.Log("double GM initialization?");
            if (this != _instance)
            {
                Destroy(this.gameObject);
                return;
            }
        }
    }

    // Update is called once per frame
    private void Update ()
    {
        this.UpdateLoadInterstitalIfApplicable();
    }
    
    public void InitializeWithFirstBoardIfNull()
    {
        if (this.currentMatch == null)
        {

            //First time? Generate default first board which is easy and not from library. 
            this.saveLoadManager.CreateMatch(1, WordfitDifficultyType.EASY, WordfitPlayModeType.WORDS, WordfitLanguageType.EN);
        }
    }

    public void ReportError(string errorCode, Exception e)
    {
        Debug.Log(errorCode + " - Error: " + e);
        this.analyticsEventManager.SendErrorCode(errorCode);
    }

    public int GetMaxBoardNumberOfMode(WordfitDifficultyType refDiff, WordfitPlayModeType refPlayMode, WordfitLanguageType refLangType)
    {
        // Only WORDS mode keeps a separate board count per language; every other mode is read and
        // cached under EN.
        if (refPlayMode != WordfitPlayModeType.WORDS)
        {
            refLangType = WordfitLanguageType.EN;
        }

        // A one-entry cache: a value below 1 is never served from it, so a count of 0 is read
        // again on every call.
        if (this.lastBoardNumberLoadedCacheValue >= 1 
            && this.lastBoardNumberLoadedCacheDiff == refDiff
            && this.lastBoardNumberLoadedCachePlayMode == refPlayMode
            && this.lastBoardNumberLoadedCacheLangType == refLangType
            )
        {
            return this.lastBoardNumberLoadedCacheValue;
        }

        int maxBoardNumber = this.saveLoadManager.ReadCountOfBoards(refDiff, refPlayMode, refLangType);

        this.lastBoardNumberLoadedCacheValue = maxBoardNumber;
        this.lastBoardNumberLoadedCacheDiff = refDiff;
        this.lastBoardNumberLoadedCachePlayMode = refPlayMode;
        this.lastBoardNumberLoadedCacheLangType = refLangType;

        return this.lastBoardNumberLoadedCacheValue;
    }

    public void ExecuteRateTheGame()
    {
        this.prefsManager.SetHasRateFinished();

        Application.OpenURL("market://details?id=" + "com.vallatia.wordfit");
    }

    public bool IsPendingRateTheGame()
    {
        if(WordfitDebugOptions.IsDebugForceShowRating())
        {
            return true;
        }

        //if rated already, then no
        if (this.prefsManager.HasFinishedRateTheGame())
        {
            return false;
        }

        //if now many matches, no
        if (this.prefsManager.GetNumMatchesFinished() < MATCHES_NEEDED_TO_RATE)
        {
            return false;
        }

        //if asked before and too soon, no
        if (this.prefsManager.GetNumTimesAskedForRate() >= 1
                && this.prefsManager.GetDaysSinceLastRateTheGame() < DAYS_BETWEEN_RATES)
        {
            return false;
        }

        return true;
    }
    
    //hack use a timer to check
    private void UpdateLoadInterstitalIfApplicable()
    {
        // Checks for ad loading at most once every 13.6 s of real time, for example at 0 s, 13.6 s
        // and 27.2 s, no matter the frame rate or time scale.
        if (this.lastCheckedLoadInterstitialTime + 13.6f > Time.realtimeSinceStartup)
        {
            return;
        }

        this.lastCheckedLoadInterstitialTime = Time.realtimeSinceStartup;
        this.adsManager.UpdateLoadInterstitialIfNeeded();
    }

    public void IncrementNumberOfExecutionsIfNewExec()
    {
        // Counts an execution only once; the flag must be true before this has any effect.
        if (!this.isNewExecution)
        {
            return;
        }

        this.isNewExecution = false;

        this.prefsManager.IncrementNumberOfExecutions();
    }
}
