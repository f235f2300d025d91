// Stand-in for the portable SQLitePCL API's ISQLiteStatement, handed on to SQLitePCLRaw.
using System;

namespace SQLitePCL
{
    public interface ISQLiteStatement : IDisposable
    {
        SQLiteResult Step();
        void Bind(int index, object value);
        object this[int index] { get; }
        object this[string name] { get; }
    }

    sealed class Statement : ISQLiteStatement
    {
        readonly SQLiteConnection conn;
        readonly sqlite3_stmt stmt;
        internal Statement(SQLiteConnection conn, sqlite3_stmt stmt) { this.conn = conn; this.stmt = stmt; }

        public SQLiteResult Step()
        {
            int rc = raw.sqlite3_step(stmt);
            if (rc == raw.SQLITE_ROW || rc == raw.SQLITE_DONE) return (SQLiteResult)rc;
            throw conn.Error();
        }

        // Parameters count from 1; bool goes in as 0/1.
        public void Bind(int index, object value)
        {
            int rc = value switch
            {
                null => raw.sqlite3_bind_null(stmt, index),
                string s => raw.sqlite3_bind_text(stmt, index, s),
                byte[] b => raw.sqlite3_bind_blob(stmt, index, b),
                bool b => raw.sqlite3_bind_int64(stmt, index, b ? 1 : 0),
                int or long or short or byte or uint => raw.sqlite3_bind_int64(stmt, index, Convert.ToInt64(value)),
                double or float or decimal => raw.sqlite3_bind_double(stmt, index, Convert.ToDouble(value)),
                _ => throw new ArgumentException("SQLite cannot bind a " + value.GetType()),
            };
            if (rc != raw.SQLITE_OK) throw conn.Error();
        }

        // INTEGER -> long, FLOAT -> double, TEXT -> string, BLOB -> byte[], NULL -> null; columns count from 0.
        public object this[int index] => raw.sqlite3_column_type(stmt, index) switch
        {
            raw.SQLITE_INTEGER => raw.sqlite3_column_int64(stmt, index),
            raw.SQLITE_FLOAT => raw.sqlite3_column_double(stmt, index),
            raw.SQLITE_TEXT => raw.sqlite3_column_text(stmt, index).utf8_to_string(),
            raw.SQLITE_BLOB => raw.sqlite3_column_blob(stmt, index).ToArray(),
            _ => null,
        };

        public object this[string name]
        {
            get
            {
                for (int i = 0, n = raw.sqlite3_column_count(stmt); i < n; i++)
                    if (string.Equals(raw.sqlite3_column_name(stmt, i).utf8_to_string(), name, StringComparison.OrdinalIgnoreCase)) return this[i];
                throw new ArgumentException("No column " + name);
            }
        }

        public void Dispose() { stmt.Dispose(); }
    }
}
