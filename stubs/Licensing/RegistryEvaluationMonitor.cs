// Stand-in for the licence library's evaluation monitor: records the first-use date in the
// registry under the evaluation password and counts the days of use since then, the first day
// being day 1.
using System;
using System.Globalization;
using Microsoft.Win32;

namespace TalraRo.Licensing
{
	public class RegistryEvaluationMonitor
	{
		private const string KeyPath = @"Software\TalraRo Software\Evaluation\";
		private const string DateFormat = "yyyyMMdd";

		public RegistryEvaluationMonitor(string password)
		{
			using (var key = Registry.CurrentUser.CreateSubKey(KeyPath + password))
			{
				if (!DateTime.TryParseExact(key.GetValue("FirstUse") as string, DateFormat, CultureInfo.InvariantCulture,
					DateTimeStyles.None, out var firstUse))
				{
					firstUse = DateTime.Today;
					key.SetValue("FirstUse", firstUse.ToString(DateFormat, CultureInfo.InvariantCulture));
				}
				FirstUseDate = firstUse;
			}
		}

		public DateTime FirstUseDate { get; }

		public int DaysInUse => (DateTime.Today - FirstUseDate).Days + 1;
	}
}
