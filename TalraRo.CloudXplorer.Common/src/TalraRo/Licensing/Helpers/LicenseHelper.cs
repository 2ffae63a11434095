/*
 * Finds and checks the product license. An installed key is looked up machine-wide first, then per
 * user, and is cached. Without a license, or with one whose product info holds an EXP date, the
 * app counts as an evaluation. That evaluation ends at the EXP date or after a trial period
 * tracked by RegistryEvaluationMonitor. ReloadLicense refreshes a cached license, for example
 * after InstallLicense.
 */
using System;
using System.Globalization;
using System.IO;

namespace TalraRo.Licensing.Helpers
{
	public static class LicenseHelper
	{
		private const int TrialDays = 30;
		private const string EvaluationPassword = "CLDX";
		private const string LicenseFileName = @"TalraRo Software\CloudXplorer\license.xml";
		private const string ExtendedExpirationPrefix = "EXP";

		#region LICENSE_PARAMETERS
		private const string LICENSE_PARAMETERS = @"<EncryptedLicenseParameters>
				<ProductName>CLDX</ProductName>
				<RSAKeyValue>
				<Modulus>rrt/KamoI2Ca+Qy3DrCjxgoFKx3L7T+O0L7V6yk1tgTNHAYLQI7bueluStKdjk64yAyaxZjJlyMHGbrmTz5A/BLd0aNXHy62Va3q4NcbltXZl1PMm/p/CWHSAHY3aamoBfBl06OcOvbzmwbIPZeRhp8XArA8xIBxGHcCBwRzLaM=</Modulus>
				<Exponent>AQAB</Exponent>
				</RSAKeyValue>
				<DesignSignature>LkBWE9EPdasXLrMVprJxSTwj1YFPLd6li0CkBrfg2IJatXoeFBjD3Xv4qBpOebnI0d4sMbhvFwDSksIJFmPBaQ8g1ELzFDzKuzvf8MffhNPlnj6XQn5TbSA6eENnE4ZA6nDr/F4lr8P8n7JHCZFco62PpC8rPlFqAuQMQSNOPhM=</DesignSignature>
				<RuntimeSignature>mRqXph9BuElFzlDm9ZFYcpQqcjj3ufHnqBL8X/uYIqN8R3084N/DjnVoWNoFfceUm7lQzrMI9GYF0+AHCWMu2qjXaDj9vsRnDfza33LrpKnO792FZsKa1mJY8/BHUWx6zjPUM5xu5EerSKzWNgj5hPCY+RX7vJ0eNFJn74D5KYU=</RuntimeSignature>
				<KeyStrength>7</KeyStrength>
				<TextEncoding>Base32</TextEncoding>
				<ShortSerialNo>False</ShortSerialNo>
			</EncryptedLicenseParameters>";
		#endregion

		/// <summary>
		/// This becomes true when a license is found in the common application data folder.
		/// </summary>
		public static bool IsPerServer { get; private set; }

		private static EncryptedLicense License { get; set; }

		/// <summary>
		/// The fixed relative path is joined to the chosen special folder, so one license file name
		/// serves both the per-user and the machine-wide location.
		/// </summary>
		private static string GetLicensePath(Environment.SpecialFolder folder)
		{
			return Path.Combine(Environment.GetFolderPath(folder), LicenseFileName);
		}

		public static bool InstallLicense(bool isUserLicense, string licenseKey)
		{
			// The provider receives the embedded parameters before installing, and a non-null
			// result counts as success.
			EncryptedLicenseProvider.SetParameters(LICENSE_PARAMETERS);
			// User licenses go under ApplicationData and the others under CommonApplicationData,
			// the folder that ReloadLicense searches first.
			var perUserLicenseSpecialFolder = isUserLicense ? Environment.SpecialFolder.ApplicationData : Environment.SpecialFolder.CommonApplicationData;
			var licenseProvider = new EncryptedLicenseProvider();
			return licenseProvider.InstallLicense(GetLicensePath(perUserLicenseSpecialFolder), licenseKey) != null;
		}

		public static EncryptedLicense GetLicense()
		{
			// The license is loaded lazily. While no license is found, every call runs the lookup
			// again.
			if (License == null)
			{
				ReloadLicense();
			}
			return License;
		}

		public static void ReloadLicense()
		{
			EncryptedLicenseProvider licenseProvider = new EncryptedLicenseProvider();
			License = licenseProvider.GetLicense(LICENSE_PARAMETERS, GetLicensePath(Environment.SpecialFolder.CommonApplicationData));
			if (License == null)
			{
				License = licenseProvider.GetLicense(LICENSE_PARAMETERS, GetLicensePath(Environment.SpecialFolder.ApplicationData));
			}
			else
			{
				IsPerServer = true;
			}
		}

		public static DateTime GetEvaluationExpirationDate()
		{
			var license = GetLicense();
			DateTime expirationDate;
			// Product info must be the prefix, matched case-insensitively, followed by exactly
			// eight digits in yyyyMMdd form, which makes 11 characters. Anything else falls
			// through to the trial period.
			if (license != null
				&& !String.IsNullOrEmpty(license.ProductInfo)
				&& license.ProductInfo.StartsWith(ExtendedExpirationPrefix, StringComparison.OrdinalIgnoreCase)
				&& license.ProductInfo.Length == ExtendedExpirationPrefix.Length + 8
				&& DateTime.TryParseExact
					(license.ProductInfo.Substring(ExtendedExpirationPrefix.Length),
						"yyyyMMdd", CultureInfo.InvariantCulture,
						DateTimeStyles.AssumeUniversal, out expirationDate))
			{
				return expirationDate;
			}
			// Without a dated license, the evaluation ends TrialDays (30) days after the first use
			// date recorded for the evaluation password.
			return new RegistryEvaluationMonitor(EvaluationPassword).FirstUseDate.AddDays(TrialDays);
		}

		public static bool IsEvaluation(out string licenseKey)
		{
			licenseKey = null;
			var license = GetLicense();
			if (license != null)
				licenseKey = license.LicenseKey;

			// Only a missing license, or one whose product info starts with the prefix, counts as
			// an evaluation, and any date is not checked here. A found key is still returned so it
			// can be shown.
			return license == null ||
				   (!String.IsNullOrEmpty(license.ProductInfo)
					   && license.ProductInfo.StartsWith(ExtendedExpirationPrefix, StringComparison.OrdinalIgnoreCase));
		}

		public static bool HasValidLicense()
		{
			var license = GetLicense();
			// A license with empty product info is valid without limit. A prefixed license is
			// valid until its date is later than the current UTC time, and any other product info
			// is invalid. Without a license, the trial holds while the days in use are at most 30,
			// so day 30 passes and day 31 fails.
			return license != null
					? string.IsNullOrEmpty(license.ProductInfo) ||
					 (license.ProductInfo.StartsWith(ExtendedExpirationPrefix, StringComparison.OrdinalIgnoreCase)
						&& license.ProductInfo.Length == ExtendedExpirationPrefix.Length + 8
						&& (DateTime.TryParseExact(license.ProductInfo.Substring(ExtendedExpirationPrefix.Length), "yyyyMMdd", CultureInfo.InvariantCulture,
							DateTimeStyles.AssumeUniversal, out var expirationDate) && expirationDate > DateTime.UtcNow))
					: new RegistryEvaluationMonitor(EvaluationPassword).DaysInUse <= TrialDays;
		}
	}
}
