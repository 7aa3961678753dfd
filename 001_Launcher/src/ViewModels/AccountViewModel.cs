/*
 * Backs the account screen: it picks a login manager according to the loaded settings, wires
 * login, logout and two browser commands, and tries to restore a session from an access token kept
 * in the encrypted store. After a successful login or logout, and once the token restore finishes,
 * UpdateLoginInfo reads the username, email and login state from the manager, builds a Gravatar
 * image URL, sets the two enabled flags and broadcasts LoggedIn or LoggedOut through
 * MessagingCenter. The token is saved after login, overwritten with an empty string after logout,
 * and read back in the constructor.
 */
using Launcher.Services;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Launcher.ViewModels
{
    public class AccountViewModel : BaseViewModel
    {
        private string _username;
        private string _profileImageUrl;
        private bool _isLoggedOut;
        private bool _isLoggedIn;

        private readonly ILoginManager _loginManager;
        private IEncryptedStore _encryptedStore;

        /// <summary>
        /// Holds the MessagingCenter message names; the shared static Events instance is what
        /// senders and subscribers use.
        /// </summary>
        public class EventMessages
        {         
            public string LoggedIn { get; } = "LoggedIn";
            public string LoggedOut { get; } = "LoggedOut";
        }


        public static EventMessages Events { get; } = new EventMessages();

        public string Username
        {
            get => _username;
            set
            {
                // The ordinal compare skips SetProperty, and so the change notification, when the
                // text is unchanged.
                if (string.Equals(_username, value, StringComparison.Ordinal))
                    return;
                SetProperty(ref _username, value);
            }
        }

        public string Email
        {
            // Read from the login manager on every get and never cached; no change notification is
            // raised for it, so it shows a new value only when read again, as UpdateLoginInfo
            // does.
            get => _loginManager.GetEmail();
        }

        public string Token
        {
            get => _loginManager.GetAccessToken();
        }

        public string Sub
        {
            get => _loginManager.GetSub();
        }

        public string ProfileImageUrl
        {
            get => _profileImageUrl;
            set
            {
                if (string.Equals(_profileImageUrl, value, StringComparison.Ordinal))
                    return;
                SetProperty(ref _profileImageUrl, value);
            }
        }

        /// <summary>
        /// True while logged out; UpdateLoginInfo always sets it to the opposite of LogoutEnabled.
        /// </summary>
        public bool LoginEnabled
        {
            get => _isLoggedOut;
            set
            {
                if (_isLoggedOut == value)
                    return;
                SetProperty(ref _isLoggedOut, value);
            }
        }

        public bool LogoutEnabled
        {
            get => _isLoggedIn;
            set
            {
                if (_isLoggedIn == value)
                    return;
                SetProperty(ref _isLoggedIn, value);
            }
        }


        ICommand _onLoginClickedCommand;
        public ICommand OnLoginClicked
        {
            get => _onLoginClickedCommand;
            set
            {
                if (Equals(_onLoginClickedCommand, value))
                    return;

                _onLoginClickedCommand = value;
                OnPropertyChanged(nameof(OnLoginClicked));
            }
        }

        ICommand _onLogoutClicked;
        public ICommand OnLogoutClicked
        {
            get => _onLogoutClicked;
            set
            {
                if (Equals(_onLogoutClicked, value))
                    return;

                _onLogoutClicked = value;
                OnPropertyChanged(nameof(OnLogoutClicked));
            }
        }

        ICommand _manageAccount;
        public ICommand ManageAccountCommand
        {
            get => _manageAccount;
            set
            {
                if (Equals(_manageAccount, value))
                    return;

                _manageAccount = value;
                OnPropertyChanged(nameof(ManageAccountCommand));
            }
        }

        ICommand _changeIcon;
        public ICommand ChangeIconCommand
        {
            get => _changeIcon;
            set
            {
                if (Equals(_changeIcon, value))
                    return;

                _changeIcon = value;
                OnPropertyChanged(nameof(ChangeIconCommand));
            }
        }

        public AccountViewModel()
        {
            _encryptedStore = DependencyService.Get<IEncryptedStore>();

            var settings = DependencyService.Get<ISettings>();
            var loadedConfig = settings.Load();

            // The legacy manager is kept in the same ILoginManager field, so the rest of the class
            // works the same with either one.
            if (loadedConfig.UseNewLoginMethod)
                _loginManager = DependencyService.Get<ILoginManager>();
            else
                _loginManager = DependencyService.Get<ILoginManagerLegacy>();

            Title = "Account";

            OnLoginClicked = new Command(async () =>
            {
                var result = await _loginManager.Login();
                // A failed login shows an error only when there is a non-blank message that does
                // not match the cancellation text below; otherwise it fails silently.
                if (!result.Success)
                {
                    if (!string.IsNullOrWhiteSpace(result.ErrorMessage) && !result.ErrorMessage.Equals("A task has been cancelled"))
                    {
                        DependencyService.Get<IErrorMessage>().ShowError("Login Error: " + result.ErrorMessage);
                    }
                }
                else
                {
                    // UpdateLoginInfo is async void, so the token is saved without waiting for its
                    // login state check to finish.
                    UpdateLoginInfo();
                    SaveAccountToken(_loginManager.GetAccessToken());
                }
            });

            OnLogoutClicked = new Command(async () =>
            {
                var result = await _loginManager.Logout();
                // A failed logout changes nothing; on success the saved token is overwritten with
                // an empty string, so the next start restores with an empty token.
                if (!result.IsError)
                {
                    UpdateLoginInfo();
                    SaveAccountToken(string.Empty);
                } 
            });

            this.ManageAccountCommand = new Command(async () =>
            {
                await Browser.OpenAsync("https://identity.launcher-site.example/Account/Manage/");
            });

            this.ChangeIconCommand = new Command(async () =>
            {
                await Browser.OpenAsync("https://en.gravatar.com/emails/");
            });

            // The stored token is read once, at construction, and handed to the restore call.
            var capturedToken = GetSavedAccountToken();
            // ContinueWith runs whether the restore succeeds, fails or is cancelled, so the screen
            // is refreshed either way, on the main thread.
            _loginManager.LoginWithToken(capturedToken).ContinueWith(task => {
                Device.BeginInvokeOnMainThread(UpdateLoginInfo);
            });
        }

        /// <summary>
        /// Both store calls use the same key text, so SaveAccountToken and GetSavedAccountToken
        /// share one entry; the lock keeps a write and a read from overlapping.
        /// </summary>
        private void SaveAccountToken(string token)
        {
            lock (_encryptedStore)
            {
                _encryptedStore?.Store(token, "Access Token");
            }
        }

        private string GetSavedAccountToken()
        {
            lock (_encryptedStore)
            {
                return _encryptedStore == null ? string.Empty : _encryptedStore.Get("Access Token");
            }
        }


        /// <summary>
        /// Username and ProfileImageUrl are set before the await, so they change at once; the flags
        /// and the broadcast follow when IsLoggedIn completes. Being async void, callers cannot
        /// await it or catch its exceptions.
        /// </summary>
        private async void UpdateLoginInfo()
        {
            this.Username = _loginManager.GetUsername();

            // Without an email GenerateEmailHash returns null and a fixed hash is used, so the
            // image URL is always built.
            var emailHash = GenerateEmailHash(Email) ?? "00000000000000000000000000000000";
            // s=80 asks Gravatar for an 80-pixel image, and d gives the URL-encoded fallback image
            // shown when no avatar exists for the hash.
            this.ProfileImageUrl = "https://www.gravatar.com/avatar/" + emailHash + ".png?s=80" +
                "&d=http%3A%2F%2Fwww.launcher-site.example%2Fwp-content%2Fuploads%2F2020%2F02%2Fdefault_gravitar.png";

            var isLoggedIn = await _loginManager.IsLoggedIn();
            this.LoginEnabled = !isLoggedIn;
            this.LogoutEnabled = !this.LoginEnabled;

            // Subscribers get a message on every refresh, not only when the state changes.
            if (isLoggedIn)
                MessagingCenter.Send<AccountViewModel>(this, Events.LoggedIn);
            else
                MessagingCenter.Send<AccountViewModel>(this, Events.LoggedOut);
        }

        /// <summary>
        /// Returns the lowercase hex MD5 of the trimmed, lowercased email, the form Gravatar looks
        /// up; the 16 hash bytes become 32 characters, two hex digits per byte via x2.
        /// </summary>
        private string GenerateEmailHash(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return null;

            email = email.Trim().ToLower();
            using (var md5 = MD5.Create())
            {
                var byteEmail = Encoding.Default.GetBytes(email);
                var hash = md5.ComputeHash(byteEmail);

                var emailHash = new StringBuilder();
                foreach (var chunk in hash)
                {
                    emailHash.Append(chunk.ToString("x2"));
                }

                return emailHash.ToString();
            }
        }
    }

}
