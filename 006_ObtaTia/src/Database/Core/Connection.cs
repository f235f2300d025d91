/*
 * Holds one lazily created SQLite connection to a local database file, and every table class
 * prepares its statements on it. Before the table classes create their schema, they use the
 * table-existence check, which queries SQLITE_MASTER for a table of the given name.
 */
using SQLitePCL;
using System;

namespace ObtaTia.Database.Core
{
    public class Connection
    {
        const string DBPath = "norvomexdbcore.db";
        static SQLiteConnection _instance;
        /// <summary>
        /// The connection is opened on the first read and reused by every later call; nothing here
        /// closes it.
        /// </summary>
        public static SQLiteConnection Instance
        {
            get
            {
                if (_instance == null)
                {
                    //Connect Database
                    _instance = new SQLiteConnection(DBPath);
                }
                return _instance;
            }
        }

        public static bool CheckTableExists(string tableName)
        {
            string query = "SELECT name FROM SQLITE_MASTER WHERE TYPE = \"table\" AND NAME = ?";
            using (ISQLiteStatement statement = Connection.Instance.Prepare(query))
            {
                // The name is bound as a parameter rather than formatted into the SQL text.
                statement.Bind(1, tableName);
                if (statement.Step() == SQLiteResult.ROW)
                {
                    // This returns true only when a row comes back and its name equals tableName
                    // exactly. An ordinal string comparison is used.
                    if (Convert.ToString(statement[0]) == tableName)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

    }
}
