/*
 * Starts Watcher.exe under faketime at 10:47:08 today, lets the clock run past 10:47:10 for six
 * seconds, then sends Enter and expects an exit and exactly one greeting.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Watcher.Tests
{
    public class WatcherTests
    {
        [Fact]
        public void GreetsOnceAt104710AndEndsOnEnter()
        {
            var watcher = Process.Start(Programs.Info("faketime", $"\"{DateTime.Now:yyyy-MM-dd} 10:47:08\" mono \"{Programs.Exe("Watcher")}\"", Programs.Root));
            Thread.Sleep(6000);
            watcher.StandardInput.WriteLine();
            Assert.True(watcher.WaitForExit(10000));
            Assert.Single(Regex.Matches(watcher.StandardOutput.ReadToEnd(), "Hello World!!!"));
        }
    }
}
