// Stand-in for the portable SQLitePCL API's SQLiteConnection and SQLiteResult, handed on to SQLitePCLRaw.
using System;
using System.IO;

namespace SQLitePCL
{
    public enum SQLiteResult { ROW = raw.SQLITE_ROW, DONE = raw.SQLITE_DONE }

    public class SQLiteConnection
    {
        static SQLiteConnection() { Batteries_V2.Init(); }

        internal readonly sqlite3 Db;

        // A relative name lies in the app's local folder.
        public SQLiteConnection(string fileName)
        {
            int rc = raw.sqlite3_open_v2(Path.Combine(Windows.Storage.ApplicationData.Current.LocalFolder.Path, fileName), out Db,
                raw.SQLITE_OPEN_READWRITE | raw.SQLITE_OPEN_CREATE | raw.SQLITE_OPEN_FULLMUTEX, null);
            if (rc != raw.SQLITE_OK) throw new InvalidOperationException("SQLite open " + fileName + ": " + raw.sqlite3_errstr(rc).utf8_to_string());
            // The phone's SQLite took "double-quoted" string literals (the app's queries use them); this build has them off.
            raw.sqlite3_db_config(Db, raw.SQLITE_DBCONFIG_DQS_DML, 1, out _);
            raw.sqlite3_db_config(Db, raw.SQLITE_DBCONFIG_DQS_DDL, 1, out _);
        }

        public ISQLiteStatement Prepare(string sql)
        {
            if (raw.sqlite3_prepare_v2(Db, sql, out sqlite3_stmt stmt) != raw.SQLITE_OK) throw Error();
            return new Statement(this, stmt);
        }

        internal Exception Error() { return new InvalidOperationException("SQLite: " + raw.sqlite3_errmsg(Db).utf8_to_string()); }
    }
}
