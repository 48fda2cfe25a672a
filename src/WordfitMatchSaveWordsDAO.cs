/*
 * Stores one row per word slot of a match, keyed like the header plus the slot's word_index.
 * Saving deletes the key's rows, then inserts one row for each array entry, with null stored as an
 * empty string. Loading rebuilds an array of the length the caller passes and places each word at
 * its stored index. Empty strings are skipped, so both null and empty slots come back as null.
 * Errors are reported through the game manager and not rethrown.
 */
using System.Data;

public class WordfitMatchSaveWordsDAO
{
    public static readonly string TABLE_NAME = "MATCH_SAVE_WORDS";

    private readonly WordfitGameManager wordGame;

    public WordfitMatchSaveWordsDAO(WordfitGameManager wordGame)
    {
        this.wordGame = wordGame;
    }

    public void CreateTable(IDbConnection conn)
    {
        string SQL_CREATE = "CREATE TABLE " + TABLE_NAME + " "
        + "(_id INTEGER PRIMARY KEY, board_num INTEGER, diff_type TEXT, lang_type TEXT, play_mode TEXT, word_index INTEGER, word_string TEXT )";

        IDbCommand c = conn.CreateCommand();
        c.CommandText = SQL_CREATE;
        c.ExecuteNonQuery();
        c.Dispose();
        c = null;
    }

    public void SaveMatchWords(IDbConnection conn, WordfitRawBoardSave saveRawData)
    {
        IDbCommand c = null;

        try
        {
            string diffCode = saveRawData.boardDiffType.ToString();
            string langCode = saveRawData.boardLangType.ToString();
            string playModeCode = saveRawData.boardPlayMode.ToString();

            //1, delete data if exists first
            c = conn.CreateCommand();
            // Clears the earlier save for this key so slots from a previous save don't remain.
            c.CommandText = "DELETE FROM " + TABLE_NAME + " WHERE board_num = " + saveRawData.boardNumber + " AND diff_type = '" + diffCode + "' AND lang_type = '" + langCode + "' AND play_mode = '" + playModeCode + "' ; ";
            c.ExecuteNonQuery();

            //2. create data package
            for (int i = 0; i < saveRawData.placedWords.Length; i++)
            {
                // Each row gets a fresh value pair but reuses the same command.
                DatabaseValuePair data = new DatabaseValuePair();

                string word = saveRawData.placedWords[i];
                // Turns null into an empty string. For example, {"CAT", null} is stored as "CAT"
                // at index 0 and "" at index 1.
                if (word == null)
                {
                    word = string.Empty;
                }

                data.put("board_num", saveRawData.boardNumber);
                data.put("diff_type", diffCode);
                data.put("lang_type", langCode);
                data.put("play_mode", playModeCode);
                // The slot position is stored so the load can put each word back in place whatever
                // order the rows return in.
                data.put("word_index", i);
                data.put("word_string", word);

                c.CommandText = "INSERT INTO " + TABLE_NAME + " ( " + data.getColumns() + " ) VALUES ( " + data.getValues() + " ) ";
                c.ExecuteNonQuery();
            }
        }
        catch (System.Exception e1)
        {
            this.wordGame.ReportError("DB_DYN_ERR_SAVE_BOARD_WORDS", e1);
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

    public string[] LoadMatchWords(IDbConnection conn, int boardNum, WordfitDifficultyType boardDiff, WordfitPlayModeType boardPlayMode, WordfitLanguageType boardLangType, int numWords)
    {
        // The length comes from the caller. A stored index at or past numWords throws; the error
        // is caught and reported, and the partly filled array is returned.
        string[] placedWords = new string[numWords];

        IDbCommand c_read = null;
        IDataReader rs = null;

        try
        {
            string diffCode = boardDiff.ToString();
            string langCode = boardLangType.ToString();
            string playModeCode = boardPlayMode.ToString();

            c_read = conn.CreateCommand();
            c_read.CommandText = "SELECT word_index, word_string"
                + " FROM " + TABLE_NAME
                + " WHERE board_num = " + boardNum + " AND diff_type = '" + diffCode + "' AND lang_type = '" + langCode + "' AND play_mode = '" + playModeCode + "' ; ";
            rs = c_read.ExecuteReader();

            // The query has no ORDER BY, so the stored word_index, not row order, decides each
            // word's position.
            while (rs.Read())
            {
                int wordIndex = rs.GetInt32(0);
                string word = rs.GetString(1);

                // Skips the empty strings the save wrote for null slots, so those slots stay null,
                // as they were before saving.
                if (word == null || word.Length <= 0)
                {
                    continue;
                }

                placedWords[wordIndex] = word;
            }
        }
        catch (System.Exception e1)
        {
            this.wordGame.ReportError("DB_READ_MATCH_WORDS", e1);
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

        return placedWords;
    }
}
