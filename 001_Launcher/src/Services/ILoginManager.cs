/*
 * Login session over IdentityModel.OidcClient: log in interactively or with a token, log out, and
 * read tokens and user details.
 */
using System.Threading.Tasks;
using IdentityModel.OidcClient;

namespace Launcher.Services
{
    public interface ILoginManager
	{
		Task<LogoutResult> Logout();
		Task<LoginAttemptResult> Login();
		Task<bool> LoginWithToken(string token);
		Task<bool> IsLoggedIn();
		string GetAccessToken();
		string GetRefreshToken();
		string GetUsername();
		string GetEmail();
		string GetSub();
	}
}
