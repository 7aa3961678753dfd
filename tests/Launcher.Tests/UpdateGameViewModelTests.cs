/*
 * Runs the game update view model against a local patch server that offers three seeded files. The
 * tests cover a full update, a pause and resume, a bad path in the patch list, a missing install
 * folder, a manifest rebuild and the launcher updater. Each one writes settings that point the
 * install folder at a fresh temporary folder and builds a new view model. It then drives the model
 * through Check, which clears the result text and waits for a new one, and Update, which waits
 * until updating stops. Installed files are compared byte for byte with the server's copies.
 */
using System.IO;
using System.Linq;
using System.Text;
using Compression.PatchInformation;
using Compression.SevenZip;
using Newtonsoft.Json;
using Launcher.Models;
using Launcher.Services.Updater;
using Launcher.ViewModels;
using PatchHost;
using Xunit;

namespace Launcher.Tests
{
    public class UpdateGameViewModelTests
    {
        private static readonly string[] GameFiles = { "Data/One.dat", "Data/Two.dat", "Game.exe" };

        /// <summary>
        /// Each file is 300 000 bytes seeded by its index, so the three differ from one another and
        /// every run gives the same content.
        /// </summary>
        private static PatchServer StartGameHost(string serverFolder)
        {
            for (var i = 0; i < GameFiles.Length; i++)
                TestHost.WriteFile(serverFolder, GameFiles[i], 300_000, i);
            var source = LauncherConfig.Load().GamePatchSource;
            // Uses the configured game patch port and patch-list name, so the view model's default
            // source reaches this server.
            var server = new PatchServer(serverFolder, new System.Uri(source.PatchHostUrl).Port, source.PatchFileName);
            server.Start();
            return server;
        }

        private static void AssertSameFiles(string serverFolder, string clientFolder)
        {
            foreach (var name in GameFiles)
                Assert.Equal(File.ReadAllBytes(Path.Combine(serverFolder, name)), File.ReadAllBytes(Path.Combine(clientFolder, name)));
        }

        private static UpdateGameViewModel NewViewModel(string clientFolder)
        {
            TestHost.UseSettings(new SettingsModel { InstallationDirectory = clientFolder });
            return new UpdateGameViewModel();
        }

        private static void Check(UpdateGameViewModel viewModel)
        {
            // Clearing the result first stops a string left from an earlier check from ending the
            // wait too soon.
            viewModel.GetCheckResultString = null;
            viewModel.CheckForUpdateCommand.Execute(null);
            TestHost.Until(() => viewModel.GetCheckResultString != null);
        }

        private static void Update(UpdateGameViewModel viewModel)
        {
            viewModel.UpdateCommand.Execute(null);
            TestHost.Until(() => !viewModel.IsUpdating);
        }

        [Fact]
        public void CheckThenUpdateBringsEveryFileAndTheManifest()
        {
            var serverFolder = TestHost.NewFolder();
            var clientFolder = TestHost.NewFolder();
            using var server = StartGameHost(serverFolder);
            var viewModel = NewViewModel(clientFolder);

            Check(viewModel);
            Assert.True(viewModel.UpdateIsAvailable);
            Assert.Equal("An update is available.", viewModel.GetCheckResultString);

            Update(viewModel);
            AssertSameFiles(serverFolder, clientFolder);
            Assert.True(File.Exists(Path.Combine(clientFolder, "manifest.json")));
            // The finished totals read 100.00% and 0.00 MB, formatted to two decimals.
            Assert.Equal("100.00%", viewModel.ProgressTotalPercentage);
            Assert.Equal("0.00 MB", viewModel.RemainingMBytes);
            Assert.False(viewModel.UpdateIsAvailable);

            Check(viewModel);
            Assert.False(viewModel.UpdateIsAvailable);
            Assert.Equal("The game is up to date.", viewModel.GetCheckResultString);
        }

        [Theory]
        [InlineData("Downloading file...", false)]
        [InlineData("Extracting file...", false)]
        [InlineData("Downloading file...", true)]
        public void PausedUpdateLaterCompletesWithoutFetchingDoneFilesAgain(string pauseInTask, bool overAnOlderVersion)
        {
            var serverFolder = TestHost.NewFolder();
            var clientFolder = TestHost.NewFolder();
            using var server = StartGameHost(serverFolder);
            var viewModel = NewViewModel(clientFolder);
            if (overAnOlderVersion)
            {
                Check(viewModel);
                Update(viewModel);
                // New seeds 10 to 12 give every file new content; after Publish the server offers
                // the changed files, and a new view model starts from the installed older version.
                for (var i = 0; i < GameFiles.Length; i++)
                    TestHost.WriteFile(serverFolder, GameFiles[i], 300_000, i + 10);
                server.Publish();
                viewModel = NewViewModel(clientFolder);
            }
            Check(viewModel);

            // Pauses in the second file, as its download or its extraction starts.
            string firstJob = null;
            var paused = false;
            // Remembers the first job named, then cancels once, when a different job reaches the
            // chosen task; the paused flag stops the handler from firing again.
            viewModel.PropertyChanged += (sender, e) =>
            {
                if (paused || viewModel.CurrentJob == null) return;
                firstJob ??= viewModel.CurrentJob;
                // The assignment sits inside the condition, so paused becomes true only on the
                // change that cancels.
                if (paused = viewModel.CurrentJob != firstJob && viewModel.CurrentTask == pauseInTask)
                    viewModel.CancelUpdateCommand.Execute(null);
            };
            Update(viewModel);
            Assert.Equal("Update paused.", viewModel.CurrentTask);
            var done = Path.Combine(clientFolder, firstJob);
            var doneWritten = File.GetLastWriteTimeUtc(done);
            // After the pause only the first file may match the server; the second one, started
            // but not finished, must not.
            Assert.Equal(new[] { firstJob }, GameFiles.Where(name => File.Exists(Path.Combine(clientFolder, name))
                && File.ReadAllBytes(Path.Combine(clientFolder, name)).SequenceEqual(File.ReadAllBytes(Path.Combine(serverFolder, name)))));

            Update(viewModel);
            AssertSameFiles(serverFolder, clientFolder);
            // An unchanged write time shows that the resumed update did not fetch or rewrite the
            // file it had already finished.
            Assert.Equal(doneWritten, File.GetLastWriteTimeUtc(done));
        }

