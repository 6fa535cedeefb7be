/*
 * Holds a process-wide, settable license directory and path separator, defaulting to the
 * application's base directory and the platform's separator.
 */
using System;

namespace MelviNex.Models
{
    public static class ConfigDirectory
    {
        public static string _LicenseDirectory { get; set; } = AppDomain.CurrentDomain.BaseDirectory;
        public static string _PathSeparate { get; set; } = System.IO.Path.DirectorySeparatorChar.ToString();
    }
}
