/*
 * Keeps a single-row table that stores the schema version of the save database. CreateTable builds
 * the table and seeds it with version 1. SetDatabaseVersion clears every row before inserting the
 * new value. GetDatabaseVersion reads the first row and returns 0 when there is none or when the
 * query fails; failures are reported through the game manager.
 */
using System.Data;

public class WordfitDatabaseVersionDAO
{
    public static readonly string TABLE_NAME = "DATABASE_VERSION";

    private readonly WordfitGameManager wordGame;

    public WordfitDatabaseVersionDAO(WordfitGameManager wordGame)
    {
        this.wordGame = wordGame;
    }

    public void CreateTable(IDbConnection conn)
    {
        // The _id column is an INTEGER PRIMARY KEY, so SQLite assigns it when the INSERT leaves it
        // out.
        string SQL_CREATE = "CREATE TABLE " + TABLE_NAME + " " + "(_id INTEGER PRIMARY KEY, curr_version INTEGER )";
        IDbCommand c = conn.CreateCommand();
        c.CommandText = SQL_CREATE;
        // The same command object is reused for the seed INSERT after the CREATE.
        c.ExecuteNonQuery();
        DatabaseValuePair data = new DatabaseValuePair();
        data.put("curr_version", 1);
        c.CommandText = "INSERT INTO " + TABLE_NAME + " ( " + data.getColumns() + " ) VALUES ( " + data.getValues() + " ) ";
        c.ExecuteNonQuery();
        c.Dispose();
        c = null;
    }

    public void SetDatabaseVersion(IDbConnection conn, int newVersion)
    {
        IDbCommand c = conn.CreateCommand();
        // Clears all rows first so the table keeps a single row and GetDatabaseVersion reads the
        // new value.
        c.CommandText = "DELETE FROM " + TABLE_NAME + " ; ";
        c.ExecuteNonQuery();
        DatabaseValuePair data = new DatabaseValuePair();
        data.put("curr_version", newVersion);
        c.CommandText = "INSERT INTO " + TABLE_NAME + " ( " + data.getColumns() + " ) VALUES ( " + data.getValues() + " ) ";
        c.ExecuteNonQuery();
        c.Dispose();
    }

    public int GetDatabaseVersion(IDbConnection conn)
    {
        // Stays 0 when no row exists or the query throws, which InitializeIfNeeded treats as an
        // old version.
        int dbVersion = 0;

        IDbCommand c_read = null;
        IDataReader rs = null;

        try
        {
            c_read = conn.CreateCommand();
            c_read.CommandText = "SELECT curr_version FROM " + TABLE_NAME + "  ; ";
            rs = c_read.ExecuteReader();

            // Only the first row is read.
            if (rs.Read())
            {
                dbVersion = rs.GetInt32(0);
            }
        }
        catch (System.Exception e1)
        {
            this.wordGame.ReportError("DB_GET_VERSION", e1);
        }
        finally
        {
            // Cleanup errors are swallowed so they can't replace the version already read.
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

        return dbVersion;
    }
}
