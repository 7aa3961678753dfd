/*
 * Opens a browser at a start URL, returning whether it launched.
 */
namespace Launcher.Services
{
    public interface ILaunchBrowser
    {
        bool LaunchBrowser(string startUrl);
    }
}
