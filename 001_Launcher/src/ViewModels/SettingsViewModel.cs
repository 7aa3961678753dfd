/*
 * Holds an editable copy of the launcher settings for a Xamarin.Forms settings page. The
 * constructor loads a SettingsModel through the ISettings dependency service, builds the commands,
 * and then copies the model into the bindable properties through InitializeUI. Edits stay in those
 * properties until the save command writes them back into the model, persists it, re-reads it into
 * the UI and broadcasts the change through MessagingCenter. The discard command instead reloads
 * the stored model and overwrites the edits. Each command runs its work on the main thread with
 * Device.BeginInvokeOnMainThread, and every property setter raises PropertyChanged only when the
 * value really changes.
 */
using Launcher.Models;
using Launcher.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace Launcher.ViewModels
{
    public class SettingsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Source of truth for the page: read at construction, replaced on discard, and written
        /// only by the save command.
        /// </summary>
        private SettingsModel _model;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each property below uses the same pattern: an equality check on the backing field, so
        /// rebinding an equal value raises no PropertyChanged event.
        /// </summary>
        private ICommand _onFolderPathChanged;
        public ICommand OnFolderPathChanged { get { return _onFolderPathChanged; } set { if (Equals(_onFolderPathChanged, value)) return; _onFolderPathChanged = value; OnPropertyChanged(); } }
        
        private ICommand _onEditIniButton;
        public ICommand OnEditIniButton { get { return _onEditIniButton; } set { if (Equals(_onEditIniButton, value)) return; _onEditIniButton = value; OnPropertyChanged(); } }
        
        private ICommand _onSaveButton;
        public ICommand OnSaveButton { get { return _onSaveButton; } set { if (Equals(_onSaveButton, value)) return; _onSaveButton = value; OnPropertyChanged(); } }
        
        private ICommand _onDiscardButton;
        public ICommand OnDiscardButton { get { return _onDiscardButton; } set { if (Equals(_onDiscardButton, value)) return; _onDiscardButton = value; OnPropertyChanged(); } }

        private ICommand _verifyPhoenixCommand;
        public ICommand VerifyPhoenixCommand { get { return _verifyPhoenixCommand; } set { if (Equals(_verifyPhoenixCommand, value)) return; _verifyPhoenixCommand = value; OnPropertyChanged(); } }

        private String _installationDirectory;
		public String InstallationDirectory { get { return _installationDirectory; } set { if (string.Equals(_installationDirectory, value, StringComparison.Ordinal)) return; _installationDirectory = value; OnPropertyChanged(); } }

		private int _resolutionValue;
		public int ResolutionValue { get { return _resolutionValue; } set { if (_resolutionValue == value) return; _resolutionValue = value; OnPropertyChanged(); } }

		private bool _fullscreenChecked;
		public bool FullscreenChecked { get { return _fullscreenChecked; } set { if (_fullscreenChecked == value) return; _fullscreenChecked = value; OnPropertyChanged(); } }

		private bool _borderlessChecked;
		public bool BorderlessChecked { get { return _borderlessChecked; } set { if (_borderlessChecked == value) return; _borderlessChecked = value; OnPropertyChanged(); } }

		private bool _smoothCameraChecked;
		public bool SmoothCameraChecked { get { return _smoothCameraChecked; } set { if (_smoothCameraChecked == value) return; _smoothCameraChecked = value; OnPropertyChanged(); } }

		private string _installPathError;
		public string InstallPathError { get { return _installPathError; } set { if (string.Equals(_installPathError, value, StringComparison.Ordinal)) return; _installPathError = value; OnPropertyChanged(); } }

        private bool _manualResolutionChecked;
        public bool ManualResolutionChecked { get { return _manualResolutionChecked; } set { if (_manualResolutionChecked == value) return; _manualResolutionChecked = value; OnPropertyChanged(); } }

        private string _manualResolutionValue;
        public string ManualResolutionValue { get { return _manualResolutionValue; } set { if (string.Equals(_manualResolutionValue, value, StringComparison.Ordinal)) return; _manualResolutionValue = value; OnPropertyChanged(); } }

        private List<int> _resolutionsList;
        public List<int> ResolutionsList { get { return _resolutionsList; } set { if (Equals(ResolutionsList, value)) return; _resolutionsList = value; OnPropertyChanged(); } }

        private int _resolutionsListSelectedIndex;
        public int ResolutionsListSelectedIndex { get { return _resolutionsListSelectedIndex; } set { if (_resolutionsListSelectedIndex == value) return; _resolutionsListSelectedIndex = value; OnPropertyChanged(); } }

        private bool _allowMultipleInstances;
        public bool AllowMultipleInstances { get { return _allowMultipleInstances; } set { if (_allowMultipleInstances == value) return; _allowMultipleInstances = value; OnPropertyChanged(); } }

        private bool _useNewLoginMethod;
        public bool UseNewLoginMethod { get { return _useNewLoginMethod; } set { if (_useNewLoginMethod == value) return; _useNewLoginMethod = value; OnPropertyChanged(); } }

        /// <summary>
        /// Shared message keys, so subscribers and this class send and listen on the same strings;
        /// being static, every instance uses one set.
        /// </summary>
        public static readonly EventMessages Events = new EventMessages();

        public class EventMessages
		{
			public string Save { get; } = "Save";
			public string Discard { get; } = "Discard";
            public string ClientDirectoryChanged { get; } = "ClientDirectoryChanged";
            public string VerifyPhoenixFiles { get; } = "VerifyPhoenixFiles";
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this with no
        /// argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        #region Command Definitions
	    public SettingsViewModel()
	    {
		    // Must run before InitializeUI at the end of the constructor, because InitializeUI
		    // reads every field from this model.
		    _model = DependencyService.Get<ISettings>().Load();		

			// Only broadcasts a message; the verification work belongs to whoever subscribes to
			// it.
			VerifyPhoenixCommand = new Command(() => { Device.BeginInvokeOnMainThread(() => { MessagingCenter.Send(this, Events.VerifyPhoenixFiles); }); });

			OnEditIniButton = new Command(async () =>
			{
				try
				{
					// Any exception while building the path or opening the file, for example from
					// an unset directory, is swallowed, so the button then has no visible effect.
					string filePath = System.IO.Path.Combine(InstallationDirectory, "Mir2Config.ini");
					DependencyService.Get<IOpenUri>().OpenUri(filePath);
				}
				catch (Exception)
				{
				}

			});

			OnSaveButton = new Command((o) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					_model.InstallationDirectory = InstallationDirectory;
					_model.Fullscreen = FullscreenChecked;
					_model.Borderless = BorderlessChecked;
					_model.SmoothCamera = SmoothCameraChecked;

					// A manual entry overrides the picker: "1440" sets ResolutionValue to 1440,
					// while "abc" falls back to 1024 and turns manual entry off.
					if (ManualResolutionChecked)
					{
                        if (int.TryParse(ManualResolutionValue, out int manualResolution))
                            ResolutionValue = manualResolution;
                        else
						{
							ResolutionValue = 1024;
							ManualResolutionChecked = false;
						}
					}

					var showRestartPrompt = UseNewLoginMethod != _model.UseNewLoginMethod;

					_model.Resolution = ResolutionValue;
					_model.AllowMultipleInstances = AllowMultipleInstances;
					_model.UseNewLoginMethod = UseNewLoginMethod;
					DependencyService.Get<ISettings>().Save(_model);
					// Re-reads the saved model, which also re-runs the path check and re-syncs the
					// resolution picker; a saved 1440 is not in the list, so manual entry stays on
					// and shows 1440.
					InitializeUI();
					// Subscribers receive the saved model itself as the message argument.
					MessagingCenter.Send(this, Events.Save, _model);

					// Short-circuit evaluation means the dialog is shown only when the login
					// method setting changed.
					if (showRestartPrompt && DependencyService.Get<IDialogPopUp>().MessageBoxYesNo("You've changed settings that require the app to be restarted to take effect. Do you want to restart the app now?", "Restart Launcher?"))
					{
						DependencyService.Get<IRestartApp>().RestartApp();
					}

				});
			});

			OnDiscardButton = new Command((o) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					// Reloading from storage throws away every unsaved edit before the UI is
					// refreshed from it.
					_model = DependencyService.Get<ISettings>().Load();
                    InitializeUI();
					MessagingCenter.Send(this, Events.Discard);
				});
			});

			OnFolderPathChanged = new Command(dir =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					// The command parameter must be a string or null, or this cast throws.
					InstallationDirectory = (string)dir;
					CheckFolderPath();

					// Sent even when CheckFolderPath has just set an error, so subscribers get the
					// new path whether or not it is valid.
					MessagingCenter.Send(this, Events.ClientDirectoryChanged, InstallationDirectory);
				});
			});

			InitializeUI();

		}
        #endregion

        /// <summary>
        /// Pushes the model into the bindable properties, then derives the path error and picker
        /// state from those properties, so the order of calls matters.
        /// </summary>
        private void InitializeUI()
        {
            InstallationDirectory = _model.InstallationDirectory;

            FullscreenChecked = _model.Fullscreen;
            BorderlessChecked = _model.Borderless;
            SmoothCameraChecked = _model.SmoothCamera;

            ResolutionValue = _model.Resolution;
            AllowMultipleInstances = _model.AllowMultipleInstances;
            UseNewLoginMethod = _model.UseNewLoginMethod;

            InitializeInstallationConfig();

            InitializeResolutionOptions();
        }

		void InitializeInstallationConfig()
		{
			CheckFolderPath();
		}

		void InitializeResolutionOptions()
        {
            // A new list is built on each call, so the reference always differs and a change
            // notification is raised every time.
            ResolutionsList = new List<int>() { 1920, 1600, 1366, 1280, 1152, 1024 };

            //Attempt to locate the resolution value in our resolutions list and set the picker to it, otherwise enable manual resolution
            ResolutionsListSelectedIndex = ResolutionsList.IndexOf(ResolutionValue);
            // A value missing from the list, e.g. 1440, gives index -1 and turns manual entry on,
            // showing that value (none for the unset 0); a listed value never turns it back off here.
            if (ResolutionsListSelectedIndex <= -1)
            {
                ManualResolutionChecked = true;
                ManualResolutionValue = ResolutionValue == 0 ? string.Empty : ResolutionValue.ToString();
            }
        }

        private void CheckFolderPath()
        {
			// A separator is appended to both paths before normalizing, so a directory entered
			// with or without a trailing separator yields the same string for comparison.
			string basePath = Path.GetFullPath(string.Format("{0}{1}", AppDomain.CurrentDomain.BaseDirectory, Path.DirectorySeparatorChar));
			string checkingPath = Path.GetFullPath(string.Format("{0}{1}", InstallationDirectory, Path.DirectorySeparatorChar));

			// Directory.Exists returns false for a null or empty path, so an unset directory
			// reports this error too.
			if (!Directory.Exists(InstallationDirectory))
			{
				InstallPathError = "Error: Path does not exist.";
				return;
			}
			else if (string.Equals(basePath, checkingPath, StringComparison.OrdinalIgnoreCase))
			{
				InstallPathError = "Error: Path cannot be the root folder of the Launcher.";
				return;
			}

			// An empty string marks the path as valid and clears any earlier error.
			InstallPathError = "";
		}
	}
}
