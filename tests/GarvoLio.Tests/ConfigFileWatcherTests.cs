using System;
using System.IO;
using System.Windows.Threading;
using MbusOpcServerInterface.Helpers;
using Xunit;

namespace GarvoLio.Tests
{
    public class ConfigFileWatcherTests
    {
        // Runs the dispatcher, so the watcher's timer ticks, for the given time.
        private static void RunTicks(double seconds)
        {
            var frame = new DispatcherFrame();
            var stop = new DispatcherTimer { Interval = TimeSpan.FromSeconds(seconds) };
            stop.Tick += (s, e) => { stop.Stop(); frame.Continue = false; };
            stop.Start();
            Dispatcher.PushFrame(frame);
        }

        // Another program changes the file and holds it over several ticks, shared or
        // exclusively, then lets it go: the change is reported once.
        [Theory]
        [InlineData(FileShare.Read)]
        [InlineData(FileShare.None)]
        public void AChangeByAnotherProgramIsReportedOnce(FileShare share)
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "[root];a");
            int reported = 0;
            using (var watcher = new ConfigFileWatcher())
            {
                watcher.FileModified += (s, e) => reported++;
                watcher.WatchFile(path);
                using (var other = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, share))
                {
                    other.WriteByte((byte)'b');
                    other.Flush();
                    RunTicks(3.5);
                }
                RunTicks(2.5);
            }
            File.Delete(path);
            Assert.Equal(1, reported);
        }
    }
}
