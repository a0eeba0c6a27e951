/*
 * Runs FileWatcher.exe under Mono in a fresh temporary working directory, where the LogServer
 * library writes LogServer.log, and checks the exit, the output and that log. Each test starts one
 * program into process, and Dispose kills it if it is still running and then deletes the directory
 * along with the watched folder. Watch starts the program and waits for the log to report the
 * watched path before a test writes any file into watched.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Watcher.Tests
{
    public class FileWatcherTests : IDisposable
    {
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        readonly string watched;
        readonly string exe = Programs.Exe("FileWatcher");
        Process process;

        public FileWatcherTests()
        {
            watched = Directory.CreateDirectory(Path.Combine(dir, "watched")).FullName;
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            Directory.Delete(dir, true);
        }

        // The LogServer stand-in writes to the working directory.
        string Log => File.ReadAllText(Path.Combine(dir, "LogServer.log"));

        ProcessStartInfo Info(string arguments)
        {
            var info = Programs.Info("mono", $"\"{exe}\" {arguments}", dir);
            // LD_LIBRARY_PATH lets the dynamic loader find the native LogServer library beside the
            // exe; LoadsLogServerFromBenchmarkDirBin removes it to force the other lookup.
            info.EnvironmentVariables["LD_LIBRARY_PATH"] = Path.GetDirectoryName(exe);
            return info;
        }

        void Watch(string arguments)
        {
            process = Process.Start(Info(arguments));
            // Polls every 100 ms for about 10 seconds at most, testing for the file first because
            // Log throws while the file is missing; if the line never appears, the loop just ends.
            for (int i = 0; i < 100 && !(File.Exists(Path.Combine(dir, "LogServer.log")) && Log.Contains("Watcher Path:")); i++)
                Thread.Sleep(100);
            Thread.Sleep(1000);
        }

        void Write(string name, string text)
        {
            File.WriteAllText(Path.Combine(watched, name), text);
        }

        [Theory]
        [InlineData("out.txt 0", "out.txt", "out.txt", "Should exit")] // an empty file does not end the wait, data does
        [InlineData("out.txt zero", "out.txt", "out.txt", "Unable to parse 'zero'")] // then watched as a file
        [InlineData("csv 1", "a.CSV", "b.csv", "Watch type: extension")] // the extension is case sensitive
        public void ExitsOnceTheAwaitedFileIsWritten(string arguments, string ignored, string awaited, string logged)
        {
            Watch($"\"{watched}\" {arguments}");
            Write(ignored, "");
            Assert.False(process.WaitForExit(1500));
            Write(awaited, "done");
            Assert.True(process.WaitForExit(10000));
            Assert.Equal(0, process.ExitCode);
            Assert.Contains("Connect", Log);
            Assert.Contains(logged, Log);
            Assert.Contains("disconnected", Log); // the native Disconnect runs before the exit
        }

        [Theory]
        [InlineData("", "Usage: FileWatcher.exe <directory> <filename/extension>", false)]
        [InlineData("/no/such/folder out.txt 0", "Directory entered is not a valid directory", true)]
        [InlineData("{0} \"\" 0", "for file or ext to watch", true)]
        [InlineData("{0} out.txt \"\"", "type (file or ext) to watch", true)]
        [InlineData("{0} out.txt 2", "file(0) or Ext(1)", true)]
        public void EndsOnBadArguments(string arguments, string message, bool disconnects)
        {
            // {0} becomes the quoted watched path, and a bare "" reaches the program as an empty
            // argument.
            process = Process.Start(Info(string.Format(arguments, $"\"{watched}\"")));
            Assert.True(process.WaitForExit(10000));
            Assert.Contains(message, process.StandardOutput.ReadToEnd());
            Assert.Contains(message, Log);
            // Only the usage case, with no arguments, is expected to end without Disconnect in the
            // log.
            Assert.Equal(disconnects, Log.Contains("Disconnect"));
        }

        [Fact]
        public void LoadsLogServerFromBenchmarkDirBin()
        {
            // With LD_LIBRARY_PATH gone, the program has to find LogServer.dll under
            // BENCHMARK_DIR/bin; running with no arguments is enough, since that run is still
            // expected to log Connect.
            Directory.CreateDirectory(Path.Combine(dir, "bin"));
            File.Copy(Path.Combine(Path.GetDirectoryName(exe), "LogServer.dll"), Path.Combine(dir, "bin", "LogServer.dll"));
            var info = Info("");
            info.EnvironmentVariables.Remove("LD_LIBRARY_PATH");
            info.EnvironmentVariables["BENCHMARK_DIR"] = dir;
            process = Process.Start(info);
            Assert.True(process.WaitForExit(10000));
            Assert.Contains("Connect", Log);
        }
    }
}
