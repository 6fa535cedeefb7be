// Envelopes of the API's requests and answers (JSON, default property names).
using System;
using System.Collections.Generic;

namespace JRetailCommon.Models.API
{
    /// <summary>
    /// Items has no initializer here, so it is null until set, while the collection classes below
    /// start with empty containers.
    /// </summary>
    public class ApiJsonContainer<T>
    {
        public DeviceData DeviceData { get; set; }
        public List<T> Items { get; set; }
        public DateTime Timestamp { get; set; }
    }

    public class ApiJsonCollection<T>
    {
        /// <summary>
        /// Length is stored apart from Items; nothing here keeps it equal to Items.Count.
        /// </summary>
        public int Length { get; set; }
        public List<T> Items { get; set; } = new List<T>();
    }

    public class ApiMessagesList
    {
        public List<string> Items { get; set; } = new List<string>();
    }

    public class ApiSettingCollection
    {
        public int Length { get; set; }
        public Dictionary<string, string> Settings { get; set; } = new Dictionary<string, string>();
    }
}
