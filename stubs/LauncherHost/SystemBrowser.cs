// Stands in for the platform head's system browser (ILaunchBrowser; the head was not shipped):
// as a person's browser would, it requests the start page and follows the redirects, in the
// background, until the launcher's loopback listener has answered.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Launcher.Services;

namespace LauncherHost
{
    public class SystemBrowser : ILaunchBrowser
    {
        private static readonly HttpClient Http = new HttpClient();

        public bool LaunchBrowser(string startUrl)
        {
            Task.Run(async () =>
            {
                try
                {
                    // The client follows each redirect; the last one lands on the loopback listener.
                    using var page = await Http.GetAsync(startUrl);
                    Console.WriteLine($"[browser] {page.RequestMessage.RequestUri} {(int)page.StatusCode}");
                }
                catch (Exception e)
                {
                    Console.WriteLine($"[browser] {startUrl}: {e.Message}");
                }
            });
            return true;
        }
    }
}
