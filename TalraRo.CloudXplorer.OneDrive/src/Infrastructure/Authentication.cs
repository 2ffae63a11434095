using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Auth;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.OneDrive.UI;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.OneDrive.Infrastructure
{
    /// <summary>
    /// OAuth sign-in for OneDrive accounts: keeps one token context per account, refreshes it
    /// before it expires and asks the user to sign in (AuthDialog) when there is none.
    /// </summary>
    internal class Authentication
    {
        public static class Constants
        {
            public const string ClientIdKeyName = "client_id";
            public const string CodeKeyName = "code";
            public const string GrantTypeKeyName = "grant_type";
            public const string RedirectUriKeyName = "redirect_uri";
            public const string RefreshTokenKeyName = "refresh_token";
            public const string ScopeKeyName = "scope";
            public const string ErrorDescriptionKeyName = "error_description";
            /// <summary>
            /// The sign-in service; the appSettings key OneDriveAuthEndpoint replaces it.
            /// </summary>
            public const string AuthenticationServiceBase = "https://login.live.com";
            public const string AuthenticationServicePath = "/oauth20_authorize.srf";
            public const string TokenServicePath = "/oauth20_token.srf";
            public const string SignOutPath = "/oauth20_logout.srf";
            public const string CallbackPath = "/oauth20_desktop.srf";
            public const string Scope = "onedrive.readwrite offline_access";
            public const string ClientId = "YOUR_CLIENT_ID";
            public const string EndpointSettingName = "OneDriveAuthEndpoint";
        }

        private readonly Dictionary<IStorageAccount, AuthContext> m_contextCache = new Dictionary<IStorageAccount, AuthContext>();

        private static string ServiceBase
        {
            get
            {
                var configured = ConfigurationManager.AppSettings[Constants.EndpointSettingName];
                return (string.IsNullOrEmpty(configured) ? Constants.AuthenticationServiceBase : configured).TrimEnd('/');
            }
        }

        private static string CallbackUrl
        {
            get { return ServiceBase + Constants.CallbackPath; }
        }

        private async Task<IDictionary<string, string>> GetAuthorizationCode(HandleRef owner)
        {
            var authorizationUrl = ServiceBase + Constants.AuthenticationServicePath +
                string.Format("?client_id={0}&scope={1}&response_type=code&redirect_uri={2}",
                    Constants.ClientId, Uri.EscapeDataString(Constants.Scope), Uri.EscapeDataString(CallbackUrl));

            using (var form = new AuthDialog())
            {
                return await form.DisplayUI(owner, authorizationUrl, CallbackUrl);
            }
        }

        private static async Task<AuthContext> RequestToken(IEnumerable<KeyValuePair<string, string>> values)
        {
            using (var client = new HttpClient())
            {
                var response = await client.PostAsync(ServiceBase + Constants.TokenServicePath, new FormUrlEncodedContent(values));
                var json = await response.Content.ReadAsStringAsync();

                if (!response.IsSuccessStatusCode)
                    throw new OneDriveStorageException(json) { HttpErrorCode = (int)response.StatusCode };

                var context = JsonConvert.DeserializeObject<AuthContext>(json,
                    new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore });
                context.ExpiresAtUtc = DateTime.UtcNow.AddSeconds(context.ExpiresIn);
                return context;
            }
        }

        private Task<AuthContext> RedeemAuthorizationCode(string code)
        {
            return RequestToken(new[]
            {
                new KeyValuePair<string, string>(Constants.ClientIdKeyName, Constants.ClientId),
                new KeyValuePair<string, string>(Constants.RedirectUriKeyName, CallbackUrl),
                new KeyValuePair<string, string>(Constants.CodeKeyName, code),
                new KeyValuePair<string, string>(Constants.GrantTypeKeyName, "authorization_code"),
            });
        }

        private Task<AuthContext> RefreshToken(AuthContext context)
        {
            return RequestToken(new[]
            {
                new KeyValuePair<string, string>(Constants.ClientIdKeyName, Constants.ClientId),
                new KeyValuePair<string, string>(Constants.RedirectUriKeyName, CallbackUrl),
                new KeyValuePair<string, string>(Constants.RefreshTokenKeyName, context.RefreshToken),
                new KeyValuePair<string, string>(Constants.GrantTypeKeyName, "refresh_token"),
            });
        }

        /// <summary>
        /// Ends the account's session at the service and forgets its tokens.
        /// </summary>
        public async Task SignOut(IStorageAccount account)
        {
            AuthContext context;
            lock (m_contextCache)
            {
                if (!m_contextCache.TryGetValue(account, out context)) return;
            }

            try
            {
                using (var client = new HttpClient())
                {
                    await client.GetAsync(ServiceBase + Constants.SignOutPath + "?client_id=" + Constants.ClientId + "&redirect_uri=" + Uri.EscapeDataString(CallbackUrl));
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }

            lock (m_contextCache)
            {
                m_contextCache.Remove(account);
                IoC.Resolve<IAuthContextManager>().Save();
            }
        }

        public void SetContexts(IEnumerable<Tuple<IStorageAccount, AuthContext>> contexts)
        {
            lock (m_contextCache)
            {
                foreach (var context in contexts)
                    m_contextCache[context.Item1] = context.Item2;
            }
        }

        public IEnumerable<Tuple<IStorageAccount, AuthContext>> GetContexts()
        {
            lock (m_contextCache)
            {
                return m_contextCache.Where(x => !string.IsNullOrEmpty(x.Value.AccessToken))
                    .Select(x => new Tuple<IStorageAccount, AuthContext>(x.Key, x.Value)).ToList();
            }
        }

        /// <summary>
        /// Gets a valid context for the account: the cached one, a refreshed one when it expires
        /// within five minutes, or a new one from the sign-in dialog. Null when sign-in is cancelled.
        /// </summary>
        public async Task<AuthContext> GetContext(HandleRef owner, IStorageAccount account)
        {
            bool needRefresh = false;
            AuthContext context;

            while (true)
            {
                bool shouldWait = false;

                lock (m_contextCache)
                {
                    if (m_contextCache.TryGetValue(account, out context))
                    {
                        if (string.IsNullOrEmpty(context.AccessToken))
                        {
                            // Another call is signing in or refreshing.
                            shouldWait = true;
                        }
                        else if (DateTime.UtcNow > context.ExpiresAtUtc.AddMinutes(-5))
                        {
                            needRefresh = true;
                            m_contextCache[account] = new AuthContext();
                        }
                    }
                    else
                    {
                        m_contextCache[account] = new AuthContext();
                    }
                }

                if (!shouldWait) break;

                await Task.Delay(TimeSpan.FromSeconds(1));
            }

            if (context != null && !needRefresh) return context;

            if (context != null)
            {
                try
                {
                    context = await RefreshToken(context);
                    lock (m_contextCache)
                    {
                        m_contextCache[account] = context;
                        IoC.Resolve<IAuthContextManager>().Save();
                    }
                    return context;
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                    lock (m_contextCache) m_contextCache.Remove(account);
                    return null;
                }
            }

            Exception error = null;
            var tsc = new TaskCompletionSource<AuthContext>();

            // The dialog runs on its own UI thread, so that the caller's thread may keep waiting.
            new AppThread(async () =>
            {
                try
                {
                    var values = await GetAuthorizationCode(owner);
                    string code;
                    string description;

                    if (values != null && values.TryGetValue(Constants.CodeKeyName, out code) && !string.IsNullOrEmpty(code))
                        tsc.SetResult(await RedeemAuthorizationCode(code));
                    else if (values != null && values.TryGetValue(Constants.ErrorDescriptionKeyName, out description))
                        throw new OneDriveStorageException(description);
                    else
                        tsc.SetResult(null);
                }
                catch (Exception ex)
                {
                    error = ex;
                    tsc.TrySetResult(null);
                }
                finally
                {
                    NativeMethods.InternetSetOption(IntPtr.Zero, NativeMethods.INTERNET_OPTION_END_BROWSER_SESSION, IntPtr.Zero, 0);
                    System.Windows.Forms.Application.ExitThread();
                }
            }).Run();

            context = await tsc.Task;

            lock (m_contextCache)
            {
                if (context == null)
                {
                    m_contextCache.Remove(account);
                    if (error != null) throw error;
                    return null;
                }

                m_contextCache[account] = context;
                IoC.Resolve<IAuthContextManager>().Save();
                return context;
            }
        }
    }
}
