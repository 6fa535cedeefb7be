// Stand-in of the Android host: Android.Database.Sqlite.SQLiteDatabase on a Microsoft.Data.Sqlite connection, running the app's SQL as written.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace Android.Database.Sqlite
{
    /// <summary>
    /// Derives straight from Exception here, whereas the Xamarin.Android class derives from
    /// Android.Database.SQLException, so a catch for that base type does not see errors from this
    /// stub.
    /// </summary>
    public class SQLiteException : Exception
    {
        public SQLiteException(string message) : base(message) { }
    }

    // One connection per open database. A transaction belongs to the thread that began it; other threads
    // wait for its end, as on Android. Other connections to the file wait up to 30 s for its lock.
    public sealed class SQLiteDatabase : Java.Lang.Object
    {
        public interface ICursorFactory { }

        readonly object gate = new object();
        readonly Stack<bool> marked = new Stack<bool>();
        SqliteConnection connection;
        Thread owner;
        bool childFailed;

        internal SQLiteDatabase(string path)
        {
            Path = path;
            connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
            try { connection.Open(); }
            catch (SqliteException e) { throw new SQLiteException(e.Message + ": " + path); }
            raw.sqlite3_busy_timeout(connection.Handle, 30000);
        }

        public string Path { get; }
        public bool IsOpen => connection != null;

        public int Version
        {
            get => (int)(long)Run("PRAGMA user_version", null).rows[0][0];
            set => Run("PRAGMA user_version = " + value, null);
        }

        public void ExecSQL(string sql) => Run(sql, null);

        public void ExecSQL(string sql, Java.Lang.Object[] bindArgs)
        {
            if (bindArgs == null) throw new ArgumentException("Empty bindArgs");
            Run(sql, bindArgs.Select(a => a == null ? null : a.Instance ?? a.ToString()).ToArray());
        }

        public ICursor RawQuery(string sql, string[] selectionArgs)
        {
            int nullAt = Array.IndexOf(selectionArgs ?? new string[0], null);
            if (nullAt >= 0) throw new ArgumentException($"the bind value at index {nullAt + 1} is null");
            // Every row is stepped and held in memory before the cursor is returned, while
            // Android's cursor only fetches rows when it first fills its window.
            var (columns, rows) = Run(sql, selectionArgs);
            return new SQLiteCursor(columns, rows);
        }

        /// <summary>
        /// A HAVING clause without GROUP BY is passed on to SQLite here, whereas Android's query
        /// builder throws IllegalArgumentException for it before running anything.
        /// </summary>
        public ICursor Query(string table, string[] columns, string selection, string[] selectionArgs, string groupBy, string having, string orderBy) =>
            RawQuery("SELECT " + (columns == null ? "*" : string.Join(", ", columns)) + " FROM " + table + Clause(" WHERE ", selection)
                + Clause(" GROUP BY ", groupBy) + Clause(" HAVING ", having) + Clause(" ORDER BY ", orderBy), selectionArgs);

        static string Clause(string keyword, string text) => string.IsNullOrEmpty(text) ? "" : keyword + text;

        // Insert and Replace report a failed statement as -1, as Android does.
        public long Insert(string table, string nullColumnHack, ContentValues values) => InsertOrMinusOne("INSERT", table, nullColumnHack, values);
        public long Replace(string table, string nullColumnHack, ContentValues values) => InsertOrMinusOne("INSERT OR REPLACE", table, nullColumnHack, values);

        long InsertOrMinusOne(string verb, string table, string nullColumnHack, ContentValues values)
        {
            string sql = values.Keys.Count > 0
                ? $"{verb} INTO {table}({string.Join(",", values.Keys)}) VALUES ({string.Join(",", values.Keys.Select(k => "?"))})"
                : $"{verb} INTO {table}({nullColumnHack}) VALUES (NULL)";
            lock (gate)
            {
                try { Run(sql, values.Values); }
                catch (SQLiteException) { return -1; }
                return raw.sqlite3_changes(connection.Handle) > 0 ? raw.sqlite3_last_insert_rowid(connection.Handle) : -1;
            }
        }

        public int Update(string table, ContentValues values, string whereClause, string[] whereArgs)
        {
            if (values.Keys.Count == 0) throw new ArgumentException("Empty values");
            string sql = $"UPDATE {table} SET {string.Join(",", values.Keys.Select(k => k + "=?"))}" + Clause(" WHERE ", whereClause);
            lock (gate)
            {
                Run(sql, values.Values.Concat(whereArgs ?? new string[0]).ToArray());
                return raw.sqlite3_changes(connection.Handle);
            }
        }

        // Nested transactions as on Android: only the outermost one commits, and only if every level was marked successful.
        public void BeginTransaction()
        {
            Monitor.Enter(gate);
            try
            {
                if (marked.Count > 0 && marked.Peek()) throw MarkedSuccessful();
                if (marked.Count == 0) { Run("BEGIN EXCLUSIVE;", null); owner = Thread.CurrentThread; childFailed = false; }
                marked.Push(false);
            }
            catch { Monitor.Exit(gate); throw; }
        }

        /// <summary>
        /// This stub throws InvalidOperationException for misuse and ArgumentException for bad
        /// arguments, where Xamarin.Android raises Java.Lang.IllegalStateException and
        /// Java.Lang.IllegalArgumentException.
        /// </summary>
        public void SetTransactionSuccessful()
        {
            if (owner != Thread.CurrentThread) throw NoTransaction();
            if (marked.Pop()) { marked.Push(true); throw MarkedSuccessful(); }
            marked.Push(true);
        }

        public void EndTransaction()
        {
            if (owner != Thread.CurrentThread) throw NoTransaction();
            try
            {
                bool successful = marked.Pop() && !childFailed;
                if (marked.Count > 0) childFailed |= !successful;
                else { owner = null; Run(successful ? "COMMIT;" : "ROLLBACK;", null); }
            }
            finally { Monitor.Exit(gate); }
        }

        static Exception NoTransaction() => new InvalidOperationException("Cannot perform this operation because there is no current transaction.");
        static Exception MarkedSuccessful() => new InvalidOperationException("Cannot perform this operation because the transaction has already been marked successful.  The only thing you can do now is call endTransaction().");

        // Write-ahead logging is never enabled here, so the file stays a single copyable file.
        public void DisableWriteAheadLogging() { }

        public void Close()
        {
            lock (gate)
            {
                if (owner == Thread.CurrentThread)
                {
                    for (; marked.Count > 0; marked.Pop()) Monitor.Exit(gate);
                    owner = null;
                }
                connection?.Dispose();
                connection = null;
            }
        }

        // Prepares the first statement of sql (as Android does), binds the arguments by position, steps through all rows.
        (string[] columns, List<object[]> rows) Run(string sql, object[] args)
        {
            lock (gate)
            {
                if (connection == null) throw new InvalidOperationException("attempt to re-open an already-closed object: SQLiteDatabase: " + Path);
                sqlite3 db = connection.Handle;
                Check(db, raw.sqlite3_prepare_v2(db, sql, out sqlite3_stmt statement), sql);
                using (statement)
                {
                    int expected = raw.sqlite3_bind_parameter_count(statement);
                    if (args != null && args.Length > expected)
                        throw new ArgumentException($"Too many bind arguments.  {args.Length} arguments were provided but the statement needs {expected} arguments.");
                    for (int i = 0; i < (args?.Length ?? 0); i++)
                        Check(db, args[i] switch
                        {
                            null => raw.sqlite3_bind_null(statement, i + 1),
                            string s => raw.sqlite3_bind_text(statement, i + 1, s),
                            bool b => raw.sqlite3_bind_int64(statement, i + 1, b ? 1 : 0),
                            float or double => raw.sqlite3_bind_double(statement, i + 1, Convert.ToDouble(args[i])),
                            sbyte or short or int or long => raw.sqlite3_bind_int64(statement, i + 1, Convert.ToInt64(args[i])),
                            byte[] bytes => raw.sqlite3_bind_blob(statement, i + 1, bytes),
                            var other => raw.sqlite3_bind_text(statement, i + 1, other.ToString()),
                        }, sql);
                    var columns = Enumerable.Range(0, raw.sqlite3_column_count(statement))
                        .Select(i => raw.sqlite3_column_name(statement, i).utf8_to_string()).ToArray();
                    var rows = new List<object[]>();
                    int rc;
                    while ((rc = raw.sqlite3_step(statement)) == raw.SQLITE_ROW)
                        rows.Add(Enumerable.Range(0, columns.Length).Select(i => ColumnValue(statement, i)).ToArray());
                    if (rc != raw.SQLITE_DONE) Check(db, rc, sql);
                    return (columns, rows);
                }
            }
        }

        static object ColumnValue(sqlite3_stmt statement, int i) => raw.sqlite3_column_type(statement, i) switch
        {
            raw.SQLITE_INTEGER => raw.sqlite3_column_int64(statement, i),
            raw.SQLITE_FLOAT => raw.sqlite3_column_double(statement, i),
            raw.SQLITE_TEXT => raw.sqlite3_column_text(statement, i).utf8_to_string(),
            raw.SQLITE_BLOB => raw.sqlite3_column_blob(statement, i).ToArray(),
            _ => null,
        };

        static void Check(sqlite3 db, int rc, string sql)
        {
            if (rc != raw.SQLITE_OK)
                throw new SQLiteException($"{raw.sqlite3_errmsg(db).utf8_to_string()} (code {rc}), while compiling: {sql}");
        }
    }
}
