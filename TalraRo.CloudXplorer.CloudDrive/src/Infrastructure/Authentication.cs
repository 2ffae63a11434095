/*
 * Keeps OAuth token contexts per storage account in memory and obtains them on demand. GetContext
 * returns a cached token, refreshes one that is within five minutes of expiry, or runs an
 * interactive sign-in through AuthDialog on a separate thread and redeems the returned code. The
 * dictionary is both the cache and the lock. An AuthContext with an empty AccessToken acts as a
 * placeholder: a sign-in or refresh for that account is running, and other callers poll until it
 * ends. After each successful change, IAuthContextManager.Save is called. SetContexts and
 * GetContexts let the saved state be loaded and read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.CloudDrive.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Auth;
using TalraRo.CloudXplorer.Common.Helpers;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.CloudDrive.Infrastructure
{
	internal class Authentication
	{
		/// <summary>
		/// Form field names for the token endpoint, plus endpoint URLs that come from app settings
		/// when present and from built-in defaults otherwise.
		/// </summary>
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
			public static readonly string AuthenticationServiceUrl = System.Configuration.ConfigurationManager.AppSettings["CloudDriveAuthUrl"] ?? "https://www.amazon.com/ap/oa";
			/// <summary>
			/// Sent as redirect_uri in both the authorization request and the code redemption;
			/// OAuth requires the two values to match.
			/// </summary>
			public const string CallbackUrl = "https://localhost";
			public static readonly string TokenServiceUrl = System.Configuration.ConfigurationManager.AppSettings["CloudDriveTokenUrl"] ?? "https://api.amazon.com/auth/o2/token";
			public const string Scope = "clouddrive:read_all clouddrive:write";
			public const string ClientAppId = "YOUR_CLIENT_ID";
			public const string ClientSecret = "YOUR_CLIENT_SECRET";
		}

		/// <summary>
		/// Also serves as the lock object for every read and write of the cache, because requests
		/// for one account can overlap.
		/// </summary>
		private Dictionary<IStorageAccount, AuthContext> m_contextCache = new Dictionary<IStorageAccount, AuthContext>();

		/// <summary>
		/// Builds the authorization URL and shows the sign-in dialog. It returns the key/value
		/// pairs that the dialog reports, which GetContext checks for "code" or
		/// "error_description". The dialog is disposed after the await completes.
		/// </summary>
		async private Task<IDictionary<string, string>> GetAuthorizationCode(HandleRef owner)
		{
			string requestUrl =
				string.Format("{0}?client_id={1}&scope={2}&response_type=code&redirect_uri={3}",
				              Constants.AuthenticationServiceUrl, Constants.ClientAppId, Constants.Scope,
				              Constants.CallbackUrl);

			using (var form = new AuthDialog())
			{
				return await form.DisplayUI(owner, requestUrl, Constants.CallbackUrl, false);
			}
		}

		/// <summary>
		/// Exchanges an authorization code for tokens. A non-success status throws
		/// CloudDriveStorageException carrying the HTTP status.
		/// </summary>
		async private Task<AuthContext> RedeemAuthorizationCode(string code)
		{
			using (var client = new HttpClient())
			{
				var contentValues = new KeyValuePair<string, string>[]
				{
					new KeyValuePair<string, string>(Constants.ClientIdKeyName, Constants.ClientAppId),
					new KeyValuePair<string, string>(Constants.RedirectUriKeyName, Constants.CallbackUrl),
					new KeyValuePair<string, string>(Constants.ClientSecretKeyName, Constants.ClientSecret),
					new KeyValuePair<string, string>(Constants.CodeKeyName, code),
					new KeyValuePair<string, string>(Constants.GrantTypeKeyName, "authorization_code"),
				};

				var content = new FormUrlEncodedContent(contentValues);

				var response = await client.PostAsync(Constants.TokenServiceUrl, content);

				string responseString = await response.Content.ReadAsStringAsync();
				if (!response.IsSuccessStatusCode)
				{
					throw new CloudDriveStorageException(Properties.Error.AuthenticationFailed) { HttpErrorCode = (int)response.StatusCode };
				}

				var context = JsonConvert.DeserializeObject<AuthContext>(responseString, new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore });
				// Converts the relative lifetime to an absolute time: ExpiresIn of 3600 yields a
				// time one hour after the response arrived.
				context.ExpiresAtUtc = DateTime.UtcNow.AddSeconds(context.ExpiresIn);
				return context;
			}
		}

		/// <summary>
		/// Same exchange as RedeemAuthorizationCode but with the refresh_token grant and no
		/// redirect_uri; it returns a new context, which the caller stores.
		/// </summary>
		async private Task<AuthContext> RefreshToken(AuthContext context)
		{
			using (var client = new HttpClient())
			{
				var contentValues = new KeyValuePair<string, string>[]
				{
					new KeyValuePair<string, string>(Constants.ClientIdKeyName, Constants.ClientAppId),
					new KeyValuePair<string, string>(Constants.ClientSecretKeyName, Constants.ClientSecret),
					new KeyValuePair<string, string>(Constants.RefreshTokenKeyName, context.RefreshToken),
					new KeyValuePair<string, string>(Constants.GrantTypeKeyName, "refresh_token"),
				};

				var content = new FormUrlEncodedContent(contentValues);

				var response = await client.PostAsync(Constants.TokenServiceUrl, content);

				string responseString = await response.Content.ReadAsStringAsync();
				if (!response.IsSuccessStatusCode)
				{
					throw new CloudDriveStorageException(Properties.Error.AuthenticationFailed) { HttpErrorCode = (int)response.StatusCode };
				}

				var resultContext = JsonConvert.DeserializeObject<AuthContext>(responseString, new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore });
				resultContext.ExpiresAtUtc = DateTime.UtcNow.AddSeconds(resultContext.ExpiresIn);
				return resultContext;
			}
		}

		public Task SignOut(IStorageAccount account)
		{
			lock (m_contextCache)
			{
				m_contextCache.Remove(account);
				IoC.Resolve<IAuthContextManager>().Save();
			}

			// With no tasks, WhenAll returns an already completed task, because the work above is
			// synchronous.
			return Task.WhenAll();
		}

		/// <summary>
		/// Merges into the cache: an incoming account overwrites its entry, and accounts not in the
		/// input keep theirs.
		/// </summary>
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
				// Copies the entries under the lock, so callers can enumerate the result while the
				// cache changes.
				return new List<Tuple<IStorageAccount, AuthContext>>(
					m_contextCache.Select(x => new Tuple<IStorageAccount, AuthContext>(x.Key, x.Value)));
			}
		}

		/// <summary>
		/// Loops until it can return a context. It waits while a placeholder is present, refreshes
		/// a nearly expired token, or runs a sign-in when the account has no entry. It returns null
		/// when a refresh fails or a sign-in is cancelled, and throws when the sign-in reports an
		/// error.
		/// </summary>
		async public Task<AuthContext> GetContext(HandleRef owner, IStorageAccount account)
		{
			bool shouldWait = false;

			do
			{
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
							// Refresh starts five minutes before ExpiresAtUtc: with expiry at
							// 12:00:00, a call at 11:55:01 refreshes. The placeholder makes
							// concurrent callers wait, while the local context keeps the old
							// refresh token for the request.
							needRefresh = true;
							m_contextCache[account] = new AuthContext();
						}
					}
					else
					{
						// Claims the account with a placeholder; context stays null, so this
						// caller takes the sign-in branch below.
						m_contextCache[account] = new AuthContext();
					}
				}

				if (shouldWait)
				{
					shouldWait = false;
					// After the delay the loop reads the cache again, and finds either the
					// finished context or no entry.
					await Task.Delay(TimeSpan.FromSeconds(1));
				}
				else if (context != null)
				{
					if (needRefresh)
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
						catch (Exception)
						{
							// Removing the entry, instead of leaving the placeholder, lets the
							// next call start a fresh sign-in rather than wait forever.
							lock (m_contextCache)
							{
								m_contextCache.Remove(account);
							}
							return null;
						}
					}

					return context;
				}
				else	// we can get a context as there is no context in the cache
				{
					Exception error = null;
					// The result is always set, to null on failure, never faulted; any exception
					// travels separately in error.
					var tsc = new TaskCompletionSource<AuthContext>();

					new AppThread(async () =>
					{
						try
						{
							var values = await GetAuthorizationCode(owner);
							if (values != null)
							{
								string code;
								// An empty or absent code with no error_description falls through
								// to a null result, the same as a cancelled dialog.
								if (values.TryGetValue("code", out code) && !string.IsNullOrEmpty(code))
								{
									tsc.SetResult(await RedeemAuthorizationCode(code));
									return;
								}

								string errorDescription;
								if (values.TryGetValue("error_description", out errorDescription))
								{
									throw new CloudDriveStorageException(errorDescription);
								}
							}

							tsc.SetResult(null);
						}
						catch (Exception ex)
						{
							error = ex;
							tsc.SetResult(null);
						}
						finally
						{
							// End the browser session so that no browser process lingers after authentication
							NativeMethods.InternetSetOption(IntPtr.Zero, NativeMethods.INTERNET_OPTION_END_BROWSER_SESSION, IntPtr.Zero, 0);
							// Ends the message loop of the thread running this delegate after the
							// result has been set.
							Application.ExitThread();
						}
					}).Run();

					var ac = await tsc.Task;

					lock (m_contextCache)
					{
						if (ac == null)
						{
							// Dropping the placeholder lets later calls try again.
							m_contextCache.Remove(account);
							if (error != null)
							{
								// Throws the first inner exception when an AggregateException was
								// captured, so callers see the underlying error.
								throw error is AggregateException ? ((AggregateException) error).InnerException : error;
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
