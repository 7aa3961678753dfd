// Stands in for the platform head's embedded browser (IBrowserCEF; the head was not shipped): as a
// person's browser would, it requests the start page and follows the redirects, and stops at the
// first address that starts with the end URL, which is the result. A page that redirects nowhere
// ends the browsing as if its window were closed. Cookies last between sign-ins unless the session
// is set to be clean.
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.OidcClient.Browser;
using Launcher.Services;

namespace LauncherHost
{
    public class EmbeddedBrowser : IBrowserCEF
    {
        private CookieContainer _cookies = new CookieContainer();
        private bool _cleanSession;

        public void SetSessionPersistence(bool cleanSession) => _cleanSession = cleanSession;

        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            if (_cleanSession)
                _cookies = new CookieContainer();

            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = _cookies }) { Timeout = options.Timeout };
            var uri = new Uri(options.StartUrl);
            try
            {
                while (string.IsNullOrEmpty(options.EndUrl) || !uri.AbsoluteUri.StartsWith(options.EndUrl, StringComparison.Ordinal))
                {
                    using var page = await http.GetAsync(uri, cancellationToken);
                    if (page.Headers.Location == null)
                    {
                        if (!page.IsSuccessStatusCode)
                            return new BrowserResult { ResultType = BrowserResultType.HttpError, Error = $"{(int)page.StatusCode} {page.ReasonPhrase}" };
                        return string.IsNullOrEmpty(options.EndUrl)
                            ? new BrowserResult { ResultType = BrowserResultType.Success, Response = uri.AbsoluteUri }
                            : new BrowserResult { ResultType = BrowserResultType.UserCancel };
                    }
                    uri = new Uri(uri, page.Headers.Location);
                }
                return new BrowserResult { ResultType = BrowserResultType.Success, Response = uri.AbsoluteUri };
            }
            catch (HttpRequestException e)
            {
                return new BrowserResult { ResultType = BrowserResultType.HttpError, Error = e.Message };
            }
        }
    }
}
