/*
 * Finds the repository root and the built programs from the tests' own output folder, and starts
 * programs under Mono with input and output redirected.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Watcher.Tests
{
    static class Programs
    {
        // The tests run from tests/Watcher.Tests/bin/<Configuration>/net48/.
        static readonly DirectoryInfo Bin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        /// <summary>
        /// Five levels up from net48: &lt;Configuration&gt;, bin, Watcher.Tests, tests, then the
        /// root.
        /// </summary>
        public static readonly string Root = Bin.Parent.Parent.Parent.Parent.Parent.FullName;

        public static string Exe(string project)
        {
            // The configuration comes from the tests' own path, so a Debug test run starts Debug
            // builds.
            return Path.Combine(Root, "src", project, "bin", Bin.Parent.Name, "net48", project + ".exe");
        }

        /// <summary>Starts a program as the README does, under Mono with MONO_IOMAP=all.</summary>
        public static ProcessStartInfo Info(string file, string arguments, string workingDirectory)
        {
            var info = new ProcessStartInfo(file, arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = workingDirectory,
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return info;
        }
    }
}
