// Stand-in for the services of the launcher's desktop head (not shipped, not rebuilt): dialogs and
// errors on the console, opening a target by showing it, restarting the app, and the head's swap of
// a downloaded launcher update.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Launcher.Services;

namespace LauncherHost
{
    public class ConsoleDialogs : IDialogPopUp, IErrorMessage
    {
        public void MessageBoxOkay(string message, string title) => Console.WriteLine($"[{title}] {message}");

        public bool MessageBoxYesNo(string message, string title)
        {
            Console.WriteLine($"[{title}] {message} (y/n)");
            return Host.ReadLine().Trim().StartsWith("y", StringComparison.OrdinalIgnoreCase);
        }

        public void ShowError(string message) => Console.WriteLine($"[error] {message}");
    }

    public class ShowUri : IOpenUri
    {
        public void OpenUri(string uri)
        {
            Console.WriteLine($"[open] {uri}");
            if (File.Exists(uri))
                Console.WriteLine(File.ReadAllText(uri));
        }

        public Task OpenUriAsync(string uri)
        {
            OpenUri(uri);
            return Task.CompletedTask;
        }
    }

    public class RestartApp : IRestartApp
    {
        void IRestartApp.RestartApp() => Host.StartApp();
    }

    public class ManageProcesses : IManageProcesses
    {
        public bool LaunchProcess(string fileName, string args, string workingDirectory)
        {
            try
            {
                return Process.Start(new ProcessStartInfo(fileName, args) { WorkingDirectory = workingDirectory }) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool IsAlreadyRunning() => IsAlreadyRunning(Process.GetCurrentProcess().ProcessName);

        public bool IsAlreadyRunning(string exeName) => Process.GetProcessesByName(exeName).Length > 1;

        /// <summary>
        /// Moves the update waiting in updateTemp (manifest.json included) over the launcher's
        /// folder, then starts a fresh app.
        /// </summary>
        public void UpdateRestart()
        {
            var folder = AppContext.BaseDirectory;
            var updateTemp = Path.Combine(folder, "updateTemp");
            foreach (var file in Directory.GetFiles(updateTemp, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(folder, Path.GetRelativePath(updateTemp, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Move(file, target, true);
            }
            Directory.Delete(updateTemp, true);
            Console.WriteLine("[update] the launcher was updated; restarting");
            Xamarin.Forms.Device.BeginInvokeOnMainThread(Host.StartApp);
        }
    }
}
