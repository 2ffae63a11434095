// Stand-in for the Azure SDK 1.x diagnostics configuration: each role instance's configuration is kept as XML in the blob
// <deploymentId>/<roleName>/<instanceId> of the container wad-control-container in the account's blob service (Shared Key REST).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.WindowsAzure
{
	public class StorageCredentialsAccountAndKey
	{
		public StorageCredentialsAccountAndKey(string accountName, string key)
		{
			AccountName = accountName;
			Key = key;
		}

		public string AccountName { get; }
		public string Key { get; }
	}

	public class CloudStorageAccount
	{
		public CloudStorageAccount(StorageCredentialsAccountAndKey credentials, bool useHttps)
		{
			Credentials = credentials;
			UseHttps = useHttps;
		}

		public StorageCredentialsAccountAndKey Credentials { get; }
		public bool UseHttps { get; }
	}
}

namespace Microsoft.WindowsAzure.Diagnostics
{
	public enum LogLevel { Undefined, Critical, Error, Warning, Information, Verbose }

	public abstract class DiagnosticDataBufferConfiguration
	{
		public int BufferQuotaInMB { get; set; }
		public TimeSpan ScheduledTransferPeriod { get; set; }
	}

	public class BasicLogsBufferConfiguration : DiagnosticDataBufferConfiguration
	{
		public LogLevel ScheduledTransferLogLevelFilter { get; set; }
	}

	public class WindowsEventLogsBufferConfiguration : DiagnosticDataBufferConfiguration
	{
		public LogLevel ScheduledTransferLogLevelFilter { get; set; }
		public List<string> DataSources { get; set; } = new List<string>();
	}

	public class PerformanceCounterConfiguration
	{
		public string CounterSpecifier { get; set; }
		public TimeSpan SampleRate { get; set; }
	}

	public class PerformanceCountersBufferConfiguration : DiagnosticDataBufferConfiguration
	{
		public List<PerformanceCounterConfiguration> DataSources { get; set; } = new List<PerformanceCounterConfiguration>();
	}

	public class DirectoryConfiguration
	{
		public string Container { get; set; }
		public string Path { get; set; }
		public int DirectoryQuotaInMB { get; set; }
	}

	public class DirectoriesBufferConfiguration : DiagnosticDataBufferConfiguration
	{
		public List<DirectoryConfiguration> DataSources { get; set; } = new List<DirectoryConfiguration>();
	}

	public class DiagnosticMonitorConfiguration
	{
		public DirectoriesBufferConfiguration Directories { get; set; } = new DirectoriesBufferConfiguration();
		public int OverallQuotaInMB { get; set; }
		public TimeSpan ConfigurationChangePollInterval { get; set; } = TimeSpan.FromMinutes(1);
		public BasicLogsBufferConfiguration Logs { get; set; } = new BasicLogsBufferConfiguration();
		public BasicLogsBufferConfiguration DiagnosticInfrastructureLogs { get; set; } = new BasicLogsBufferConfiguration();
		public WindowsEventLogsBufferConfiguration WindowsEventLog { get; set; } = new WindowsEventLogsBufferConfiguration();
		public PerformanceCountersBufferConfiguration PerformanceCounters { get; set; } = new PerformanceCountersBufferConfiguration();
	}
}

namespace Microsoft.WindowsAzure.Diagnostics.Management
{
	/// <summary>Reads and writes one role instance's configuration; null when none was ever written.</summary>
	public class RoleInstanceDiagnosticManager
	{
		private const string Container = "wad-control-container";
		private static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(DiagnosticMonitorConfiguration));

		/// <summary>
		/// The setting BlobServiceUrl moves the blob host, path-style (address/account/...), as for AzureXplorer's storage services; read once.
		/// Mono empties AppSettings once System.Web is loaded, so the configuration file is read when they come back empty.
		/// </summary>
		private static readonly string BlobServiceUrl = ConfigurationManager.AppSettings["BlobServiceUrl"] ?? Setting("BlobServiceUrl");

		private static string Setting(string key)
		{
			var file = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
			return File.Exists(file) ? XDocument.Load(file).Root.Elements("appSettings").Elements("add")
				.Where(e => (string)e.Attribute("key") == key).Select(e => (string)e.Attribute("value")).FirstOrDefault() : null;
		}

		private readonly StorageCredentialsAccountAndKey credentials;
		private readonly string service;
		private readonly string blob;

		public RoleInstanceDiagnosticManager(CloudStorageAccount account, string deploymentId, string roleName, string roleInstanceId)
		{
			credentials = account.Credentials;
			service = BlobServiceUrl != null ? BlobServiceUrl.TrimEnd('/') + "/" + credentials.AccountName
				: (account.UseHttps ? "https://" : "http://") + credentials.AccountName + ".blob.core.windows.net";
			blob = deploymentId + "/" + roleName + "/" + roleInstanceId;
		}

		public DiagnosticMonitorConfiguration GetCurrentConfiguration()
		{
			try
			{
				using (var response = Send("GET", Container + "/" + blob, null))
				using (var stream = response.GetResponseStream())
					return (DiagnosticMonitorConfiguration)Serializer.ReadObject(stream);
			}
			catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
			{
				return null;
			}
		}

		public void SetCurrentConfiguration(DiagnosticMonitorConfiguration configuration)
		{
			var body = new MemoryStream();
			Serializer.WriteObject(body, configuration);
			try
			{
				Send("PUT", Container + "/" + blob, body.ToArray()).Close();
			}
			catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
			{
				// The container is made with the first configuration.
				Send("PUT", Container + "?restype=container", new byte[0]).Close();
				Send("PUT", Container + "/" + blob, body.ToArray()).Close();
			}
		}

		/// <summary>One request signed with the account's key (Shared Key, version 2009-09-19).</summary>
		private HttpWebResponse Send(string method, string path, byte[] body)
		{
			var request = (HttpWebRequest)WebRequest.Create(service + "/" + path);
			request.Method = method;
			request.Headers["x-ms-date"] = DateTime.UtcNow.ToString("R", CultureInfo.InvariantCulture);
			request.Headers["x-ms-version"] = "2009-09-19";
			if (body != null && body.Length > 0)
			{
				request.ContentType = "application/xml";
				request.Headers["x-ms-blob-type"] = "BlockBlob";
			}
			var headers = request.Headers.AllKeys.Where(k => k.StartsWith("x-ms-")).OrderBy(k => k, StringComparer.Ordinal).Select(k => k + ":" + request.Headers[k] + "\n");
			var query = request.RequestUri.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(q => "\n" + q.Replace('=', ':'));
			var toSign = method + "\n\n\n" + (body == null ? "" : body.Length.ToString(CultureInfo.InvariantCulture)) + "\n\n" + request.ContentType + "\n\n\n\n\n\n\n"
				+ string.Concat(headers) + "/" + credentials.AccountName + request.RequestUri.AbsolutePath + string.Concat(query);
			using (var hmac = new HMACSHA256(Convert.FromBase64String(credentials.Key)))
				request.Headers["Authorization"] = "SharedKey " + credentials.AccountName + ":" + Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(toSign)));
			if (body != null)
			{
				request.ContentLength = body.Length;
				using (var stream = request.GetRequestStream())
					stream.Write(body, 0, body.Length);
			}
			return (HttpWebResponse)request.GetResponse();
		}
	}
}
