/*
 * Drives the account view model through login, logout and session restore against a local identity
 * server, the way the app head would run it. Each test replaces the settings, builds App and
 * MiniAccountView, and waits until the start-up restore has enabled one of the two buttons. Errors
 * go into a shared ErrorRecorder queue instead of a dialog. The saved token is read back from the
 * registered encrypted store under its access-token key.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using IdentityServer;
using Launcher.Models;
using Launcher.Services;
using Launcher.ViewModels;
using Launcher.Views;
using LauncherHost;
using Xamarin.Forms;
using Xunit;

namespace Launcher.Tests
{
    public class AccountTests
    {
        private const string Email = "ada@example.com";

        /// <summary>
        /// Replaces the error dialog: each message is queued, so a test can wait for one to arrive
        /// and then check that there was exactly one.
        /// </summary>
        private class ErrorRecorder : IErrorMessage
        {
            public readonly ConcurrentQueue<string> Shown = new ConcurrentQueue<string>();
            public void ShowError(string message) => Shown.Enqueue(message);
        }

        private readonly ErrorRecorder _errors = new ErrorRecorder();

        private static IdentityProvider StartIdentityServer()
        {
            // Listens on the port of the configured authority so the app's login flow reaches it;
            // the name and email given here are what the assertions expect later.
            var server = new IdentityProvider(new Uri(LauncherConfig.Load().Authority).Port, "sub-7", "Ada", Email);
            server.Start();
            return server;
        }

        /// <summary>
        /// Starts the app as the head would, with fresh settings, and returns the account view's
        /// model once its start-up restore has refreshed the screen.
        /// </summary>
        private AccountViewModel StartApp(bool useNewLoginMethod = true)
        {
            TestHost.UseSettings(new SettingsModel { UseNewLoginMethod = useNewLoginMethod });
            return Restart();
        }

        private AccountViewModel Restart()
        {
            // The recorder is registered as a singleton, so every restart within a test reports
            // into the same queue.
            DependencyService.RegisterSingleton<IErrorMessage>(_errors);
            DependencyService.Register<ILaunchBrowser, SystemBrowser>();
            DependencyService.Register<IBrowserCEF, EmbeddedBrowser>();
            new App();
            var viewModel = (AccountViewModel)new MiniAccountView().BindingContext;
            // Either button becoming enabled marks the end of the start-up restore; TestHost fails
            // the test after its default 60 seconds.
            TestHost.Until(() => viewModel.LoginEnabled || viewModel.LogoutEnabled);
            return viewModel;
        }

        private static void Click(System.Windows.Input.ICommand command, AccountViewModel viewModel, bool loggedIn)
        {
            command.Execute(null);
            // Waits for both buttons to flip together, e.g. after login LogoutEnabled is true and
            // LoginEnabled is false, so a half-updated screen does not pass.
            TestHost.Until(() => viewModel.LogoutEnabled == loggedIn && viewModel.LoginEnabled != loggedIn);
        }

        private static string SavedToken() => DependencyService.Get<IEncryptedStore>().Get("Access Token");

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LoginShowsNameAndAvatar(bool useNewLoginMethod)
        {
            using var server = StartIdentityServer();
            var viewModel = StartApp(useNewLoginMethod);
            Assert.True(viewModel.LoginEnabled);

            Click(viewModel.OnLoginClicked, viewModel, true);

            Assert.Equal("Ada", viewModel.Username);
            // The expected avatar URL uses the lowercase hex MD5 of the email's UTF-8 bytes; only
            // the prefix is compared because the default-image value follows it.
            var hash = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Email))).ToLowerInvariant();
            Assert.StartsWith("https://www.gravatar.com/avatar/" + hash + ".png?s=80&d=", viewModel.ProfileImageUrl);
            // The token store may be written later than the screen changes, so this polls rather
            // than asserting once.
            TestHost.Until(() => SavedToken() == viewModel.Token);
        }

        [Fact]
        public void NextStartRestoresTheSessionFromTheEncryptedToken()
        {
            using var server = StartIdentityServer();
            var first = StartApp();
            Click(first.OnLoginClicked, first, true);
            TestHost.Until(() => SavedToken() == first.Token);
            bool? restoredOffMainThread = null;
            // Records whether the restart's LoggedIn message was raised off the main thread; null
            // means it has not arrived yet.
            MessagingCenter.Subscribe<AccountViewModel>(this, AccountViewModel.Events.LoggedIn, _ => restoredOffMainThread = Device.IsInvokeRequired);

            var next = Restart();

            TestHost.Until(() => restoredOffMainThread != null);
            MessagingCenter.Unsubscribe<AccountViewModel>(this, AccountViewModel.Events.LoggedIn);
            Assert.False(restoredOffMainThread);
            Assert.True(next.LogoutEnabled);
            Assert.Equal("Ada", next.Username);
            Assert.Equal(first.Token, next.Token);
            // Every file in the settings data folder is scanned for the raw token text, so a
            // plain-text copy anywhere there fails the test.
            var folder = Path.GetDirectoryName(SettingsStore.DataPath("store.json"));
            foreach (var file in Directory.GetFiles(folder))
                Assert.DoesNotContain(first.Token, File.ReadAllText(file));
        }

        [Fact]
        public void LogoutClearsTheScreenAndTheSavedToken()
        {
            using var server = StartIdentityServer();
            var viewModel = StartApp();
            Click(viewModel.OnLoginClicked, viewModel, true);

            Click(viewModel.OnLogoutClicked, viewModel, false);

            Assert.Null(viewModel.Username);
            Assert.Contains("/avatar/00000000000000000000000000000000.png", viewModel.ProfileImageUrl);
            TestHost.Until(() => SavedToken() == "");
            // A fresh start after logout must find no session to restore, so Logout stays
            // disabled.
            Assert.False(Restart().LogoutEnabled);
        }

        [Fact]
        public void LoginWithTheServerDownShowsItsError()
        {
            // No identity server is started here, so the login request has nothing to reach; the
            // old login method is used.
            var viewModel = StartApp(false);

            viewModel.OnLoginClicked.Execute(null);

            TestHost.Until(() => !_errors.Shown.IsEmpty);
            // Assert.Single also proves that the failure produced exactly one message.
            Assert.StartsWith("Login Error: ", Assert.Single(_errors.Shown));
            Assert.True(viewModel.LoginEnabled);
        }
    }
}
