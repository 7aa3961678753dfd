/*
 * Starts an HttpListener on the loopback port before it opens the browser, so something is already
 * listening when the redirect arrives. It then waits for the first request, the timeout or
 * cancellation, whichever comes first. It answers the request with a short HTML page and returns
 * that request's URL as the OIDC result.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.OidcClient.Browser;
using Launcher.Models;
using Xamarin.Forms;

namespace Launcher.Services
{
    /// <summary>
    /// Opens the sign-in page in the system browser (ILaunchBrowser) and listens on 127.0.0.1 at
    /// the configured loopback port for the redirect that ends it; that request's URL is the result.
    /// </summary>
    public class BrowserLoopback : IBrowserLoopback
    {
        /// <summary>
        /// Read once, at construction, from launcher.json. LoginManager builds its redirect URI
        /// from this same value, so the two agree.
        /// </summary>
        public int Port { get; } = LauncherConfig.Load().LoopbackPort;

        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            // The using declaration stops and disposes the listener on every return path,
            // including the early ones.
            using var listener = new HttpListener();
            // Matches the redirect URI that LoginManager builds, including the trailing slash.
            listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            listener.Start();

            if (!DependencyService.Get<ILaunchBrowser>().LaunchBrowser(options.StartUrl))
                return new BrowserResult { ResultType = BrowserResultType.UnknownError, Error = "The browser could not be opened." };

            var contextTask = listener.GetContextAsync();
            // When the token is cancelled, the delay task completes as cancelled and WhenAny
            // returns it, so the check below tells a cancel apart from a timeout.
            var ended = await Task.WhenAny(contextTask, Task.Delay(options.Timeout, cancellationToken));
            if (ended != contextTask)
            {
                return cancellationToken.IsCancellationRequested
                    ? new BrowserResult { ResultType = BrowserResultType.UserCancel }
                    : new BrowserResult { ResultType = BrowserResultType.Timeout };
            }

            var context = await contextTask;
            var page = Encoding.UTF8.GetBytes("<html><body>You can return to the launcher.</body></html>");
            context.Response.ContentType = "text/html; charset=utf-8";
            await context.Response.OutputStream.WriteAsync(page, cancellationToken);
            context.Response.Close();

            // The absolute URI carries the query string that the OIDC client reads its
            // authorization response from.
            return new BrowserResult { ResultType = BrowserResultType.Success, Response = context.Request.Url.AbsoluteUri };
        }
    }
}
