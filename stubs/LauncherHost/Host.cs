// Stand-in for the launcher's desktop head (not shipped, not rebuilt): installs the Forms platform
// and the head's services, starts the App, and runs the text renderer on the console.
using System;
using System.Collections.Concurrent;
using System.Threading;
using Launcher;
using Launcher.Services;
using Xamarin.Forms;

namespace LauncherHost
{
    public static class Host
    {
        private static readonly BlockingCollection<string> Input = new BlockingCollection<string>();

        public static App App { get; private set; }

        /// <summary>
        /// The next line typed on the console; empty once input has ended.
        /// </summary>
        public static string ReadLine() => Input.TryTake(out var line, Timeout.Infinite) ? line : string.Empty;

        public static void RegisterServices()
        {
            DependencyService.Register<IDialogPopUp, ConsoleDialogs>();
            DependencyService.Register<IErrorMessage, ConsoleDialogs>();
            DependencyService.Register<IOpenUri, ShowUri>();
            DependencyService.Register<IRestartApp, RestartApp>();
            DependencyService.Register<IManageProcesses, ManageProcesses>();
            DependencyService.Register<ILaunchBrowser, SystemBrowser>();
            DependencyService.Register<IBrowserCEF, EmbeddedBrowser>();
        }

        public static void StartApp()
        {
            App = new App();
            App.SendStart();
        }

        public static int Main()
        {
            var platform = FormsPlatform.Init();
            RegisterServices();
            StartApp();

            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    Input.Add(line);
                Input.CompleteAdding();
            }) { IsBackground = true }.Start();

            var renderer = new TextRenderer();
            Console.WriteLine("Commands: N presses or toggles item N; N TEXT fills an entry or picks an item; pN shows page N; Enter shows the page again; q quits.");
            platform.RunPending(TimeSpan.FromMilliseconds(500));
            Console.WriteLine(renderer.Render(App.MainPage));
            while (true)
            {
                platform.RunPending(TimeSpan.FromMilliseconds(50));
                if (!Input.TryTake(out var command))
                {
                    if (Input.IsCompleted)
                        return 0;
                    continue;
                }
                if (command.Trim() == "q")
                    return 0;

                renderer.Handle(App.MainPage, command);
                platform.RunPending(TimeSpan.FromMilliseconds(300));
                Console.WriteLine(renderer.Render(App.MainPage));
            }
        }
    }
}
