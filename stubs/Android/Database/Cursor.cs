// Stand-in of the Android host: Android.Database.ICursor over rows read in full from SQLite, with Android's conversions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using System.Text.RegularExpressions;

namespace Android.Database
{
    /// <summary>
    /// Declares only some of Android's ICursor members; GetLong and GetDouble exist on SQLiteCursor
    /// below but cannot be reached through this interface.
    /// </summary>
    public interface ICursor
    {
        int Count { get; }
        int ColumnCount { get; }
        bool IsLast { get; }
        bool MoveToFirst();
        bool MoveToNext();
        int GetColumnIndex(string columnName);
        bool IsNull(int columnIndex);
        string GetString(int columnIndex);
        int GetInt(int columnIndex);
        float GetFloat(int columnIndex);
        void Close();
    }
}

namespace Android.Database.Sqlite
{
    // The rows are fetched at once (Android fills a window of rows); values are long, double, string, byte[] or null.
    sealed class SQLiteCursor : ICursor
    {
        readonly string[] columns;
        readonly List<object[]> rows;
        int position = -1;
        bool closed;

        internal SQLiteCursor(string[] columns, List<object[]> rows) { this.columns = columns; this.rows = rows; }

        public int Count => rows.Count;
        public int ColumnCount => columns.Length;
        public bool IsLast => rows.Count != 0 && position == rows.Count - 1;
        public bool MoveToFirst() => MoveToPosition(0);
        public bool MoveToNext() => MoveToPosition(position + 1);
        public void Close() => closed = true;

        bool MoveToPosition(int p)
        {
            position = Math.Min(p, rows.Count);
            return position < rows.Count;
        }

        public int GetColumnIndex(string columnName)
        {
            // A table prefix such as "t.Name" is cut off silently; Android's SQLiteCursor cuts it
            // too but logs an error.
            string name = columnName.Substring(columnName.LastIndexOf('.') + 1);
            return Array.FindIndex(columns, c => string.Equals(c, name, StringComparison.OrdinalIgnoreCase));
        }

        object Value(int column)
        {
            if (closed) throw new InvalidOperationException("Attempting to access a closed CursorWindow.");
            if (position < 0 || position >= rows.Count)
                throw new IndexOutOfRangeException($"Index {position} requested, with a size of {rows.Count}");
            return rows[position][column];
        }

        public bool IsNull(int columnIndex) => Value(columnIndex) == null;

        public string GetString(int columnIndex) => Value(columnIndex) switch
        {
            null => null,
            double d => d.ToString("G6", CultureInfo.InvariantCulture).Replace('E', 'e'),   // C's "%g"
            byte[] => throw new SQLiteException("Unable to convert BLOB to string"),
            var v => Convert.ToString(v, CultureInfo.InvariantCulture),
        };

        public int GetInt(int columnIndex) => unchecked((int)GetLong(columnIndex));

        public long GetLong(int columnIndex) => Value(columnIndex) switch
        {
            null => 0,
            long l => l,
            double d => (long)d,
            string s => StrToLong(s),
            _ => throw new SQLiteException("Unable to convert BLOB to long"),
        };

        public float GetFloat(int columnIndex) => (float)GetDouble(columnIndex);

        public double GetDouble(int columnIndex) => Value(columnIndex) switch
        {
            null => 0,
            long l => l,
            double d => d,
            string s => Regex.Match(s, @"^\s*[+-]?(\d+\.?\d*|\.\d+)([eE][+-]?\d+)?") is { Success: true } m
                ? double.Parse(m.Value, NumberStyles.Float, CultureInfo.InvariantCulture) : 0,
            _ => throw new SQLiteException("Unable to convert BLOB to double"),
        };

        // C's strtoll(s, NULL, 0): leading blanks, a sign, then hex (0x), octal (0) or decimal digits.
        static long StrToLong(string s)
        {
            var m = Regex.Match(s, @"^\s*([+-]?)(?:0[xX]([0-9a-fA-F]+)|(0[0-7]*)|([1-9][0-9]*))");
            if (!m.Success) return 0;
            var (digits, radix) = m.Groups[2].Success ? (m.Groups[2].Value, 16) : m.Groups[3].Success ? (m.Groups[3].Value, 8) : (m.Groups[4].Value, 10);
            BigInteger v = 0;
            foreach (char c in digits) v = v * radix + Convert.ToInt32(c.ToString(), 16);
            return (long)BigInteger.Clamp(m.Groups[1].Value == "-" ? -v : v, long.MinValue, long.MaxValue);
        }
    }
}
