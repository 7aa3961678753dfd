/*
 * An OidcClient IBrowser that also reports a Port number to callers.
 */
using IdentityModel.OidcClient.Browser;

namespace Launcher.Services
{
    public interface IBrowserLoopback : IBrowser
    {
        int Port { get; }
    }
}
