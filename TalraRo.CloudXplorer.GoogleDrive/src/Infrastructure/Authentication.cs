/*
 * Gets and caches OAuth 2.0 tokens for each storage account. On first use, a dialog on its own UI
 * thread gets an authorization code, which is then redeemed for tokens. Tokens that are near
 * expiry are refreshed. Sign-out revokes the token. The cache is shared between concurrent
 * GetContext calls: an entry with an empty access token marks work already in progress, and other
 * callers poll until it is replaced or removed. Each successful change to the cache is followed by
 * a call to IAuthContextManager.Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleDrive.UI;
using TalraRo.CloudXplorer.Mount;
using Newtonsoft.Json;
using TalraRo.CloudXplorer.Common.Auth;

namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure
{
    internal class Authentication
    {
        /// <summary>
        /// The same redirect URI goes into the authorization URL, the code redemption and the
        /// refresh request.
        /// </summary>
        private const String RedirectUri = "urn:ietf:wg:oauth:2.0:oob:auto";

        /// <summary>
        /// Guarded by locking the dictionary itself. A new AuthContext with no access token is a
        /// placeholder, put here by GetContext while it signs in or refreshes.
        /// </summary>
        private readonly Dictionary<IStorageAccount, AuthContext> m_contextCache = new Dictionary<IStorageAccount, AuthContext>();

        /// <summary>
        /// Builds the authorization request from the client id, scope and redirect URI. It shows
        /// AuthDialog, which also gets the callback URL, and returns the dialog's result, which
        /// GetContext searches for a code or an error description.
        /// </summary>
        private async System.Threading.Tasks.Task<IDictionary<String, String>> GetAuthorizationCode(HandleRef owner)
        {
            string authorizationUrl =
                Constants.AuthenticationServiceUrl
                + $"?client_id={Constants.ClientId}&scope={Constants.Scope}" +
                $"&response_type=code&redirect_uri={RedirectUri}";

            using (var form = new AuthDialog())
            {
                return await form.DisplayUI(owner, authorizationUrl, Constants.CallbackUrl);
            }
        }

        /// <summary>
        /// Exchanges an authorization code for tokens through a form POST to the token endpoint.
        /// Any non-success status throws before the body is parsed.
        /// </summary>
        private async System.Threading.Tasks.Task<AuthContext> RedeemAuthorizationCode(string code)
        {
            using (var client = new HttpClient())
            {
                var tokenParams = new FormUrlEncodedContent(new[]
                {
                        new KeyValuePair<String, String>(Constants.ClientIdKeyName, Constants.ClientId),
                        new KeyValuePair<String, String>(Constants.ClientSecretKeyName, Constants.ClientSecret),
                        new KeyValuePair<String, String>(Constants.RedirectUriKeyName, RedirectUri),
                        new KeyValuePair<String, String>(Constants.CodeKeyName, code),
                        new KeyValuePair<String, String>(Constants.GrantTypeKeyName, "authorization_code"),
                    });

                var response = await client.PostAsync(Constants.TokenServiceUrl, tokenParams);
                response.EnsureSuccessStatusCode();
                string jsonResult = await response.Content.ReadAsStringAsync();

                var context = JsonConvert.DeserializeObject<AuthContext>(jsonResult,
                    new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore });
                // ExpiresIn is a count of seconds from now. For example, a response with 3600
                // received at 10:00 UTC gives an ExpiresAtUtc of 11:00.
                context.ExpiresAtUtc = DateTime.UtcNow.AddSeconds(context.ExpiresIn);
                return context;
            }
        }

        /// <summary>
        /// Asks for a new access token using the stored refresh token. The caller copies the old
        /// refresh token across when the response has none.
        /// </summary>
        private async System.Threading.Tasks.Task<AuthContext> RefreshToken(AuthContext context)
        {
            using (var client = new HttpClient())
            {
                var tokenParams = new FormUrlEncodedContent(new[]
                {
                        new KeyValuePair<String, String>(Constants.ClientIdKeyName, Constants.ClientId),
                        new KeyValuePair<String, String>(Constants.ClientSecretKeyName, Constants.ClientSecret),
                        new KeyValuePair<String, String>(Constants.RedirectUriKeyName, RedirectUri),
                        new KeyValuePair<String, String>(Constants.RefreshTokenKeyName, context.RefreshToken),
                        new KeyValuePair<String, String>(Constants.GrantTypeKeyName, "refresh_token"),
                    });

                var response = await client.PostAsync(Constants.TokenServiceUrl, tokenParams);
                string jsonResult = await response.Content.ReadAsStringAsync();

                response.EnsureSuccessStatusCode();
                var refreshedContext = JsonConvert.DeserializeObject<AuthContext>(jsonResult,
                    new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore });
                refreshedContext.ExpiresAtUtc = DateTime.UtcNow.AddSeconds(refreshedContext.ExpiresIn);
                return refreshedContext;
            }
        }

        /// <summary>
        /// Does nothing if the account has no cached entry or its access token is empty. The entry
        /// is removed and the change saved only after the revoke request completes without
        /// throwing.
        /// </summary>
        public async System.Threading.Tasks.Task SignOut(IStorageAccount account)
        {
            AuthContext context;
            lock (m_contextCache)
            {
                if (!m_contextCache.TryGetValue(account, out context))
                    return;
            }

            if (context != null && !String.IsNullOrEmpty(context.AccessToken))
            {
                using (var client = new HttpClient())
                {
                    string url = Constants.SignOutUrl + $"?token={context.AccessToken}";
                    try
                    {
                        await client.GetAsync(url);
                        lock (m_contextCache)
                        {
                            m_contextCache.Remove(account);
                            IoC.Resolve<IAuthContextManager>().Save();
                        }
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Adds or overwrites one entry per account. If the sequence has the same account twice,
        /// the later pair wins.
        /// </summary>
        public void SetContexts(IEnumerable<Tuple<IStorageAccount, AuthContext>> contexts)
        {
            lock (m_contextCache) {
                foreach (var context in contexts)
                    m_contextCache[context.Item1] = context.Item2;
            }
        }

        /// <summary>
        /// Returns a copied list made under the lock, so callers can enumerate it while other
        /// threads change the cache.
        /// </summary>
        public IEnumerable<Tuple<IStorageAccount, AuthContext>> GetContexts()
        {
            lock (m_contextCache) {
                return new List<Tuple<IStorageAccount, AuthContext>>(m_contextCache.Select(x => new Tuple<IStorageAccount, AuthContext>(x.Key, x.Value)));
            }
        }

        /// <summary>
        /// Returns a valid context for the account. It reuses the cached context, refreshes it when
        /// it is near expiry, or runs an interactive sign-in when there is none. It returns null
        /// when sign-in gives no code or a refresh fails.
        /// </summary>
        public async System.Threading.Tasks.Task<AuthContext> GetContext(HandleRef owner, IStorageAccount account)
        {
            bool shouldWait = false;
            bool needRefresh = false;
            AuthContext context = null;
            while (true)
            {
                lock (m_contextCache) {
                    // On a miss, TryGetValue leaves context null. The placeholder stored below
                    // then reserves the interactive sign-in for this caller.
                    if (m_contextCache.TryGetValue(account, out context)) {
                        // Another caller is signing in or refreshing, so this caller waits one
                        // second and checks again.
                        if (String.IsNullOrEmpty(context.AccessToken)) {
                            shouldWait = true;
                        }
                        else if (DateTime.UtcNow > context.ExpiresAtUtc.AddMinutes(-5))
                        {
                            // Refreshes five minutes before expiry. With ExpiresAtUtc at 11:00, a
                            // call at 10:56 passes 10:55 and refreshes. The placeholder makes
                            // concurrent callers wait, and context still holds the old token for
                            // RefreshToken.
                            needRefresh = true;
                            m_contextCache[account] = new AuthContext();
                        }
                        else
                            break;
                    }
                    else
                        m_contextCache[account] = new AuthContext();
                }

                // The loop runs again only after seeing a placeholder. A valid context, a refresh,
                // or a fresh reservation all leave the loop.
                if (!shouldWait)
                    break;
                shouldWait = false;
                await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(1));
            }

            if (context != null)
            {
                if (needRefresh)
                {
                    try
                    {
                        var auth = await RefreshToken(context);
                        // A refresh response may have no refresh token, so the old one is kept for
                        // the next refresh.
                        if (String.IsNullOrEmpty(auth.RefreshToken))
                            auth.RefreshToken = context.RefreshToken;
                        context = auth;
                        lock (m_contextCache)
                        {
                            m_contextCache[account] = context;
                            IoC.Resolve<IAuthContextManager>().Save();
                        }
                        return context;
                    }
                    catch (Exception)
                    {
                        lock (m_contextCache)
                        {
                            // The account is left with no entry, so the next GetContext call
                            // starts an interactive sign-in.
                            m_contextCache.Remove(account);
                        }
                        return null;
                    }
                }
                else {
                    return context;
                }
            }
            else
            {
                Exception error = null;
                System.Threading.Tasks.TaskCompletionSource<AuthContext> tsc = new System.Threading.Tasks.TaskCompletionSource<AuthContext>();
                // Runs the dialog and the code redemption on a separate AppThread. The
                // TaskCompletionSource carries the result back to this method.
                new AppThread(async () =>
                {
                    try
                    {
                        IDictionary<String, String> values = await GetAuthorizationCode(owner);
                        if (values != null)
                        {
                            string code;
                            // A non-empty code is redeemed. Without one, an error description
                            // becomes a GoogleDriveStorageException, which the catch below stores
                            // in error.
                            if (values.TryGetValue(Constants.CodeKeyName, out code) && !String.IsNullOrEmpty(code))
                                tsc.SetResult(await RedeemAuthorizationCode(code));
                            else
                            {
                                string description;
                                if (values.TryGetValue(Constants.ErrorDescriptionKeyName, out description))
                                    throw new GoogleDriveStorageException(description);
                                tsc.SetResult(null);
                            }
                        }
                        else
                            tsc.SetResult(null);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                        // Setting a result even on failure means the await on tsc.Task always
                        // completes. The exception itself goes back through error.
                        tsc.SetResult(null);
                    }
                    finally
                    {
                        NativeMethods.InternetSetOption(IntPtr.Zero, 42, IntPtr.Zero, 0);
                        // Ends the Windows Forms message loop of the thread that ran the dialog.
                        System.Windows.Forms.Application.ExitThread();
                    }
                }).Run();
                context = await tsc.Task;

                lock (m_contextCache)
                {
                    // A null result removes the placeholder, so waiting callers stop polling and a
                    // later call can try again.
                    if (context == null)
                    {
                        m_contextCache.Remove(account);
                        if (error != null)
                            throw error is AggregateException ? ((AggregateException)error).InnerException : error;
                    }
                    else
                    {
                        m_contextCache[account] = context;
                        IoC.Resolve<IAuthContextManager>().Save();
                    }
                    return context;
                }
            }
        }

        /// <summary>
        /// The key-name fields are the OAuth 2.0 form and response parameter names. The URLs are
        /// built once, when the class is first used.
        /// </summary>
        public static class Constants
        {
            public const String ClientIdKeyName = "client_id";
            public const String ClientSecretKeyName = "client_secret";
            public const String CodeKeyName = "code";
            public const String GrantTypeKeyName = "grant_type";
            public const String RedirectUriKeyName = "redirect_uri";
            public const String RefreshTokenKeyName = "refresh_token";
            public const String ScopeKeyName = "scope";
            public const String ErrorDescriptionKeyName = "error_description";
            // The GoogleDriveAccountsUri setting points the sign-in service elsewhere (e.g. a local stand-in).
            public static readonly String AccountsUri = System.Configuration.ConfigurationManager.AppSettings["GoogleDriveAccountsUri"] ?? "https://accounts.google.com";
            public static readonly String AuthenticationServiceUrl = AccountsUri + "/o/oauth2/v2/auth";
            public static readonly String SignOutUrl = AccountsUri + "/o/oauth2/revoke";
            public static readonly String CallbackUrl = AccountsUri + "/o/oauth2/approval";
            /// <summary>
            /// Built from GoogleDriveStorage.ApiUri, so the GoogleDriveAccountsUri setting does not
            /// move the token endpoint.
            /// </summary>
            public static readonly String TokenServiceUrl = GoogleDriveStorage.ApiUri + "/oauth2/v4/token";
            public const String Scope = "https://www.googleapis.com/auth/drive";
            public const String ClientId = "YOUR_CLIENT_ID.apps.googleusercontent.com";
            public const String ClientSecret = "YOUR_CLIENT_SECRET";
        }
    }
}
