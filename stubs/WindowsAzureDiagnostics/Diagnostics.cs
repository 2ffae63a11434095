// Stand-in for the Azure SDK 1.x diagnostics configuration: each role instance's configuration is kept as XML in a local store per account, deployment, role and instance.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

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

	public class DiagnosticMonitorConfiguration
	{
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
		private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(DiagnosticMonitorConfiguration));
		private readonly string path;

		public RoleInstanceDiagnosticManager(CloudStorageAccount account, string deploymentId, string roleName, string roleInstanceId)
		{
			path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "wad-control-container",
				account.Credentials.AccountName, deploymentId, roleName, roleInstanceId + ".xml");
		}

		public DiagnosticMonitorConfiguration GetCurrentConfiguration()
		{
			if (!File.Exists(path)) return null;
			using (var stream = File.OpenRead(path))
				return (DiagnosticMonitorConfiguration)Serializer.Deserialize(stream);
		}

		public void SetCurrentConfiguration(DiagnosticMonitorConfiguration configuration)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (var stream = File.Create(path))
				Serializer.Serialize(stream, configuration);
		}
	}
}
