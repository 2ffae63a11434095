/*
 * Obtains and caches OAuth 2.0 tokens for Google Storage accounts. GetContext is the entry point:
 * it returns a cached context, refreshes one that expires within five minutes, or runs the
 * interactive sign-in on a separate UI thread and redeems the returned code at the token service.
 * m_contextCache is shared by all callers under a lock. An empty AuthContext stored in it marks a
 * sign-in or refresh under way, so concurrent callers poll instead of starting their own. Each new
 * or refreshed token is followed by a save through IAuthContextManager, while GetContexts and
 * SetContexts let persistence code read and seed the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows.Forms;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.Auth;
using TalraRo.CloudXplorer.Common.UI;

using TalraRo.CloudXplorer.GoogleStorage.Properties;
using TalraRo.CloudXplorer.GoogleStorage.UI;

using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.GoogleStorage.Infrastructure
{
    internal class Authentication
    {
        /// <summary>
        /// Keyed by account; an entry whose AccessToken is empty is an in-progress marker, not a
        /// usable token. The dictionary is also the lock object for every access to it.
        /// </summary>
        private Dictionary<IStorageAccount, AuthContext> m_contextCache = new Dictionary<IStorageAccount, AuthContext>();

        public static class Constants
        {
            public const string ClientIdKeyName = "client_id";
            public const string ClientSecretKeyName = "client_secret";
            public const string CodeKeyName = "code";
            public const string GrantTypeKeyName = "grant_type";
            public const string RedirectUriKeyName = "redirect_uri";
            public const string RefreshTokenKeyName = "refresh_token";
            public const string ScopeKeyName = "scope";

            public const string ErrorDescriptionKeyName = "error_description";

            public static readonly string AuthenticationServiceUrl = Local("https://accounts.google.com/o/oauth2/v2/auth");
            public static readonly string SignOutUrl = Local("https://accounts.google.com/o/oauth2/revoke");
            public static readonly string CallbackUrl = Local("https://accounts.google.com/o/oauth2/approval");
            public static readonly string TokenServiceUrl = Local("https://www.googleapis.com/oauth2/v4/token");

            // The GoogleStorageAuthEndpoint setting (the program's .config) sends the sign-in
            // calls to another server, keeping each address's path.
            private static string Local(string url)
            {
                var endpoint = System.Configuration.ConfigurationManager.AppSettings["GoogleStorageAuthEndpoint"];
                return string.IsNullOrEmpty(endpoint) ? url : endpoint.TrimEnd('/') + new Uri(url).AbsolutePath;
            }

            /// <summary>
            /// The requested scope is full control over Cloud Storage.
            /// </summary>
            public const string Scope = "https://www.googleapis.com/auth/devstorage.full_control";
            public const string ClientId = "<client-id>";
            public const string ClientSecret = "<client-secret>";
        }

        /// <summary>
        /// Shows AuthDialog for the consent page and returns the key/value pairs it reports;
        /// GetContext treats a null result as no sign-in.
        /// </summary>
        private async Task<IDictionary<string, string>> GetAuthorizationCode(HandleRef owner)
        {
            // The redirect_uri is the out-of-band value, so the code is not sent to a server; the
            // dialog is given CallbackUrl, the approval page address, to watch for the result.
            var authenticationUri = Constants.AuthenticationServiceUrl + "?" +
                string.
                Format("client_id={0}&scope={1}&response_type=code&redirect_uri={2}",
                    Constants.ClientId,
                    Constants.Scope,
                    "urn:ietf:wg:oauth:2.0:oob:auto");

            using (var form = new AuthDialog())
            {
                return await form.DisplayUI(owner, authenticationUri, Constants.CallbackUrl);
            }
        }
        
        /// <summary>
        /// Exchanges a one-time authorization code for tokens; the redirect_uri sent here must
        /// equal the one used in the consent request.
        /// </summary>
        private async Task<AuthContext> RedeemAuthorizationCode(string code)
        {
            using (var client = new HttpClient())
            {
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>(Constants.ClientIdKeyName, Constants.ClientId),
                    new KeyValuePair<string, string>(Constants.ClientSecretKeyName, Constants.ClientSecret),
                    new KeyValuePair<string, string>(Constants.RedirectUriKeyName, "urn:ietf:wg:oauth:2.0:oob:auto"),
                    new KeyValuePair<string, string>(Constants.CodeKeyName, code),
                    new KeyValuePair<string, string>(Constants.GrantTypeKeyName, "authorization_code"),
                });

                var response = await client.PostAsync(Constants.TokenServiceUrl, content);

                // The body is read first, then EnsureSuccessStatusCode throws on a non-success
                // status, so a failed exchange ends as an exception to the caller.
                var json =await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode();

                // JSON fields without a matching property are ignored.
                var authContext =
                    JsonConvert.DeserializeObject<AuthContext>(json, new JsonSerializerSettings()
                    {
                        MissingMemberHandling = MissingMemberHandling.Ignore
                    });

                // Example: expires_in 3600 received at 10:00 UTC gives ExpiresAtUtc 11:00 UTC.
                authContext.ExpiresAtUtc = DateTime.UtcNow.AddSeconds(authContext.ExpiresIn);

                return authContext;
            }
        }

        /// <summary>
        /// Gets a new access token from the stored refresh token without user interaction; failures
        /// surface as exceptions.
        /// </summary>
        private async Task<AuthContext> RefreshToken(AuthContext context)
        {
            using (var client = new HttpClient())
            {
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>(Constants.ClientIdKeyName, Constants.ClientId),
                    new KeyValuePair<string, string>(Constants.ClientSecretKeyName, Constants.ClientSecret),
                    new KeyValuePair<string, string>(Constants.RedirectUriKeyName, "urn:ietf:wg:oauth:2.0:oob:auto"),
                    new KeyValuePair<string, string>(Constants.RefreshTokenKeyName, context.RefreshToken),
                    new KeyValuePair<string, string>(Constants.GrantTypeKeyName, "refresh_token"),
                });

                var response = await client.PostAsync(Constants.TokenServiceUrl, content);
                var json = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode();

                var authContext =
                    JsonConvert.DeserializeObject<AuthContext>(json, new JsonSerializerSettings()
                    {
                        MissingMemberHandling = MissingMemberHandling.Ignore
                    });

                // A refresh reply may carry no refresh_token; the old one is kept so later
                // refreshes work and Persist, which skips contexts without one, still saves the
                // account.
                if (string.IsNullOrEmpty(authContext.RefreshToken))
                {
                    authContext.RefreshToken = context.RefreshToken;
                }

                authContext.ExpiresAtUtc = DateTime.UtcNow.AddSeconds(authContext.ExpiresIn);

                return authContext;
            }
        }

        /// <summary>
        /// Revokes the account's access token and drops it from the cache. It returns at once if
        /// the account has no entry or the entry has no access token, as with an in-progress
        /// marker.
        /// </summary>
        public async Task SignOut(IStorageAccount account)
        {
            AuthContext context;

            lock (m_contextCache)
            {
                if (!m_contextCache.TryGetValue(account, out context))
                {
                    return;
                }
            }

            if (context != null && !string.IsNullOrEmpty(context.AccessToken))
            {
                using (var client = new HttpClient())
                {
                    var signOutUri = Constants.SignOutUrl + "?" + string.Format("token={0}", context.AccessToken);

                    try
                    {
                        // The reply status is not checked; any reply that arrives leads to
                        // removal, while an exception leaves the entry cached.
                        await client.GetAsync(signOutUri);

                        lock (m_contextCache)
                        {
                            m_contextCache.Remove(account);

                            //cleanly update persisted auth token
                            var authContextManager = IoC.Resolve<IAuthContextManager>();
                            authContextManager.Save();
                        }
                    }
                    catch (Exception)
                    {
                        // Do nothing
                    }
                }
            }
        }

        /// <summary>
        /// Adds or replaces one entry per account; if an account appears twice, the later context
        /// wins.
        /// </summary>
        public void SetContexts(IEnumerable<Tuple<IStorageAccount, AuthContext>> contexts)
        {
            lock (m_contextCache)
            {
                foreach (var item in contexts)
                {
                    m_contextCache[item.Item1] = item.Item2;
                }
            }
        }

        /// <summary>
        /// Returns a list built under the lock, so callers can enumerate it while other tasks
        /// change the cache; in-progress markers are included.
        /// </summary>
        public IEnumerable<Tuple<IStorageAccount, AuthContext>> GetContexts()
        {
            lock (m_contextCache)
            {
                return new List<Tuple<IStorageAccount, AuthContext>>(m_contextCache.Select(x => new Tuple<IStorageAccount, AuthContext>(x.Key, x.Value)));
            }
        }

        /// <summary>
        /// Returns a usable context, or null when a refresh fails or sign-in ends without a code. A
        /// sign-in error is rethrown after the marker is removed.
        /// </summary>
        public async Task<AuthContext> GetContext(HandleRef owner, IStorageAccount account)
        {
            bool shouldWait = false;
            bool needRefresh = false;
            AuthContext context = null;

            // We need to synchronize multiple tasks that have diverged from same branch here.
            while (true)
            {
                lock (m_contextCache)
                {
                    // A found entry with an empty AccessToken belongs to another task still
                    // working, so this task waits one second and looks again.
                    if (m_contextCache.TryGetValue(account, out context))
                    {
                        if (string.IsNullOrEmpty(context.AccessToken))
                        {
                            // authorizaton has not been comleted by another task
                            shouldWait = true;
                        }
                        else
                        {
                            // Example: with ExpiresAtUtc 11:00, any call after 10:55 refreshes, so
                            // a token is never handed out in its last five minutes.
                            if (DateTime.UtcNow > context.ExpiresAtUtc.AddMinutes(-5))
                            {
                                // Mark for refresh
                                needRefresh = true;

                                // make others wait, so only one task it will try to refresh.
                                m_contextCache[account] = new AuthContext();
                            }
                        }
                    }
                    else
                    {
                        // make others wait, so only one task it will try to authenticate.
                        m_contextCache[account] = new AuthContext();
                    }
                }

                // Polling ends when the other task stores a real context or removes its marker; in
                // the latter case this task finds no entry, places its own marker and signs in.
                if (shouldWait)
                {
                    shouldWait = false;
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
                else
                {
                    break;
                }
            }

            // context is non-null only when an entry with an access token was found; a missing
            // entry leaves it null and falls through to interactive sign-in.
            if (context != null)
            {
                if (needRefresh)
                {
                    try
                    {
                        // The refresh uses the old context's refresh token; the marker stays in
                        // the cache until the new context replaces it.
                        context = await RefreshToken(context);
                        lock (m_contextCache)
                        {
                            m_contextCache[account] = context;
                            
                            //cleanly update persisted auth token
                            var authContextManager = IoC.Resolve<IAuthContextManager>();
                            authContextManager.Save();
                        }

                        return context;
                    }
                    catch (Exception)
                    {
                        // Removing the marker on failure stops other tasks from polling forever;
                        // the next call for this account starts a full sign-in.
                        lock (m_contextCache)
                        {
                            m_contextCache.Remove(account);
                        }

                        return null;
                    }
                }

                return context;
            }

            Exception error = null;
            // Carries the result from the UI thread back to this method; each path through the
            // thread body sets it once, errors included, so the await below completes.
            var tsc = new TaskCompletionSource<AuthContext>();

            // This is not an elegant approach. But UI must be shown by a thread that has one message loop only!
            // using different thread is a requirement for embedding external browser application (inside the form)
            var appThread = new AppThread(async () =>
            {
                // Exceptions are stored in error rather than thrown on the UI thread; the awaiting
                // code rethrows them.
                try
                {
                    var values = await GetAuthorizationCode(owner);
                    if (values != null)
                    {
                        string code;
                        if (values.TryGetValue("code", out code) && !string.IsNullOrEmpty(code))
                        {
                            tsc.SetResult(await RedeemAuthorizationCode(code));
                        }
                        else
                        {
                            string error_description;
                            // An error reply with a description becomes a GoogleStorageException;
                            // without one the result is null, as for a cancelled dialog.
                            if (values.TryGetValue("error_description", out error_description))
                            {
                                throw new GoogleStorageException(error_description);
                            }
                            tsc.SetResult(null);
                        }
                    }
                    else
                    {
                        tsc.SetResult(null);
                    }
                }
                catch (Exception e)
                {
                    error = e;
                    tsc.SetResult(null);
                }

                // Ends the message loop once the result is set, so the dialog's thread can finish.
                Application.ExitThread();
            });
            appThread.Run();

            // Wait for the authorization callback to be completed.
            var authToken = await tsc.Task;
            lock (m_contextCache)
            {
                // On a null result the marker is removed so pollers stop waiting. An
                // AggregateException is unwrapped to its first inner exception, so callers see the
                // underlying error.
                if (authToken == null)
                {
                    m_contextCache.Remove(account);
                    if (error != null)
                    {
                        throw error is AggregateException ? ((AggregateException)error).InnerException : error;
                    }
                }
                else
                {
                    // Replacing the marker with the real context releases tasks polling in the
                    // loop above.
                    m_contextCache[account] = authToken;
                    
                    //cleanly update persisted auth token
                    var authContextManager = IoC.Resolve<IAuthContextManager>();
                    authContextManager.Save();
                }
                return authToken;
            }
        }
    }
}
