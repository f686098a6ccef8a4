using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// The device stand-in, the registry and the named events are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlienLights.Tests
{
    /// <summary>
    /// Starts the suite's programs from bin/, where the tests run too.
    /// </summary>
    static class TestHelpers
    {
        public static string BinFolder
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// Reads a log that a program may be writing at the same time.
        /// </summary>
        public static string ReadLog(string file)
        {
            using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Runs a program of bin/ under Mono and returns what it printed.
        /// </summary>
        public static string Run(string program, string arguments, int timeoutMs = 60000)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(BinFolder, program) + "\" " + arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.WorkingDirectory = BinFolder;
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(timeoutMs), program + " did not end");
                return output;
            }
        }
    }
}