        [Fact]
        public void PatchListNamingAFileOutsideTheFolderIsRefused()
        {
            var clientFolder = TestHost.NewFolder();
            using var server = StartGameHost(TestHost.NewFolder());
            var list = Path.Combine(server.PublishFolder, server.PatchListName);
            // The patch list is a 7z archive holding JSON; it is unpacked, and its first entry is
            // given a path that climbs out of the install folder.
            var manifest = JsonConvert.DeserializeObject<PatchManifest>(Encoding.UTF8.GetString(new SevenZipExtract(File.ReadAllBytes(list)).ExtractAsync(default).Result.ToArray()));
            manifest.FileList.Values.First().FilePathAndNameLocal = "../escaped.dat";
            // Deleted first because WriteStreamToArchive appends to an existing archive, and the
            // edited list must be its only entry.
            File.Delete(list);
            new WriteStreamToArchive(list).Write(new MemoryStream(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(manifest))), "PatchList.json");
            var viewModel = NewViewModel(clientFolder);
            Check(viewModel);

            Update(viewModel);

            Assert.Equal("File path '../escaped.dat' is outside the install directory.", viewModel.CurrentTask);
            // The wildcard also catches any partly written or temporary file of that name beside
            // the install folder.
            Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(clientFolder), "escaped.dat*"));
        }

        [Fact]
        public void MissingFolderShowsItsError()
        {
            // The parent folder exists, but the install folder itself is never created.
            var viewModel = NewViewModel(Path.Combine(TestHost.NewFolder(), "missing"));

            Check(viewModel);

            Assert.False(viewModel.UpdateIsAvailable);
            Assert.Contains("Install directory does not exist", viewModel.GetCheckResultString);
        }

        [Fact]
        public void VerifyMessageRebuildsTheManifestFromTheFolder()
        {
            var serverFolder = TestHost.NewFolder();
            var clientFolder = TestHost.NewFolder();
            using var server = StartGameHost(serverFolder);
            var viewModel = NewViewModel(clientFolder);
            Check(viewModel);
            Update(viewModel);
            var manifest = Path.Combine(clientFolder, "manifest.json");
            // "changed" is 7 bytes, so the rebuilt manifest must give Game.exe a size of 7.
            File.WriteAllText(Path.Combine(clientFolder, "Game.exe"), "changed");

            // Starts the verify from the settings screen; its result is awaited by polling the
            // manifest below.
            new SettingsViewModel().VerifyPhoenixCommand.Execute(null);

            // The patcher holds the file to itself while it writes it.
            TestHost.Until(() => { try { return File.ReadAllText(manifest).Contains("\"Game.exe\",\"Compressed\":7,\"Size\":7"); } catch (IOException) { return false; } });
        }

        [Fact]
        public void LauncherUpdaterFillsUpdateTemp()
        {
            var serverFolder = TestHost.NewFolder();
            TestHost.WriteFile(serverFolder, "Launcher.dll", 1000, 7);
            // Port 0 lets the server pick a free port; its Url and list name go straight into the
            // updater's settings instead of coming from the config.
            using var server = new PatchServer(serverFolder, 0);
            server.Start();
            var updateTemp = Path.Combine(System.AppContext.BaseDirectory, "updateTemp");
            var updater = new LauncherUpdater(new LauncherUpdater.Settings { PatchHostUrl = server.Url, PatchFileName = server.PatchListName }, _ => { });
            try
            {
                // Both calls are blocked on directly, so the check and the download finish before
                // the files are compared.
                Assert.True(updater.CheckAndReturnIfUpdateAvailable().Result);
                updater.StartUpdating(default).Wait();

                Assert.Equal(File.ReadAllBytes(Path.Combine(serverFolder, "Launcher.dll")), File.ReadAllBytes(Path.Combine(updateTemp, "Launcher.dll")));
                Assert.True(File.Exists(Path.Combine(updateTemp, "manifest.json")));
            }
            finally
            {
                // updateTemp sits beside the test binaries and is removed even on failure, so
                // other tests that use it start empty.
                Directory.Delete(updateTemp, true);
            }
        }

        [Fact]
        public void ItemDetailTakesItsTitleFromItsItem()
        {
            Assert.Equal("Sword", new ItemDetailViewModel(new Item { Text = "Sword" }).Title);
        }
    }
}
