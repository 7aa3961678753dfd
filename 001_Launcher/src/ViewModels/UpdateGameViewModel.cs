/*
 * Keeps one GameUpdater for the current install folder. It is built from the saved settings at
 * construction and rebuilt when SettingsViewModel reports a new folder or a save. The check,
 * update and cancel commands act on that updater, and a verify request from settings does too. The
 * cancel command signals the token source that the current Update run created. The updater's
 * progress callback turns each ProgressData into the formatted strings and fractions that the view
 * binds to.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Launcher.Models;
using Launcher.Services;
using Launcher.Services.Updater;
using UriPatcher;
using Xamarin.Forms;

namespace Launcher.ViewModels
{
    /// <summary>
    /// Checks for and runs game updates through a GameUpdater on the installation folder, and turns
    /// the patcher's progress into the figures the update view shows.
    /// </summary>
    public class UpdateGameViewModel : BaseViewModel
    {
        private IGameUpdater _gameUpdater;
        private string _clientDirectory;
        /// <summary>
        /// Null until the first Update, so the cancel command does nothing before an update has
        /// been started.
        /// </summary>
        private CancellationTokenSource _cancellation;

        private bool _updateIsAvailable;
        public bool UpdateIsAvailable { get => _updateIsAvailable; set => SetProperty(ref _updateIsAvailable, value); }

        private bool _isUpdating;
        public bool IsUpdating { get => _isUpdating; set => SetProperty(ref _isUpdating, value); }

        private string _getCheckResultString;
        public string GetCheckResultString { get => _getCheckResultString; set => SetProperty(ref _getCheckResultString, value); }

        private double _progressTotal;
        public double ProgressTotal { get => _progressTotal; set => SetProperty(ref _progressTotal, value); }

        private string _progressTotalPercentage;
        public string ProgressTotalPercentage { get => _progressTotalPercentage; set => SetProperty(ref _progressTotalPercentage, value); }

        private double _progressSub;
        public double ProgressSub { get => _progressSub; set => SetProperty(ref _progressSub, value); }

        private string _progressSubPercentage;
        public string ProgressSubPercentage { get => _progressSubPercentage; set => SetProperty(ref _progressSubPercentage, value); }

        private string _currentJob;
        public string CurrentJob { get => _currentJob; set => SetProperty(ref _currentJob, value); }

        private string _currentTask;
        public string CurrentTask { get => _currentTask; set => SetProperty(ref _currentTask, value); }

        private string _remainingMBytes;
        public string RemainingMBytes { get => _remainingMBytes; set => SetProperty(ref _remainingMBytes, value); }

        private string _timeRemaining;
        public string TimeRemaining { get => _timeRemaining; set => SetProperty(ref _timeRemaining, value); }

        private string _speedKBs;
        public string SpeedKBs { get => _speedKBs; set => SetProperty(ref _speedKBs, value); }

        public ICommand CheckForUpdateCommand { get; }
        public ICommand UpdateCommand { get; }
        public ICommand CancelUpdateCommand { get; }

        public UpdateGameViewModel()
        {
            Title = "Update";
            CheckForUpdateCommand = new Command(async () => await CheckForUpdate());
            UpdateCommand = new Command(async () => await Update());
            // Cancelling makes StartUpdating throw OperationCanceledException, which Update
            // reports as a pause.
            CancelUpdateCommand = new Command(() => _cancellation?.Cancel());

            MessagingCenter.Subscribe<SettingsViewModel, string>(this, SettingsViewModel.Events.ClientDirectoryChanged,
                (sender, directory) => CreateUpdater(directory));
            MessagingCenter.Subscribe<SettingsViewModel, SettingsModel>(this, SettingsViewModel.Events.Save,
                (sender, model) => CreateUpdater(model.InstallationDirectory));
            MessagingCenter.Subscribe<SettingsViewModel>(this, SettingsViewModel.Events.VerifyPhoenixFiles,
                async sender => await Verify());

            // The first updater comes from the saved settings, so the commands work before any
            // settings message arrives.
            CreateUpdater(DependencyService.Get<ISettings>().Load().InstallationDirectory);
        }

        private void CreateUpdater(string clientDirectory)
        {
            // A Save that keeps the folder keeps its updater; a new one would check and verify again.
            if (_gameUpdater != null && clientDirectory == _clientDirectory)
                return;

            _clientDirectory = clientDirectory;
            // The game's patch source is read again from launcher.json each time the updater is
            // rebuilt.
            var source = LauncherConfig.Load().GamePatchSource;
            _gameUpdater = new GameUpdater(new GameUpdater.Settings
            {
                PatchHostUrl = source.PatchHostUrl,
                PatchFileName = source.PatchFileName,
                UserName = source.UserName,
                Password = source.Password,
                ClientDirectory = clientDirectory
            }, OnProgress);
        }

        private async Task CheckForUpdate()
        {
            try
            {
                UpdateIsAvailable = await _gameUpdater.CheckAndReturnIfUpdateAvailable();
                GetCheckResultString = UpdateIsAvailable ? "An update is available." : "The game is up to date.";
            }
            catch (Exception e)
            {
                UpdateIsAvailable = false;
                GetCheckResultString = e.Message;
            }
        }

        private async Task Update()
        {
            // Each run gets its own token source, so a cancel from an earlier run does not stop
            // this one.
            _cancellation = new CancellationTokenSource();
            IsUpdating = true;
            try
            {
                await _gameUpdater.StartUpdating(_cancellation.Token);
                // The flag is taken from the updater after the run instead of being cleared.
                UpdateIsAvailable = _gameUpdater.IsUpdateAvailable();
                GetCheckResultString = "The game is up to date.";
            }
            catch (OperationCanceledException)
            {
                CurrentTask = "Update paused.";
            }
            catch (Exception e)
            {
                CurrentTask = e.Message;
            }
            finally
            {
                // Clears the updating flag after success, cancellation or failure alike.
                IsUpdating = false;
            }
        }

        private async Task Verify()
        {
            try
            {
                // Runs with CancellationToken.None, so the cancel command cannot stop a verify.
                await _gameUpdater.Verify(CancellationToken.None);
            }
            catch (Exception e)
            {
                GetCheckResultString = e.Message;
            }
        }

        private void OnProgress(ProgressData data)
        {
            CurrentTask = data.CurrentTask;
            CurrentJob = data.CurrentFileName;
            // Scales 0 to 100 down to 0 to 1 for a progress bar; for example, 42.5 becomes 0.425
            // and is shown as "42.50%".
            ProgressSub = data.CurrentFilePercentage / 100;
            ProgressSubPercentage = $"{data.CurrentFilePercentage:0.00}%";
            // For example, a TotalSpeed of 8 is shown as "1,000.00 KB/s".
            SpeedKBs = $"{data.TotalSpeed * 125:#,##0.00} KB/s";
            // The speed figures start out as NaN or infinity until two snapshots have been taken.
            TimeRemaining = double.IsFinite(data.TimeRemaining) && data.TimeRemaining >= 0
                ? $"({TimeSpan.FromSeconds(Math.Min(data.TimeRemaining, 359999)):hh\\:mm\\:ss})"
                : string.Empty;

            var total = data.UpdateInformation?.TotalBytesToDownload ?? 0;
            // With no update information or nothing to download, the overall bar and the remaining
            // size keep their last values.
            if (total <= 0)
                return;

            // Capped at the total so the overall bar never passes 100%. For example, with a total
            // of 209715200, completed bytes of 104857600 and current bytes of 52428800, done is
            // 157286400. That gives a ProgressTotal of 0.75, "75.00%" and "50.00 MB" remaining.
            var done = Math.Min(total, data.CompletedBytes + data.CurrentBytes);
            ProgressTotal = (double)done / total;
            ProgressTotalPercentage = $"{ProgressTotal * 100:0.00}%";
            RemainingMBytes = $"{(total - done) / 1048576.0:0.00} MB";
        }
    }
}
