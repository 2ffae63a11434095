using System;
using System.Globalization;
using System.IO;

namespace TalraRo.Licensing.Helpers
{
    /// <summary>
    /// TableXplorer's licence and trial checks. The licence file is looked up first in the
    /// machine-wide data folder, then in the per-user one. The tree does not hold TableXplorer's
    /// licence parameters (key pair and signatures), so only the product name is given here.
    /// </summary>
    public static class LicenseHelper
    {
        private const int TrialDays = 30;
        private const string EvaluationPassword = "TableXplorer";
        private const string LicenseFileName = @"TalraRo Software\TableXplorer\license.xml";
        private const string ExtendedExpirationPrefix = "EXP";

        private const string LICENSE_PARAMETERS = @"<EncryptedLicenseParameters>
                <ProductName>TableXplorer</ProductName>
            </EncryptedLicenseParameters>";

        public static bool IsPerServer { get; private set; }

        private static EncryptedLicense License { get; set; }

        private static string GetLicensePath(Environment.SpecialFolder folder)
        {
            return Path.Combine(Environment.GetFolderPath(folder), LicenseFileName);
        }

        /// <summary>
        /// Per-user keys go under ApplicationData and machine-wide keys under
        /// CommonApplicationData. Returns true only when the provider returns a licence.
        /// </summary>
        public static bool InstallLicense(bool isUserLicense, string licenseKey)
        {
            EncryptedLicenseProvider.SetParameters(LICENSE_PARAMETERS);
            var folder = isUserLicense ? Environment.SpecialFolder.ApplicationData : Environment.SpecialFolder.CommonApplicationData;
            var licenseProvider = new EncryptedLicenseProvider();
            return licenseProvider.InstallLicense(GetLicensePath(folder), licenseKey) != null;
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
        /// The machine-wide licence takes precedence; IsPerServer is true only when it is found.
        /// </summary>
        public static void ReloadLicense()
        {
            var licenseProvider = new EncryptedLicenseProvider();
            License = licenseProvider.GetLicense(LICENSE_PARAMETERS, GetLicensePath(Environment.SpecialFolder.CommonApplicationData));
            IsPerServer = License != null;
            if (License == null)
            {
                License = licenseProvider.GetLicense(LICENSE_PARAMETERS, GetLicensePath(Environment.SpecialFolder.ApplicationData));
            }
        }

        /// <summary>
        /// A licence whose ProductInfo is "EXP" plus a yyyyMMdd date ends on that date; otherwise
        /// the trial ends 30 days after the first use.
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
        /// An evaluation when no licence is found or the licence carries an "EXP" expiry.
        /// </summary>
        public static bool IsEvaluation(out string licenseKey)
        {
            licenseKey = null;
            var license = GetLicense();
            if (license != null)
            {
                licenseKey = license.LicenseKey;
            }
            return license == null ||
                   (!String.IsNullOrEmpty(license.ProductInfo) &&
                    license.ProductInfo.StartsWith(ExtendedExpirationPrefix, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A licence with empty ProductInfo never expires; an "EXP" licence is valid until its
        /// date. Without a licence, the trial is valid up to and including day 30 of use.
        /// </summary>
        public static bool HasValidLicense()
        {
            var license = GetLicense();
            DateTime expirationDate;
            return license != null
                ? string.IsNullOrEmpty(license.ProductInfo) ||
                  (TryGetExtendedExpiration(license, out expirationDate) && expirationDate > DateTime.UtcNow)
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
