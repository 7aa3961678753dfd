/*
 * Registers the launcher's services with the DependencyService, builds the main page, and on start
 * checks the launcher's own patch source for an update. Two LoginManager instances are registered
 * as singletons, one for the loopback browser and one for the embedded browser. If the check finds
 * an update, it is downloaded and then UpdateRestart is called on the registered IManageProcesses.
 * Any exception from the check or the update is logged, and the launcher goes on running.
 */
using System;
using System.Threading;
using Launcher.Models;
using Launcher.Services;
using Launcher.Services.Updater;
using Launcher.Views;
using Serilog;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Launcher
{
    /// <summary>
    /// The application that the platform head loads: the project's services, the shared resources
    /// and the main page; at start it checks for an update of the launcher itself.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Its LauncherUpdateAvailable is set by OnStart from the update check.
        /// </summary>
        public GameModel GameModel { get; } = new GameModel();

        public App()
        {
            DependencyService.Register<ISettings, SettingsStore>();
            DependencyService.Register<IEncryptionService, EncryptionService>();
            DependencyService.Register<IEncryptedStore, EncryptedStore>();
            DependencyService.Register<IBrowserLoopback, BrowserLoopback>();
            DependencyService.RegisterSingleton<ILoginManager>(new LoginManager(() => DependencyService.Get<IBrowserLoopback>()));
            DependencyService.RegisterSingleton<ILoginManagerLegacy>(new LoginManager(() => DependencyService.Get<IBrowserCEF>()));

            // Loads the resources declared in App.xaml before the page that may use them is built.
            InitializeComponent();
            MainPage = new MainPage();
        }

        /// <summary>
        /// This is async void, so an exception that escaped here would not reach any caller; the
        /// catch-all below keeps that from happening.
        /// </summary>
        protected override async void OnStart()
        {
            try
            {
                var source = LauncherConfig.Load().LauncherPatchSource;
                var updater = new LauncherUpdater(new LauncherUpdater.Settings
                {
                    PatchHostUrl = source.PatchHostUrl,
                    PatchFileName = source.PatchFileName,
                    UserName = source.UserName,
                    Password = source.Password
                }, progress => { });

                GameModel.LauncherUpdateAvailable = await updater.CheckAndReturnIfUpdateAvailable();
                if (!GameModel.LauncherUpdateAvailable)
                    return;

                // Runs with CancellationToken.None, so nothing can stop this update once it has
                // begun.
                await updater.StartUpdating(CancellationToken.None);
                DependencyService.Get<IManageProcesses>().UpdateRestart();
            }
            catch (Exception e)
            {
                // Without its patch source the launcher keeps running as it is.
                Log.Error(e, "Launcher update check failed");
            }
        }
    }
}
