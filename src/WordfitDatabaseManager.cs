/*
 * Keeps per-board match saves in an SQLite file under the app's persistent data folder.
 * InitializeIfNeeded must run before any save or load, or those calls throw. On first run it
 * creates the file, the three tables and the version row, then reads the stored version back. Each
 * save or load opens its own connection, hands it to the header and words DAOs, and disposes it
 * afterwards. A match is identified by board number, difficulty, play mode and language, and a
 * full load reads the header before the words.
 */
using System.Data;
using UnityEngine;
using Mono.Data.Sqlite;

public class WordfitDatabaseManager
{
    private readonly WordfitGameManager wordGame;
    /// <summary>
    /// Each DAO owns the SQL for one table and gets the open connection from this class on every
    /// call.
    /// </summary>
    private readonly WordfitMatchSaveHeaderDAO matchSaveHeaderDAO;
    private readonly WordfitMatchSaveWordsDAO matchSaveWordsDAO;
    private readonly WordfitDatabaseVersionDAO databaseVersionDAO;

    /// <summary>
    /// Set only at the end of InitializeIfNeeded and checked by every public save and load method.
    /// If initialization throws before that point, the next call runs the whole sequence again.
    /// </summary>
    private bool isInitialized;
    /// <summary>
    /// Serializes only opening and disposing connections; the queries run between those two calls
    /// are not under this lock.
    /// </summary>
    private readonly object _LOCK_OPEN_CONNECTION = new object();
    /// <summary>
    /// Written into a newly created database; a stored version lower than this value sends
    /// initialization to the upgrade step.
    /// </summary>
    private readonly int EXPECTED_DYN_DATABASE_VERSION = 1;

    public WordfitDatabaseManager(WordfitGameManager wordGame)
    {
        this.wordGame = wordGame;
        this.databaseVersionDAO = new WordfitDatabaseVersionDAO(wordGame);
        this.matchSaveHeaderDAO = new WordfitMatchSaveHeaderDAO(wordGame);
        this.matchSaveWordsDAO = new WordfitMatchSaveWordsDAO(wordGame);
    }

    private string GetDatabaseDynPath()
    {
        return Application.persistentDataPath + "/matchsave.db";
    }

    public void InitializeIfNeeded()
    {
        if (this.isInitialized)
        {
            return;
        }

        string pathSaveDyn = this.GetDatabaseDynPath();

        //hack to delete db after updates.
        if (WordfitDebugOptions.IsDebugForceDeleteDatabase())
        {
            Debug.Log("Debug: force delete database ON");
            // File.Delete does not throw when the file is absent. Deleting before the existence
            // check lets the next block rebuild an empty database.
            System.IO.File.Delete(pathSaveDyn);
        }

        //if no file, create it
        if (!System.IO.File.Exists(pathSaveDyn))
        {
            // CreateFile leaves an empty file. CreateAllTables must run before the version read
            // below, so the version table and its row exist.
            SqliteConnection.CreateFile(pathSaveDyn);

            this.CreateAllTables();
        }

        //upgrade tables if its needed: ASSUMING only one CURRENT VERSION
        int savedDatabaseVersion = this.GetDynamicDatabaseVersion();
        // GetDynamicDatabaseVersion yields 0 when the table or its row can't be read, so such a
        // database counts as older than version 1.
        if (savedDatabaseVersion < this.EXPECTED_DYN_DATABASE_VERSION)
        {
            this.UpgradeTablesToCurrentVersion();
        }

        // Set last, so a failure in any earlier step leaves the manager uninitialized.
        this.isInitialized = true;
    }

    private void UpgradeTablesToCurrentVersion()
    {
        Debug.Log("UpgradeTablesToCurrentVersion not implemented");
    }

    private void CreateAllTables()
    {
        IDbConnection conn = this.OpenConnectionDyn();

        //inside connection
        this.databaseVersionDAO.CreateTable(conn);
        this.matchSaveHeaderDAO.CreateTable(conn);
        this.matchSaveWordsDAO.CreateTable(conn);

        // Replaces the row CreateTable seeded, so the version table ends up with a single row
        // holding the expected version.
        this.databaseVersionDAO.SetDatabaseVersion(conn, this.EXPECTED_DYN_DATABASE_VERSION);

        //CLOSE
        this.CloseConnectionDyn(conn);
    }

