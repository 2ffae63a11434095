/*
 * Sets up a WCF Data Services context for an account's table endpoint and signs every outgoing
 * request with the account's shared key. The constructor fixes the base URI, no-tracking merges
 * and type resolution. It then hooks SendingRequest so each request gets default credentials,
 * proxy handling, a version header and a signature.
 */
using System;
using System.Data.Services.Client;
using System.Net;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Services.TableService
{
	public class AzureDataServiceContext : DataServiceContext
	{
		protected IStorageAccount Account { get; private set; }

		private static Uri GetServiceBaseUri(IStorageAccount acc)
		{
			// The check is here because the base constructor needs the URI before the constructor
			// body could validate acc.
			if (acc == null)
			{
				throw new ArgumentNullException("acc");
			}

			return UriHelper.ConstructTableUri(acc);
		}

		public AzureDataServiceContext(IStorageAccount acc) : base(GetServiceBaseUri(acc))
		{
			Account = acc;

			IgnoreMissingProperties = true;
			MergeOption = MergeOption.NoTracking;
			// Feed type names ending in ".Tables", or the development storage table type, become
			// TableStorageTable; every other entry is read as a generic TableEntity.
			ResolveType = (type => ((type.EndsWith(".Tables", StringComparison.Ordinal) || type.Equals("Microsoft.WindowsAzure.DevelopmentStorage.Store.Table", StringComparison.Ordinal))) ? typeof(TableStorageTable) : typeof(TableEntity));

			SendingRequest += DataContextSendingRequest;
		}

		void DataContextSendingRequest(object sender, SendingRequestEventArgs e)
		{
			var request = e.Request as HttpWebRequest;
			request.UseDefaultCredentials = true;

			// DefaultCredentials is not sufficient when the user is authenticated behind a proxy; the ICredentials need to be explicitly
			// passed into the proxy
			if (request.Proxy != null)
			{
				if (request.Proxy.IsBypassed(request.RequestUri))
				{
					// Bypassed destinations are sent directly, with no proxy at all.
					request.Proxy = null;
				}
				else
				{
					var proxyUri = request.Proxy.GetProxy(request.RequestUri);
					if (proxyUri != null)
					{
						request.Proxy = new WebProxy(proxyUri) {UseDefaultCredentials = true};
					}
				}
			}

			request.Headers.Add("x-ms-version", RequestHelper.GetTableStorageRequestVersion(request.RequestUri));
			
			// The account key is stored as Base64 and decoded here; signing runs last, after the
			// proxy and version header are set.
			var credentials = new SharedKeyLiteCredentials(Account.AccountName, Convert.FromBase64String(Account.AccountKey));
			credentials.SignRequest(request, Account.AccountName);
		}
	}
}
