// Stand-in for the encrypted-licence library, which no registry serves. It finds and installs no
// licence, ever: every key is refused and every lookup comes back empty, so the trial is what runs.
namespace TalraRo.Licensing
{
	public class EncryptedLicense
	{
		public string ProductInfo { get; set; }

		public string LicenseKey { get; set; }
	}

	public class EncryptedLicenseProvider
	{
		public static void SetParameters(string parameters)
		{
		}

		/// <summary>Refuses every key: no licence is written and null is returned.</summary>
		public EncryptedLicense InstallLicense(string licenseFile, string licenseKey)
		{
			return null;
		}

		/// <summary>Finds no licence.</summary>
		public EncryptedLicense GetLicense(string parameters, string licenseFile)
		{
			return null;
		}
	}
}