    private IDbConnection OpenConnectionDyn()
    {
        lock (this._LOCK_OPEN_CONNECTION)
        {
            // Returns a new open connection on every call; the caller must hand it to
            // CloseConnectionDyn.
            IDbConnection conn = new SqliteConnection("URI=file:" + this.GetDatabaseDynPath());//Path to database.
            conn.Open();//Open connection to the database.
            return conn;
        }
    }

    private void CloseConnectionDyn(IDbConnection conn)
    {
        lock (this._LOCK_OPEN_CONNECTION)
        {
            conn.Dispose();
        }
    }

    //WRITE FUNCTIONS (NOT BY PRIMARY KEY)
    public void SaveMatchFromData(WordfitRawBoardSave saveData)
    {
        if (!this.isInitialized)
        {
            throw new System.Exception("SaveOngoingMatch ERROR DB not initialized");
        }

        // Both DAOs catch and report their own errors, so a failed header save does not stop the
        // words from being saved.
        IDbConnection conn = this.OpenConnectionDyn();

        //save match header and then the words.
        this.matchSaveHeaderDAO.SaveMatchHeader(conn, saveData);
        this.matchSaveWordsDAO.SaveMatchWords(conn, saveData);

        //CLOSE
        this.CloseConnectionDyn (conn);
    }

    /// <summary>
    /// Returns null when no header row matches the key. numWords sets the length of the returned
    /// words array.
    /// </summary>
    public WordfitRawBoardSave LoadMatchFullSaveRawData
        (int boardNum, WordfitDifficultyType boardDiff
        , WordfitPlayModeType boardPlayMode, WordfitLanguageType boardLangType
        , int numWords)
    {
        if (!this.isInitialized)
        {
            throw new System.Exception("LoadMatchFullSaveRawData ERROR DB not initialized");
        }
        
        IDbConnection conn = this.OpenConnectionDyn();

        WordfitRawBoardSave saveData = this.matchSaveHeaderDAO.LoadMatchHeader(conn, boardNum, boardDiff, boardPlayMode, boardLangType);
        // Words are read only when a header exists; word slots with no stored word stay null.
        if (saveData != null)
        {
            saveData.placedWords = this.matchSaveWordsDAO.LoadMatchWords(conn, boardNum, boardDiff, boardPlayMode, boardLangType, numWords);

        }

        //CLOSE
        this.CloseConnectionDyn (conn);

        return saveData;
    }

    public WordfitRawBoardSave LoadMatchHeaderOnlyRawData
        (int boardNum, WordfitDifficultyType boardDiff
        , WordfitPlayModeType boardPlayMode, WordfitLanguageType boardLangType
        )
    {
        if (!this.isInitialized)
        {
            throw new System.Exception("LoadMatchHeaderOnlyRawData ERROR DB not initialized");
        }
        
        IDbConnection conn = this.OpenConnectionDyn();

        // Null when no header row matches the key.
        WordfitRawBoardSave saveData = this.matchSaveHeaderDAO.LoadMatchHeader(conn, boardNum, boardDiff, boardPlayMode, boardLangType);

        // With this debug option on, boards 1 to 4 get fixed times and no words, replacing
        // whatever was read, even a null.
        if (WordfitDebugOptions.IsDebugForceFakeMatchesCompletedForScreenshot() && boardNum <= 4)
        {
            int fakeCurrentTime = 0;
            int fakeBestTime = 0;
            if (boardNum == 1)
            {
                fakeCurrentTime = 0;
                fakeBestTime = 82;

            }
            else if (boardNum == 2)
            {
                fakeCurrentTime = 0;
                fakeBestTime = 141;
            }
            else if (boardNum == 3)
            {
                fakeCurrentTime = 0;
                fakeBestTime = 57;
            }
            else if (boardNum == 4)
            {
                fakeCurrentTime = 50;
                fakeBestTime = 0;
            }
            saveData = new WordfitRawBoardSave(boardDiff, boardPlayMode, boardLangType, boardNum, fakeCurrentTime, fakeBestTime, null);            
        }
        
        //CLOSE
        this.CloseConnectionDyn(conn);
        
        return saveData;
    }
    
    private int GetDynamicDatabaseVersion()
    {
        IDbConnection conn = this.OpenConnectionDyn();
        
        // Returns 0 if the version query fails or finds no row.
        int dbVersion = this.databaseVersionDAO.GetDatabaseVersion(conn);

        //CLOSE
        this.CloseConnectionDyn (conn);

        return dbVersion;
    }
}
