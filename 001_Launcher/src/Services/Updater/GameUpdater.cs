/*
 * Adapts UriPatcher's IPatcher to IGameUpdater for the game client. The constructor builds one
 * patch source from Settings with no fallbacks, writes files through WriteStreamToDisk into the
 * client directory, forwards patcher progress to the caller's callback and starts patcher
 * initialization at once. Each async method awaits that initialization before making the same call
 * on the patcher, so callers may use them right after construction.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using UriPatcher;

namespace Launcher.Services.Updater
{
    public class GameUpdater : IGameUpdater
    {
        private readonly Settings _settings;
        private readonly IPatcher _patcher;
        /// <summary>
        /// Holds the logging continuation, not Initialize itself; the continuation never throws, so
        /// awaiting it completes once initialization has ended, whether it succeeded or failed.
        /// </summary>
        private readonly Task _initialization;

        public GameUpdater(Settings settings, System.Action<ProgressData> onProgress)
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

            var writeStreamToDisk = new WriteStreamToDisk(_settings.ClientDirectory);
            // Same patcher type as LauncherUpdater, rooted at the client directory and with the
            // two boolean flags reversed.
            _patcher = new UriPatcher.UriPatcher(patchSource, fallbackPatchSources, _settings.ClientDirectory, writeStreamToDisk, true, false);

            _patcher.ProgressEvent += (sender, e) =>
            {
                onProgress(e);
            };

            // Runs after the handler is attached, so any progress raised during initialization
            // still reaches onProgress. Each call waits for it first; a failure is logged, and the
            // call meets the same fault again.
            _initialization = _patcher.Initialize().ContinueWith(task =>
            {
                if (task.IsFaulted)
                    Log.Error(task.Exception, "Updater initialization failed");
            });
        }

        /// <summary>
        /// Asks the patcher directly without awaiting _initialization, so an early call reports the
        /// patcher's state before initialization completes.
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
        /// Host URL, file name and credentials feed the PatchSource; ClientDirectory is both the
        /// write target and the patcher's root.
        /// </summary>
        public class Settings
        {
            public string PatchHostUrl { get; set; }
            public string PatchHostVanillaUrl { get; set; }
            public string PatchFileName { get; set; }
            public string PatchFileNameVanilla { get; set; }
            public string UserName { get; set; }
            public string Password { get; set; }
            public string ClientDirectory { get; set; }
        }
    }
}
