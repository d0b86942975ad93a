/*
 * Appends tab-separated trace lines to one log file, gated by a registration count. Writing
 * happens only while the count is above zero, so each RegisterTraceProvider call should be matched
 * by an UnregisterTraceProvider. A single lock guards both the count and the file, so concurrent
 * writers in a process do not interleave lines.
 */
using System;
using System.IO;

namespace BririMex.BrilaTo
{
    /// <summary>
    /// Writes trace entries, one line each, to BrilaTo.log in the folder that the BRILATO_LOG_FOLDER
    /// setting (an environment variable) names, or in the temp folder. Entries are written only while
    /// the provider is registered.
    /// </summary>
    public static class TraceProvider
    {
        public enum TraceSeverity : uint
        {
            CriticalEvent = 1,
            Exception = 4,
            InformationEvent = 20,
            Medium = 50,
            Verbose = 100
        }

        private static readonly object sync = new object();
        private static int registrations = 0;

        public static string LogFile
        {
            get { return Path.Combine(Environment.GetEnvironmentVariable("BRILATO_LOG_FOLDER") ?? Path.GetTempPath(), "BrilaTo.log"); }
        }

        public static void RegisterTraceProvider()
        {
            lock (sync)
            {
                registrations++;
            }
        }

        public static void UnregisterTraceProvider()
        {
            lock (sync)
            {
                // Extra unregister calls leave the count at zero instead of making it negative.
                if (registrations > 0)
                {
                    registrations--;
                }
            }
        }

        public static void WriteTrace(uint tag, TraceSeverity level, Guid correlationGuid, string exeName, string productName, string category, string message)
        {
            lock (sync)
            {
                if (registrations == 0)
                {
                    return;
                }
                // The folder is created on each write if it is missing, so an absent log folder
                // does not make the append fail.
                Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                // Line breaks in the message become spaces, so each entry stays on one line. The
                // severity is printed by name, such as Exception.
                File.AppendAllText(LogFile, string.Format("{0:yyyy-MM-dd HH:mm:ss}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}{8}",
                    DateTime.Now, exeName, productName, category, level, tag, correlationGuid,
                    message.Replace("\r", " ").Replace("\n", " "), Environment.NewLine));
            }
        }
    }
}
