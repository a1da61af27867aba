// Stand-in for the outside manufacturing utilities (Agilent.Apa.MfgTools.MfgUtils): console
// logging by verbosity, error logging and sleep. Only the members the drivers call are here.
using System;
using System.Threading;

namespace Agilent.Apa.MfgTools.MfgUtils
{
    public enum LogVerbosityEnum
    {
        ErrorOnly,
        Normal,
        Log
    }

    public static class LoggingUtils
    {
        /// <summary>
        /// Texts at this level or a lower one are written; the others are dropped.
        /// </summary>
        public static LogVerbosityEnum Verbosity { get; set; } = LogVerbosityEnum.Normal;

        public static void WriteTextBasedOnVerbosity(LogVerbosityEnum level, string text)
        {
            if (level <= Verbosity)
                Console.WriteLine(text);
        }

        /// <summary>
        /// The seconds are how long the step is expected to take; they are shown with the text.
        /// </summary>
        public static void WriteTextBasedOnVerbosity(LogVerbosityEnum level, string text, int expectedSeconds)
        {
            WriteTextBasedOnVerbosity(level, string.Format("{0} (about {1} s)", text, expectedSeconds));
        }

        public static void logErrorMessage(string source, string message)
        {
            Console.Error.WriteLine("{0}: {1}", source, message);
        }
    }

    public static class MiscUtils
    {
        public static void sleep(int ms)
        {
            Thread.Sleep(ms);
        }
    }
}
