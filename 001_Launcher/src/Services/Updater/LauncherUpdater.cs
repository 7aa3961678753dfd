/*
 * Adapts UriPatcher's IPatcher to ILauncherUpdater for updating the launcher itself. The patcher
 * is rooted at the application's base directory, downloads are staged by WriteStreamToFolder in an
 * updateTemp subfolder there, and progress is forwarded to the caller's callback. Initialization
 * starts in the constructor, and each async method awaits it before making the same call on the
 * patcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using UriPatcher;

namespace Launcher.Services.Updater
{
    public class LauncherUpdater : ILauncherUpdater
    {
        private readonly Settings _settings;
        private readonly IPatcher _patcher;
        private readonly string _directory;
        /// <summary>
        /// Holds the logging continuation, not Initialize itself; it never throws, so awaiting it
        /// completes after initialization ends, whether it succeeded or failed.
        /// </summary>
        private readonly Task _initialization;

        public LauncherUpdater(Settings settings, Action<ProgressData> onProgress)
        {
            _settings = settings;
            var patchSource = new PatchSource
            {
                PatchFileName = _settings.PatchFileName,
                PatchHostUrl = _settings.PatchHostUrl,
                UserName = _settings.UserName,
                Password = _settings.Password
            };
            var fallbackPatchSources = new List<PatchSource>();

            // The full path keeps its trailing separator, so appending "updateTemp" names a
            // subfolder of the base directory.
            _directory = Path.GetFullPath($"{AppDomain.CurrentDomain.BaseDirectory}{Path.DirectorySeparatorChar}");
            var writeStreamToFolder = new WriteStreamToFolder(_directory + "updateTemp");
            // Same patcher type as GameUpdater, with the two boolean flags reversed.
            _patcher = new UriPatcher.UriPatcher(patchSource, fallbackPatchSources, _directory, writeStreamToFolder, false, true);

            _patcher.ProgressEvent += (sender, e) =>
            {
                onProgress(e);
            };

            // Runs after the handler is attached, so progress raised during initialization reaches
            // onProgress. Each call waits for it first; a failure is logged, and the call meets the
            // same fault again.
            _initialization = _patcher.Initialize().ContinueWith(task =>
            {
                if (task.IsFaulted)
                    Log.Error(task.Exception, "Updater initialization failed");
            });
        }

        /// <summary>
        /// Calls the patcher without awaiting _initialization, so an early call sees its state
        /// before initialization completes.
        /// </summary>
        public bool IsUpdateAvailable()
        {
            return _patcher.IsUpdateAvailable();
        }

        public async Task<bool> CheckAndReturnIfUpdateAvailable()
        {
            await _initialization;
            return await _patcher.CheckAndReturnIfUpdateAvailable();
        }

        public async Task StartUpdating(CancellationToken cancellationToken)
        {
            await _initialization;
            await _patcher.StartUpdating(cancellationToken);
        }

        public async Task Verify(CancellationToken cancellationToken)
        {
            await _initialization;
            await _patcher.Verify(cancellationToken);
        }

        /// <summary>
        /// Only host, file name and credentials; the target directory comes from the running
        /// application's base directory.
        /// </summary>
        public class Settings
        {
            public string PatchHostUrl { get; set; }
            public string PatchFileName { get; set; }
            public string UserName { get; set; }
            public string Password { get; set; }
        }
    }
}
