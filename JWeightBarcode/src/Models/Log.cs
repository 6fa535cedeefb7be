/*
 * Mutable log entry implementing ILog, with constructors that set its type and optionally its
 * title and description.
 */
using JWeightBarcode.IJLog;
using System;

namespace JWeightBarcode.Models
{
    public class Log : ILog
    {

        public int Id { get; set; }

        public string Code { get; set; }
        /// <summary>
        /// Defaults to the running application domain's friendly name; only the constructor that
        /// takes a title replaces it.
        /// </summary>
        public string Title { get; set; } = AppDomain.CurrentDomain.FriendlyName;
        public string Description { get; set; }
        public string Details { get; set; }

        public string User { get; set; }

        public LogType LogType { get; set; }
        public string FileName { get; set; }

        /// <summary>
        /// Leaves LogType at its default value, LogType.NULL.
        /// </summary>
        public Log() { }

        public Log(LogType logType)
        {
            this.LogType = logType;
        }


        public Log(string title, string description, LogType logType = LogType.INFO)
        {
            this.LogType = logType;
            this.Title = title;
            this.Description = description;
        }

        public Log(string description, LogType logType = LogType.INFO)
        {
            this.LogType = logType;
            this.Description = description;
        }


    }
}
