using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Launcher.Models;
using Launcher.Services;
using LauncherHost;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Launcher.Tests
{
    /// <summary>
    /// Runs view models as the platform head would: the Forms platform stand-in, the project's
    /// settings store in a temporary application-data folder, and a main-thread queue to drain.
    /// </summary>
    internal static class TestHost
    {
        public static FormsPlatform Platform => FormsPlatform.Init();

        public static string NewFolder()
        {
            return Directory.CreateTempSubdirectory("launcher-test").FullName;
        }

        public static void UseSettings(SettingsModel model)
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", NewFolder());
            Platform.RunPending();
            DependencyService.Register<ISettings, SettingsStore>();
            DependencyService.Get<ISettings>().Save(model);
        }

        /// <summary>
        /// Drains the main-thread queue until the condition holds, failing after the timeout.
        /// </summary>
        public static void Until(Func<bool> condition, int seconds = 60)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
                Platform.RunPending(TimeSpan.FromMilliseconds(20));
            }
        }

        public static void WriteFile(string folder, string name, int size, int seed)
        {
            var path = Path.Combine(folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var data = new byte[size];
            new Random(seed).NextBytes(data);
            File.WriteAllBytes(path, data);
        }
    }
}
