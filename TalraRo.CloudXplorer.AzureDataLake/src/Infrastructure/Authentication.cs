using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using TalraRo.CloudXplorer.Azure.DataLake.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Auth;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake.Infrastructure
{
    /// <summary>
    /// Azure AD sign-in (authorization code) of Data Lake accounts: one token set per account, in
    /// the account's tenant, refreshed before it expires.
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
            public const string ResourceKeyName = "resource";
            public const string ErrorDescriptionKeyName = "error_description";
            public const string LoginUrl = "https://login.microsoftonline.com";
            public const string CallbackUrl = "urn:ietf:wg:oauth:2.0:oob";
            public const string Resource = "https://datalake.azure.net/";
            public const string ClientAppId = "1950a258-227b-4e31-a9cf-717495945fc2";
        }

        /// <summary>
        /// The sign-in service's address; the setting DataLakeLoginUrl points it elsewhere.
        /// </summary>
        private static string LoginUrl
        {
            get { return (ConfigurationManager.AppSettings["DataLakeLoginUrl"] ?? Constants.LoginUrl).TrimEnd('/'); }
        }

        private Dictionary<IStorageAccount, AuthContext> m_contextCache = new Dictionary<IStorageAccount, AuthContext>();

        private static string GetTenant(IStorageAccount account)
        {
            return string.IsNullOrEmpty(account.AccountInfo.AdditionalInfo) ? "common" : account.AccountInfo.AdditionalInfo;
        }

        private async Task<IDictionary<string, string>> GetAuthorizationCode(HandleRef owner, string tenant)
        {
            string requestUrl = string.Format("{0}/{1}/oauth2/authorize?client_id={2}&response_type=code&redirect_uri={3}&resource={4}",
                LoginUrl, tenant, Constants.ClientAppId, Uri.EscapeDataString(Constants.CallbackUrl), Uri.EscapeDataString(Constants.Resource));

            using (var form = new AuthDialog())
            {
                return await form.DisplayUI(owner, requestUrl, Constants.CallbackUrl, false);
            }
        }

        private async Task<AuthContext> RequestToken(string tenant, IEnumerable<KeyValuePair<string, string>> values)
        {
            var url = string.Format("{0}/{1}/oauth2/token", LoginUrl, tenant);
            using (var client = new HttpClient())
            {
                var response = await client.PostAsync(url, new FormUrlEncodedContent(values));
                string responseString = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    throw new DataLakeStorageException(Properties.Error.AuthenticationFailed) { HttpErrorCode = (int)response.StatusCode };
                }

                var context = JsonConvert.DeserializeObject<AuthContext>(responseString, new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore });
                context.ExpiresAtUtc = DateTime.UtcNow.AddSeconds(context.ExpiresIn);
                context.TenantId = tenant;
                return context;
            }
        }

        private Task<AuthContext> RedeemAuthorizationCode(string tenant, string code)
        {
            return this.RequestToken(tenant, new[]
            {
                new KeyValuePair<string, string>(Constants.ClientIdKeyName, Constants.ClientAppId),
                new KeyValuePair<string, string>(Constants.RedirectUriKeyName, Constants.CallbackUrl),
                new KeyValuePair<string, string>(Constants.CodeKeyName, code),
                new KeyValuePair<string, string>(Constants.ResourceKeyName, Constants.Resource),
                new KeyValuePair<string, string>(Constants.GrantTypeKeyName, "authorization_code"),
            });
        }

        private Task<AuthContext> RefreshToken(AuthContext context)
        {
            return this.RequestToken(context.TenantId, new[]
            {
                new KeyValuePair<string, string>(Constants.ClientIdKeyName, Constants.ClientAppId),
                new KeyValuePair<string, string>(Constants.RefreshTokenKeyName, context.RefreshToken),
                new KeyValuePair<string, string>(Constants.ResourceKeyName, Constants.Resource),
                new KeyValuePair<string, string>(Constants.GrantTypeKeyName, "refresh_token"),
            });
        }

        public Task SignOut(IStorageAccount account)
        {
            lock (m_contextCache)
            {
                m_contextCache.Remove(account);
                IoC.Resolve<IAuthContextManager>().Save();
            }

            return Task.WhenAll();
        }

        public void SetContexts(IEnumerable<Tuple<IStorageAccount, AuthContext>> contexts)
        {
            lock (m_contextCache)
            {
                foreach (var context in contexts)
                {
                    m_contextCache[context.Item1] = context.Item2;
                }
            }
        }

        public IEnumerable<Tuple<IStorageAccount, AuthContext>> GetContexts()
        {
            lock (m_contextCache)
            {
                // A context without a token is a sign-in still running: it is not saved.
                return m_contextCache.Where(x => !string.IsNullOrEmpty(x.Value.AccessToken))
                    .Select(x => new Tuple<IStorageAccount, AuthContext>(x.Key, x.Value)).ToList();
            }
        }

        /// <summary>
        /// The account's tokens: kept ones, refreshed ones when they expire within 5 minutes, else
        /// those of a new sign-in in the browser dialog. An empty context in the cache marks a
        /// sign-in or refresh under way, which other callers wait for.
        /// </summary>
        public async Task<AuthContext> GetContext(HandleRef owner, IStorageAccount account)
        {
            do
            {
                bool shouldWait = false;
                bool needRefresh = false;
                AuthContext context = null;

                lock (m_contextCache)
                {
                    if (m_contextCache.TryGetValue(account, out context))
                    {
                        if (string.IsNullOrEmpty(context.AccessToken))
                        {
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

                if (shouldWait)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
                else if (context != null)
                {
                    if (needRefresh)
                    {
                        try
                        {
                            context = await this.RefreshToken(context);
                            lock (m_contextCache)
                            {
                                m_contextCache[account] = context;
                                IoC.Resolve<IAuthContextManager>().Save();
                            }
                        }
                        catch (Exception)
                        {
                            // A refused refresh forgets the tokens; the next call signs in again.
                            lock (m_contextCache)
                            {
                                m_contextCache.Remove(account);
                            }

                            return null;
                        }
                    }

                    return context;
                }
                else
                {
                    // The dialog runs on its own UI thread, so it can show while the caller's
                    // thread waits.
                    Exception error = null;
                    var tenant = GetTenant(account);
                    var tsc = new TaskCompletionSource<AuthContext>();
                    new AppThread(async () =>
                    {
                        try
                        {
                            var values = await this.GetAuthorizationCode(owner, tenant);
                            if (values != null)
                            {
                                string code;
                                if (values.TryGetValue(Constants.CodeKeyName, out code) && !string.IsNullOrEmpty(code))
                                {
                                    tsc.SetResult(await this.RedeemAuthorizationCode(tenant, code));
                                    return;
                                }

                                string errorDescription;
                                if (values.TryGetValue(Constants.ErrorDescriptionKeyName, out errorDescription))
                                {
                                    throw new DataLakeStorageException(errorDescription);
                                }
                            }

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
                            Application.ExitThread();
                        }
                    }).Run();

                    var ac = await tsc.Task;
                    lock (m_contextCache)
                    {
                        if (ac == null)
                        {
                            m_contextCache.Remove(account);
                            if (error != null)
                            {
                                throw error is AggregateException ? ((AggregateException)error).InnerException : error;
                            }
                        }
                        else
                        {
                            m_contextCache[account] = ac;
                            IoC.Resolve<IAuthContextManager>().Save();
                        }

                        return ac;
                    }
                }
            } while (true);
        }
    }
}
