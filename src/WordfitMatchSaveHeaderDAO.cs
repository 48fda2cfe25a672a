/*
 * Stores one header row per match key (board number, difficulty, language and play mode) with the
 * current and best times in seconds. The enum values are stored as their ToString names and turned
 * back into enums by the type helpers when read. Saving deletes the key's rows and then inserts
 * one, so repeated saves through here leave a single row per key. Save and load errors are
 * reported through the game manager and not rethrown; a load that fails or finds nothing returns
 * null.
 */
using System.Data;

public class WordfitMatchSaveHeaderDAO
{
    public static readonly string TABLE_NAME = "MATCH_SAVE_HEADER";

    private readonly WordfitGameManager wordGame;

    public WordfitMatchSaveHeaderDAO(WordfitGameManager wordGame)
    {
        this.wordGame = wordGame;
    }

    public void CreateTable(IDbConnection conn)
    {
        // No column is declared unique. One row per key depends on the DELETE in SaveMatchHeader.
        string SQL_CREATE = "CREATE TABLE " + TABLE_NAME + " " 
            + "(_id INTEGER PRIMARY KEY, board_num INTEGER, diff_type TEXT, lang_type TEXT, play_mode TEXT, current_time_secs INTEGER, best_time_secs INTEGER )";

        IDbCommand c = conn.CreateCommand();
        c.CommandText = SQL_CREATE;
        c.ExecuteNonQuery();
        c.Dispose();
        c = null;
    }

    public void SaveMatchHeader(IDbConnection conn, WordfitRawBoardSave saveRawData)
    {
        IDbCommand c = null;

        try
        {
            // The same ToString names are used in the WHERE clauses and in the stored values, so
            // reads and writes match only while those names are unchanged.
            string diffCode = saveRawData.boardDiffType.ToString();
            string langCode = saveRawData.boardLangType.ToString();
            string playModeCode = saveRawData.boardPlayMode.ToString();

            c = conn.CreateCommand();
            // Removes any earlier header for the same key before the insert below reuses this
            // command.
            c.CommandText = "DELETE FROM " + TABLE_NAME + " WHERE board_num = " + saveRawData.boardNumber + " AND diff_type = '" + diffCode + "' AND lang_type = '" + langCode + "' AND play_mode = '" + playModeCode + "' ; ";
            c.ExecuteNonQuery();

            DatabaseValuePair data = new DatabaseValuePair();
            data.put("board_num", saveRawData.boardNumber);
            data.put("diff_type", diffCode);
            data.put("lang_type", langCode);
            data.put("play_mode", playModeCode);
            data.put("current_time_secs", saveRawData.saveCurrentTime);
            data.put("best_time_secs", saveRawData.saveBestTime);
            // _id is left out, so SQLite assigns it.
            c.CommandText = "INSERT INTO " + TABLE_NAME + " ( " + data.getColumns() + " ) VALUES ( " + data.getValues() + " ) ";
            c.ExecuteNonQuery();
        }
        catch (System.Exception e1)
        {
            this.wordGame.ReportError("DB_DYN_ERR_SAVE_BOARD_HEADER", e1);
        }
        finally
        {

            try
            {
                if (c != null)
                {
                    c.Dispose(); c = null;
                }
            }
            catch (System.Exception) { }
        }
    }

    /// <summary>
    /// Returns null when no row matches the key or when the query throws; callers must check for
    /// null.
    /// </summary>
    public WordfitRawBoardSave LoadMatchHeader(IDbConnection conn, int boardNum, WordfitDifficultyType boardDiff, WordfitPlayModeType boardPlayMode, WordfitLanguageType boardLangType)
    {
        WordfitRawBoardSave loadedBoardSave = null;

        IDbCommand c_read = null;
        IDataReader rs = null;

        try
        {
            string diffCode = boardDiff.ToString();
            string langCode = boardLangType.ToString();
            string playModeCode = boardPlayMode.ToString();

            c_read = conn.CreateCommand();
            c_read.CommandText = "SELECT board_num, diff_type, lang_type, play_mode, current_time_secs, best_time_secs "
                + " FROM " + TABLE_NAME
                + " WHERE board_num = " + boardNum + " AND diff_type = '" + diffCode + "' AND lang_type = '" + langCode + "' AND play_mode = '" + playModeCode + "' ; ";
            rs = c_read.ExecuteReader();

            // Only the first matching row is used.
            if (rs.Read())
            {
                loadedBoardSave = this.ReadHeaderFromRs(rs);
            }
        }
        catch (System.Exception e1)
        {
            this.wordGame.ReportError("DB_READ_MATCH_HEADER", e1);
        }
        finally
        {
            try
            {
                if (rs != null)
                {
                    rs.Close(); rs = null;
                }
            }
            catch (System.Exception) { }

            try
            {
                if (c_read != null)
                {
                    c_read.Dispose(); c_read = null;
                }
            }
            catch (System.Exception) { }
        }

        return loadedBoardSave;
    }

    /// <summary>
    /// The column indexes follow the SELECT order in LoadMatchHeader: 0 board_num, 1 diff_type, 2
    /// lang_type, 3 play_mode, 4 current_time_secs, 5 best_time_secs.
    /// </summary>
    private WordfitRawBoardSave ReadHeaderFromRs(IDataReader rs)
    {
        int boardNum = rs.GetInt32(0);
        string boardDiffCode = rs.GetString(1);
        string boardLangCode = rs.GetString(2);
        string boardPlayModeCode = rs.GetString(3);
        int saveCurrentTime = rs.GetInt32(4);
        int saveBestTime = rs.GetInt32(5);
        
        // These helpers turn the stored ToString names back into enum values.
        WordfitDifficultyType boardDiff = WordfitDifficultyTypeMethods.GetTypeFromCode(boardDiffCode);
        WordfitPlayModeType boardPlayMode = WordfitPlayModeTypeMethods.GetTypeFromCode(boardPlayModeCode);
        WordfitLanguageType boardLangType = WordfitLanguageTypeMethods.GetLanguageTypeFromLangCode(boardLangCode);

        // Words are left null; LoadMatchFullSaveRawData fills them from the words table.
        WordfitRawBoardSave loadedBoardSave = new WordfitRawBoardSave(boardDiff, boardPlayMode, boardLangType, boardNum, saveCurrentTime, saveBestTime, null);

        return loadedBoardSave;
    }
}
