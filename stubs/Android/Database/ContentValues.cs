// Stand-in of the Android host: Android.Content.ContentValues (column values for SQLiteDatabase).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Android.Content
{
    public sealed class ContentValues : Java.Lang.Object
    {
        /// <summary>
        /// Keeps keys in insertion order, which ToString follows; Android's ContentValues promises
        /// no order.
        /// </summary>
        readonly OrderedDictionary<string, object> values = new OrderedDictionary<string, object>();

        public ContentValues() { }
        public ContentValues(int size) { }

        internal ICollection<string> Keys => values.Keys;
        internal object[] Values => values.Values.ToArray();

        public void Put(string key, string value) => values[key] = value;
        public void Put(string key, int value) => values[key] = value;
        public void Put(string key, long value) => values[key] = value;
        public void Put(string key, float value) => values[key] = value;
        public void Put(string key, double value) => values[key] = value;
        public void PutNull(string key) => values[key] = null;

        public override string ToString() =>
            string.Join(" ", values.Select(v => v.Key + "=" + (v.Value == null ? "null" : Convert.ToString(v.Value, CultureInfo.InvariantCulture))));
    }
}
