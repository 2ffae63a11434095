using System;
using System.Globalization;
using Microsoft.Win32;
using TalraRo.Licensing.Helpers;
using Xunit;

namespace CloudXplorer.Tests
{
	[Collection("IoC")]
	public class LicenseHelperTests
	{
		// The first-use date the evaluation monitor reads and records.
		private const string EvaluationKey = @"Software\TalraRo Software\Evaluation\CLDX";

		[Theory]
		[InlineData(29, true)]
		[InlineData(30, false)]
		public void TrialIsValidUpToDayThirtyOfUse(int daysSinceFirstUse, bool valid)
		{
			var firstUse = DateTime.Today.AddDays(-daysSinceFirstUse);
			WithFirstUse(firstUse, () =>
			{
				Assert.Equal(valid, LicenseHelper.HasValidLicense());
				Assert.True(LicenseHelper.IsEvaluation(out var licenseKey));
				Assert.Null(licenseKey);
				Assert.Equal(firstUse.AddDays(30), LicenseHelper.GetEvaluationExpirationDate());
			});
		}

		/// <summary>Runs a check with the trial's first-use date set as a user's machine would have it.</summary>
		internal static void WithFirstUse(DateTime firstUse, Action check)
		{
			// Mono's registry drops a key held open while another handle to it closes, so each
			// access opens and closes its own handle.
			object saved;
			using (var key = Registry.CurrentUser.CreateSubKey(EvaluationKey))
			{
				saved = key.GetValue("FirstUse");
				key.SetValue("FirstUse", firstUse.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
			}
			try
			{
				check();
			}
			finally
			{
				using (var key = Registry.CurrentUser.CreateSubKey(EvaluationKey))
				{
					if (saved == null)
						key.DeleteValue("FirstUse");
					else
						key.SetValue("FirstUse", saved);
				}
			}
		}

		[Fact]
		public void InstallLicenseIsRefusedAndLeavesTheTrial()
		{
			Assert.False(LicenseHelper.InstallLicense(true, "AAAA-BBBB-CCCC-DDDD"));
			LicenseHelper.ReloadLicense();
			Assert.Null(LicenseHelper.GetLicense());
			Assert.False(LicenseHelper.IsPerServer);
		}
	}
}
