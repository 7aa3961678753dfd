// Stands in for the launcher's sign-in server (not shipped): a minimal OpenID Connect provider on
// 127.0.0.1 that signs in its one account without a form. It serves discovery, authorize (straight
// back to the redirect with a code), token (code with its PKCE S256 verifier, or a refresh token),
// userinfo, end_session (which ends every token it gave) and an empty jwks. The id_token is
// unsigned (alg none). Given a file, it keeps the access and refresh tokens it gave there, so that
// they outlive its own restarts.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace IdentityServer
{
    public sealed class IdentityProvider : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, string> _account;
        private readonly ConcurrentDictionary<string, NameValueCollection> _codes = new ConcurrentDictionary<string, NameValueCollection>();
        private readonly ConcurrentDictionary<string, string> _accessTokens = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> _refreshTokens = new ConcurrentDictionary<string, string>();
        private readonly string _tokenFile;

        /// <summary>The issuer: http://127.0.0.1:PORT, with no trailing '/'.</summary>
        public string Authority { get; }

        public IdentityProvider(int port, string sub, string name, string email, string tokenFile = null)
        {
            Authority = $"http://127.0.0.1:{port}";
            _account = new Dictionary<string, string> { ["sub"] = sub, ["name"] = name, ["email"] = email };
            _listener.Prefixes.Add(Authority + "/");
            _tokenFile = tokenFile;
            if (tokenFile != null && File.Exists(tokenFile))
            {
                var saved = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(tokenFile));
                foreach (var pair in saved["access"]) _accessTokens[pair.Key] = pair.Value;
                foreach (var pair in saved["refresh"]) _refreshTokens[pair.Key] = pair.Value;
            }
        }

        public void Start()
        {
            _listener.Start();
            _ = Serve();
        }

        public void Dispose() => _listener.Close();

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            var query = HttpUtility.ParseQueryString(request.Url.Query);
            try
            {
                switch (request.Url.AbsolutePath)
                {
                    case "/.well-known/openid-configuration":
                        Json(response, 200, new Dictionary<string, object>
                        {
                            ["issuer"] = Authority,
                            ["authorization_endpoint"] = Authority + "/connect/authorize",
                            ["token_endpoint"] = Authority + "/connect/token",
                            ["userinfo_endpoint"] = Authority + "/connect/userinfo",
                            ["end_session_endpoint"] = Authority + "/connect/endsession",
                            ["jwks_uri"] = Authority + "/.well-known/jwks",
                            ["response_types_supported"] = new[] { "code" },
                            ["subject_types_supported"] = new[] { "public" },
                            ["id_token_signing_alg_values_supported"] = new[] { "none" },
                            ["code_challenge_methods_supported"] = new[] { "S256" }
                        });
                        break;
                    case "/.well-known/jwks":
                        Json(response, 200, new { keys = Array.Empty<object>() });
                        break;
                    // The stub hands a code to any request, never checking client_id,
                    // response_type or whether redirect_uri is registered. A provider following
                    // OpenID Connect refuses an unknown client or redirect address instead of
                    // redirecting to it.
                    case "/connect/authorize":
                        var code = NewToken();
                        _codes[code] = query;
                        Redirect(response, query["redirect_uri"], ("code", code), ("state", query["state"]));
                        break;
                    case "/connect/token":
                        using (var reader = new StreamReader(request.InputStream))
                            Token(response, HttpUtility.ParseQueryString(reader.ReadToEnd()));
                        break;
                    case "/connect/userinfo":
                        var bearer = request.Headers["Authorization"]?.Replace("Bearer ", "");
                        // Only membership is checked, so an access token answers here until
                        // end_session clears it, even though expires_in says 3600 seconds. A
                        // standard provider stops accepting the token once that lifetime has
                        // passed.
                        if (bearer != null && _accessTokens.ContainsKey(bearer))
                            Json(response, 200, _account);
                        else
                            Json(response, 401, new { error = "invalid_token" });
                        break;
                    case "/connect/endsession":
                        _accessTokens.Clear();
                        _refreshTokens.Clear();
                        SaveTokens();
                        if (string.IsNullOrEmpty(query["post_logout_redirect_uri"]))
                            Page(response, "Signed out.");
                        else
                            Redirect(response, query["post_logout_redirect_uri"], ("state", query["state"]));
                        break;
                    default:
                        response.StatusCode = 404;
                        break;
                }
            }
            finally
            {
                response.Close();
            }
        }

        private void Token(HttpListenerResponse response, NameValueCollection form)
        {
            if (form["grant_type"] == "authorization_code")
            {
                // code_challenge_method is never read, and a missing code_challenge compares null
                // with the hash, so only S256 PKCE exchanges succeed. No client authentication is
                // asked for, unlike a provider with confidential clients.
                if (!_codes.TryRemove(form["code"] ?? "", out var authorize) || authorize["redirect_uri"] != form["redirect_uri"]
                    || authorize["code_challenge"] != Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(form["code_verifier"] ?? ""))))
                {
                    Json(response, 400, new { error = "invalid_grant" });
                    return;
                }
                IssueTokens(response, authorize["client_id"], (authorize["scope"] ?? "").Contains("offline_access"));
            }
            else if (form["grant_type"] == "refresh_token" && _refreshTokens.TryRemove(form["refresh_token"] ?? "", out var client))
            {
                IssueTokens(response, client, true);
            }
            else
            {
                Json(response, 400, new { error = "invalid_grant" });
            }
        }

        private void IssueTokens(HttpListenerResponse response, string clientId, bool withRefreshToken)
        {
            var accessToken = NewToken();
            _accessTokens[accessToken] = clientId;
            var tokens = new Dictionary<string, object>
            {
                ["access_token"] = accessToken,
                ["token_type"] = "Bearer",
                ["expires_in"] = 3600,
                ["id_token"] = IdToken(clientId)
            };
            if (withRefreshToken)
            {
                var refreshToken = NewToken();
                _refreshTokens[refreshToken] = clientId;
                tokens["refresh_token"] = refreshToken;
            }
            SaveTokens();
            Json(response, 200, tokens);
        }

        private void SaveTokens()
        {
            if (_tokenFile == null)
                return;
            lock (_accessTokens)
                File.WriteAllText(_tokenFile, JsonSerializer.Serialize(new { access = _accessTokens, refresh = _refreshTokens }));
        }

        /// <summary>
        /// No nonce is copied from the authorize request; OpenID Connect requires the id_token to
        /// carry the nonce whenever the request sent one.
        /// </summary>
        private string IdToken(string clientId)
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var header = JsonSerializer.SerializeToUtf8Bytes(new { alg = "none", typ = "JWT" });
            var payload = JsonSerializer.SerializeToUtf8Bytes(new Dictionary<string, object>
            {
                ["iss"] = Authority, ["aud"] = clientId, ["sub"] = _account["sub"], ["iat"] = now, ["exp"] = now + 3600
            });
            return Base64Url(header) + "." + Base64Url(payload) + ".";
        }

        private static string NewToken() => Base64Url(RandomNumberGenerator.GetBytes(32));

        private static string Base64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        private static void Redirect(HttpListenerResponse response, string target, params (string Name, string Value)[] parameters)
        {
            var query = string.Join("&", Array.ConvertAll(Array.FindAll(parameters, p => p.Value != null), p => p.Name + "=" + Uri.EscapeDataString(p.Value)));
            response.StatusCode = 302;
            response.Headers["Location"] = target + (target.Contains('?') ? "&" : "?") + query;
        }

        private static void Json(HttpListenerResponse response, int status, object body)
        {
            response.StatusCode = status;
            response.ContentType = "application/json";
            var data = JsonSerializer.SerializeToUtf8Bytes(body);
            response.OutputStream.Write(data);
        }

        private static void Page(HttpListenerResponse response, string text)
        {
            response.ContentType = "text/html; charset=utf-8";
            response.OutputStream.Write(Encoding.UTF8.GetBytes("<html><body>" + text + "</body></html>"));
        }
    }
}
