using System;
using System.IO;

namespace GarriVel.Reporter
{
    public enum LogLevel
    {
        Info,
        Fail
    }

    /// <summary>
    /// Writes the application's log. Nothing is written until EnableLog; then each line goes to
    /// the file "&lt;application name&gt;.log" in the temporary folder. Safe to call from any thread.
    /// </summary>
    public class LogManager
    {
        private static readonly object LogLock = new object();
        private static string m_LogFileName = null;
        private static bool m_LogEnabled = false;
        private static int m_IndentLevel = 0;

        /// <summary>
        /// Names the log file after the application.
        /// </summary>
        public static void Initialize(string applicationName)
        {
            m_LogFileName = Path.Combine(Path.GetTempPath(), applicationName + ".log");
        }

        /// <summary>
        /// Starts writing; without Initialize there is no file to write to.
        /// </summary>
        public static void EnableLog()
        {
            m_LogEnabled = m_LogFileName != null;
        }

        public static void Log(LogLevel level, string source, string message)
        {
            if (!m_LogEnabled)
                return;

            lock (LogLock)
            {
                string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1,-4} {2}{3}: {4}", DateTime.Now, level, new string(' ', 2 * m_IndentLevel), source, message);
                // Shared, so that a reader of the log never makes logging fail.
                using (StreamWriter writer = new StreamWriter(new FileStream(m_LogFileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)))
                    writer.WriteLine(line);
            }
        }

        public static void LogException(Exception ex)
        {
            Log(LogLevel.Fail, "Exception", ex.ToString());
        }

        public static void Indent()
        {
            lock (LogLock)
                m_IndentLevel++;
        }

        public static void Unindent()
        {
            lock (LogLock)
                if (m_IndentLevel > 0)
                    m_IndentLevel--;
        }
    }
}
