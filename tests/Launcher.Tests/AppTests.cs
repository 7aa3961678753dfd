/*
 * Checks the app's main page and its settings screen by building App with stubbed head services
 * and working the controls as a user would. Settings are saved to a fresh store first. Controls
 * are found by type and position in a logical-tree walk, and queued main-thread work is run after
 * each action before anything is asserted. The last test serves a launcher patch locally and
 * checks that starting the app downloads it into updateTemp and asks the head to restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Launcher.Models;
using Launcher.Services;
using Launcher.Views;
using PatchHost;
using Xamarin.Forms;
using Xunit;

namespace Launcher.Tests
{
    public class AppTests
    {
        /// <summary>
        /// One object answers for all three head services and counts how often a question, a
        /// restart or an update restart was requested.
        /// </summary>
        private class Head : IDialogPopUp, IRestartApp, IManageProcesses
        {
            public int Asked, Restarts, UpdateRestarts;
            public void MessageBoxOkay(string message, string title) { }
            /// <summary>
            /// Counts the question, then answers yes, since the incremented count is positive.
            /// </summary>
            public bool MessageBoxYesNo(string message, string title) => ++Asked > 0;
            public void RestartApp() => Restarts++;
            public void UpdateRestart() => UpdateRestarts++;
            public bool LaunchProcess(string fileName, string args, string workingDirectory) => false;
            public bool IsAlreadyRunning() => false;
            public bool IsAlreadyRunning(string exeName) => false;
        }

        private readonly Head _head = new Head();

        private App StartApp(SettingsModel settings)
        {
            TestHost.UseSettings(settings);
            DependencyService.RegisterSingleton<IDialogPopUp>(_head);
            DependencyService.RegisterSingleton<IRestartApp>(_head);
            DependencyService.RegisterSingleton<IManageProcesses>(_head);
            return new App();
        }

        /// <summary>
        /// Depth-first, pre-order walk: an element comes before its logical children, and the
        /// children keep their own order, which fixes the indices Find uses.
        /// </summary>
        private static IEnumerable<Element> Tree(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Tree));

        /// <summary>
        /// The index counts matches of T in walk order, so Find&lt;CheckBox&gt;(view, 5) is the
        /// sixth checkbox in the settings layout; reordering the view changes which control a test
        /// touches.
        /// </summary>
        private static T Find<T>(Element root, int index = 0) => Tree(root).OfType<T>().ElementAt(index);

        private SettingsView StartSettings(SettingsModel settings)
        {
            var view = Find<SettingsView>(StartApp(settings).MainPage);
            // Runs the work the settings view queued while loading, so its controls show the saved
            // values before a test reads them.
            TestHost.Platform.RunPending();
            return view;
        }

        private static void Press(Element view, string text)
        {
            ((IButtonController)Tree(view).OfType<Button>().Single(b => b.Text == text)).SendClicked();
            // Lets the click's queued work, such as saving, finish before the caller checks
            // results; Single throws unless exactly one button has this text.
            TestHost.Platform.RunPending();
        }

        [Fact]
        public void MainPageHoldsEveryScreen()
        {
            var page = StartApp(new SettingsModel()).MainPage;

            foreach (var screen in new[] { typeof(NewsPage), typeof(NavigationView), typeof(MiniAccountView), typeof(UpdateGameView), typeof(VideoView), typeof(SettingsView) })
                Assert.Contains(Tree(page), element => element.GetType() == screen);
        }

        [Theory]
        [InlineData("missing", "Error: Path does not exist.")]
        [InlineData("launcher", "Error: Path cannot be the root folder of the Launcher.")]
        [InlineData("game", "")]
        public void FolderEntryIsChecked(string folder, string error)
        {
            var view = StartSettings(new SettingsModel());
            // 'launcher' points at the folder the tests run from, which the screen treats as the
            // launcher's root; the other cases use a path inside a new temporary folder, created
            // only for 'game'.
            var path = folder == "launcher" ? AppContext.BaseDirectory : Path.Combine(TestHost.NewFolder(), folder);
            if (folder == "game")
                Directory.CreateDirectory(path);

            var entry = Find<Entry>(view);
            entry.Text = path;
            // Raises Completed as pressing Enter would, then drains the queued check.
            entry.SendCompleted();
            TestHost.Platform.RunPending();

            // The second label holds the folder error, and it is empty for a valid folder.
            Assert.Equal(error, Find<Label>(view, 1).Text);
        }

        [Fact]
        public void PickedResolutionAndOptionsAreSavedAndShownAfterReload()
        {
            var view = StartSettings(new SettingsModel { Resolution = 1920 });

            // With 1920 saved, index 2 is picked and saved as 1366, which the reloaded screen
            // shows again.
            Find<Picker>(view).SelectedIndex = 2;
            Find<CheckBox>(view, 1).IsChecked = true;
            Press(view, "Save");

            var saved = new SettingsStore().Load();
            Assert.Equal((1366, true), (saved.Resolution, saved.Fullscreen));
            var reloaded = StartSettings(saved);
            Assert.Equal(1366, Find<Picker>(reloaded).SelectedItem);
            Assert.True(Find<CheckBox>(reloaded, 1).IsChecked);
            // Asked stays 0 because the login method was not changed, so Save asks nothing about
            // restarting.
            Assert.Equal(0, _head.Asked);
        }

        [Fact]
        public void ManualResolutionThatIsNotANumberFallsBackTo1024()
        {
            var view = StartSettings(new SettingsModel { Resolution = 1920 });

            // Ticking the first checkbox switches to manual entry; 'wide' cannot be parsed, so
            // Save stores 1024, unticks it and shows 1024 in the picker.
            Find<CheckBox>(view).IsChecked = true;
            Find<Entry>(view, 1).Text = "wide";
            Press(view, "Save");

            Assert.Equal(1024, new SettingsStore().Load().Resolution);
            Assert.False(Find<CheckBox>(view).IsChecked);
            Assert.Equal(1024, Find<Picker>(view).SelectedItem);
        }

        [Fact]
        public void SavedManualResolutionIsShownAndKeptBySave()
        {
            // A saved 1440 appears in the manual entry, and Save stores it unchanged.
            var view = StartSettings(new SettingsModel { Resolution = 1440 });

            Press(view, "Save");

            Assert.Equal("1440", Find<Entry>(view, 1).Text);
            Assert.Equal(1440, new SettingsStore().Load().Resolution);
        }

        [Fact]
        public void DiscardRestoresTheSavedSettings()
        {
            var view = StartSettings(new SettingsModel { Resolution = 1920, Borderless = true });

            // Changes Borderless and the resolution without saving; Discard must bring both back
            // to what the store holds.
            Find<CheckBox>(view, 2).IsChecked = false;
            Find<Picker>(view).SelectedIndex = 3;
            Press(view, "Discard");

            Assert.True(Find<CheckBox>(view, 2).IsChecked);
            Assert.Equal(1920, Find<Picker>(view).SelectedItem);
        }

        [Fact]
        public void ChangedLoginMethodAsksToRestartAndRestartsOnYes()
        {
            var view = StartSettings(new SettingsModel { Resolution = 1920 });

            // The sixth checkbox is the login method; changing it makes Save ask once, and the yes
            // answer restarts once.
            Find<CheckBox>(view, 5).IsChecked = true;
            Press(view, "Save");

            Assert.True(new SettingsStore().Load().UseNewLoginMethod);
            Assert.Equal((1, 1), (_head.Asked, _head.Restarts));
        }

        [Fact]
        public void StartChecksForALauncherUpdateAndRestartsIntoIt()
        {
            var launcherFiles = TestHost.NewFolder();
            TestHost.WriteFile(launcherFiles, "Launcher.dll", 2000, 3);
            var source = LauncherConfig.Load().LauncherPatchSource;
            // Uses the port and patch-list name of the configured launcher patch source, so the
            // app's start-up check reaches this server.
            using var server = new PatchServer(launcherFiles, new Uri(source.PatchHostUrl).Port, source.PatchFileName);
            server.Start();
            var app = StartApp(new SettingsModel());
            try
            {
                // Runs the app's start-up code, which begins the launcher update check.
                app.SendStart();

                TestHost.Until(() => _head.UpdateRestarts == 1);
                Assert.True(app.GameModel.LauncherUpdateAvailable);
                Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, "updateTemp", "Launcher.dll")));
            }
            finally
            {
                // updateTemp sits beside the test binaries, so it is removed even on failure,
                // keeping later tests from finding an old download.
                Directory.Delete(Path.Combine(AppContext.BaseDirectory, "updateTemp"), true);
            }
        }
    }
}
