using System;
using System.Globalization;
using System.IO;

namespace TalraRo.Licensing.Helpers
{
	/// <summary>
	/// Licence and trial checks of AzureXplorer. The licence file is looked up first in the
	/// machine-wide data folder, then in the per-user one; without a licence the 30-day trial runs.
	/// </summary>
	public static class LicenseHelper
	{
		private const int TrialDays = 30;
		private const string EvaluationPassword = "AzureXplorer";
		private const string LicenseFileName = @"TalraRo Software\AzureXplorer\license.xml";
		private const string ExtendedExpirationPrefix = "EXP";
		private const string LICENSE_PARAMETERS = @"<EncryptedLicenseParameters><ProductName>AzureXplorer</ProductName></EncryptedLicenseParameters>";

		private static EncryptedLicense License { get; set; }

		private static string GetLicensePath(Environment.SpecialFolder folder)
		{
			return Path.Combine(Environment.GetFolderPath(folder), LicenseFileName);
		}

		/// <summary>
		/// Installs a per-user key; true only when the provider accepts it and returns a licence.
		/// </summary>
		public static bool InstallLicense(string licenseKey)
		{
			EncryptedLicenseProvider.SetParameters(LICENSE_PARAMETERS);
			var licenseProvider = new EncryptedLicenseProvider();
			return licenseProvider.InstallLicense(GetLicensePath(Environment.SpecialFolder.ApplicationData), licenseKey) != null;
		}

		public static EncryptedLicense GetLicense()
		{
			if (License == null)
			{
				ReloadLicense();
			}
			return License;
		}

		/// <summary>
		/// The machine-wide licence takes precedence over the per-user one.
		/// </summary>
		public static void ReloadLicense()
		{
			var licenseProvider = new EncryptedLicenseProvider();
			License = licenseProvider.GetLicense(LICENSE_PARAMETERS, GetLicensePath(Environment.SpecialFolder.CommonApplicationData))
				?? licenseProvider.GetLicense(LICENSE_PARAMETERS, GetLicensePath(Environment.SpecialFolder.ApplicationData));
		}

		/// <summary>
		/// A licence whose ProductInfo is "EXP" plus a yyyyMMdd date ends on that date; otherwise the
		/// end is the first-use date recorded for the trial plus 30 days.
		/// </summary>
		public static DateTime GetEvaluationExpirationDate()
		{
			DateTime expirationDate;
			if (TryGetExtendedExpiration(GetLicense(), out expirationDate))
			{
				return expirationDate;
			}
			return new RegistryEvaluationMonitor(EvaluationPassword).FirstUseDate.AddDays(TrialDays);
		}

		/// <summary>
		/// An evaluation when no licence is found or when the licence carries an "EXP" expiry.
		/// </summary>
		public static bool IsEvaluation(out string licenseKey)
		{
			var license = GetLicense();
			licenseKey = license != null ? license.LicenseKey : null;
			return license == null ||
				   (!String.IsNullOrEmpty(license.ProductInfo)
					   && license.ProductInfo.StartsWith(ExtendedExpirationPrefix, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// A licence with empty ProductInfo never expires; an "EXP" licence is valid until its date
		/// in UTC. Without a licence, the trial is valid up to and including day 30 of use.
		/// </summary>
		public static bool HasValidLicense()
		{
			var license = GetLicense();
			DateTime expirationDate;
			return license != null
				? string.IsNullOrEmpty(license.ProductInfo) || (TryGetExtendedExpiration(license, out expirationDate) && expirationDate > DateTime.UtcNow)
				: new RegistryEvaluationMonitor(EvaluationPassword).DaysInUse <= TrialDays;
		}

		private static bool TryGetExtendedExpiration(EncryptedLicense license, out DateTime expirationDate)
		{
			expirationDate = DateTime.MinValue;
			return license != null
				&& !String.IsNullOrEmpty(license.ProductInfo)
				&& license.ProductInfo.StartsWith(ExtendedExpirationPrefix, StringComparison.OrdinalIgnoreCase)
				&& license.ProductInfo.Length == ExtendedExpirationPrefix.Length + 8
				&& DateTime.TryParseExact(license.ProductInfo.Substring(ExtendedExpirationPrefix.Length), "yyyyMMdd",
					CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out expirationDate);
		}
	}
}
