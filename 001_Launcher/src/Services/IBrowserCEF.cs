/*
 * Adds a session-persistence switch to the OidcClient IBrowser contract.
 */
using IdentityModel.OidcClient.Browser;

namespace Launcher.Services
{
    public interface IBrowserCEF : IBrowser
    {
        void SetSessionPersistence(bool cleanSession);
    }
}
