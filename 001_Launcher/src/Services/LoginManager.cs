/*
 * Builds one OidcClient lazily, on first use, from launcher.json and the given browser. It then
 * keeps the user and tokens from the latest successful sign-in. Login runs the browser flow.
 * LoginWithToken rebuilds a user from a saved access token through the userinfo endpoint. Logout
 * clears the state only when the server reports success. The getters read that in-memory state,
 * and the three actions log and return an error result instead of throwing.
 */
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using Launcher.Models;
using Serilog;

namespace Launcher.Services
{
    /// <summary>
    /// Signs in at the configured authority through the OIDC client and the browser it is given
    /// (the loopback one for the new method, the embedded one for the legacy method), and answers
    /// from the signed-in user.
    /// </summary>
    public class LoginManager : ILoginManager, ILoginManagerLegacy
    {
        private readonly Func<IBrowser> _browser;
        /// <summary>
        /// Cached after the first access, so a later change to launcher.json or to the registered
        /// browser has no effect on this instance.
        /// </summary>
        private OidcClient _client;
        private ClaimsPrincipal _user;
        private string _accessToken;
        private string _refreshToken;
        private string _identityToken;

        /// <summary>
        /// The browser is asked for at first use, so the platform head may register it after this.
        /// </summary>
        public LoginManager(Func<IBrowser> browser)
        {
            _browser = browser;
        }

        private OidcClient Client
        {
            get
            {
                if (_client != null)
                    return _client;

                var config = LauncherConfig.Load();
                var browser = _browser();
                // The loopback browser is reached at its own port; the embedded one stops at a
                // redirect address that nothing serves.
                var redirectUri = browser is IBrowserLoopback loopback
                    ? $"http://127.0.0.1:{loopback.Port}/"
                    : config.EmbeddedRedirectUri;
                // The assignment caches the client and returns it in one step.
                return _client = new OidcClient(new OidcClientOptions
                {
                    Authority = config.Authority,
                    ClientId = config.ClientId,
                    Scope = config.Scope,
                    RedirectUri = redirectUri,
                    PostLogoutRedirectUri = redirectUri,
                    Browser = browser
                });
            }
        }

        public async Task<LoginAttemptResult> Login()
        {
            try
            {
                // A failure to open the browser, a timeout or a cancel from BrowserLoopback
                // arrives here as an error result, not as an exception.
                var result = await Client.LoginAsync(new LoginRequest());
                if (result.IsError)
                    return new LoginAttemptResult { ErrorMessage = result.Error };

                // The state is replaced only on success, so a failed attempt leaves any earlier
                // sign-in in place.
                _user = result.User;
                _accessToken = result.AccessToken;
                _refreshToken = result.RefreshToken;
                _identityToken = result.IdentityToken;
                return new LoginAttemptResult { Success = true };
            }
            catch (Exception e)
            {
                Log.Error(e, "Login failed");
                return new LoginAttemptResult { ErrorMessage = e.Message };
            }
        }

        public async Task<bool> LoginWithToken(string token)
        {
            // An empty token returns false without any call to the authority.
            if (string.IsNullOrEmpty(token))
                return false;

            try
            {
                var userInfo = await Client.GetUserInfoAsync(token);
                if (userInfo.IsError)
                    return false;

                // The claim types "name" and "role" are given so that Identity.Name and role
                // checks read those claims. The refresh and identity tokens are not touched and
                // keep whatever an earlier Login set.
                _user = new ClaimsPrincipal(new ClaimsIdentity(userInfo.Claims, "userinfo", "name", "role"));
                _accessToken = token;
                return true;
            }
            catch (Exception e)
            {
                Log.Error(e, "Login with the saved token failed");
                return false;
            }
        }

        public async Task<LogoutResult> Logout()
        {
            try
            {
                // After a token-only sign-in, _identityToken can be null, so no id-token hint is
                // sent.
                var result = await Client.LogoutAsync(new LogoutRequest { IdTokenHint = _identityToken });
                if (!result.IsError)
                {
                    _user = null;
                    // If the server reports an error, the user and tokens stay as they were.
                    _accessToken = _refreshToken = _identityToken = null;
                }
                return result;
            }
            catch (Exception e)
            {
                Log.Error(e, "Logout failed");
                return new LogoutResult(e.Message);
            }
        }

        /// <summary>
        /// Reports only whether a user is held in memory; it does not check token expiry.
        /// </summary>
        public Task<bool> IsLoggedIn() => Task.FromResult(_user != null);

        public string GetAccessToken() => _accessToken;

        public string GetRefreshToken() => _refreshToken;

        /// <summary>
        /// Each claim getter returns null when no one is signed in or the claim is absent.
        /// </summary>
        public string GetUsername() => _user?.FindFirst("name")?.Value;

        public string GetEmail() => _user?.FindFirst("email")?.Value;

        public string GetSub() => _user?.FindFirst("sub")?.Value;
    }
}
