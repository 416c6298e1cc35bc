// Stand-in for the unserved package Ixdalin.Ace.Hosting (namespace .Constants): only the members that src/ uses.
using System;
using System.IO;

namespace Ixdalin.Ace.Hosting.Constants
{
    public static class PathConstants
    {
        /// <summary>Folder for log files: "logs" under the application's base directory.</summary>
        public static string LogPath { get; } = Path.Combine(AppContext.BaseDirectory, "logs");
    }
}
