/*
 * Parses ISO 8601 and HTTP (RFC 1123) date strings into UTC values and formats values back into
 * those forms. The nullable getters wrap the Try methods and return null for empty or unparseable
 * input.
 */
using System;
using System.Globalization;

namespace TalraRo.CloudXplorer.Common
{
	public static class DateTimeHelper
	{
		public static DateTime? GetDateTimeFromIsoString(string value)
		{
			if (TryGetDateTimeFromIsoString(value, out var result))
				return result;
			return null;
		}

		public static DateTime? GetDateTimeFromHttpString(string value)
		{
			if (TryGetDateTimeFromHttpString(value, out var result))
				return result;
			return null;
		}

		public static bool TryGetDateTimeFromIsoString(string value, out DateTime? result)
		{
			result = null;

			if (!string.IsNullOrEmpty(value))
			{
				// The round-trip "O" pattern is tried first. AdjustToUniversal with
				// AssumeUniversal converts a value carrying an offset such as +02:00 to UTC and
				// treats a value with no offset as UTC.
				if (DateTime.TryParseExact(value, "O", null, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var parsed))
				{
					// A value with no kind is marked UTC, so a later ToUniversalTime or
					// ToLocalTime does not treat it as local time.
					if (parsed.Kind == DateTimeKind.Unspecified)
						parsed = DateTime.SpecifyKind(parsed, DateTimeKind.Utc);
					result = parsed;
					return true;
				}

				// This fallback accepts layouts that the exact "O" pattern rejects, such as a date
				// and time separated by a space, and uses the same UTC styles.
				if (DateTime.TryParse(value, null, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out parsed))
				{
					if (parsed.Kind == DateTimeKind.Unspecified)
						parsed = DateTime.SpecifyKind(parsed, DateTimeKind.Utc);
					result = parsed;
					return true;
				}
			}

			return false;
		}

		public static bool TryGetDateTimeFromHttpString(this string value, out DateTime? result)
		{
			result = null;

			if (!string.IsNullOrEmpty(value)
				&& DateTime.TryParseExact(value, "R", null, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var parsed))
			{
				if (parsed.Kind == DateTimeKind.Unspecified)
					DateTime.SpecifyKind(parsed, DateTimeKind.Utc);
				result = parsed;
				return true;
			}

			return false;
		}

		public static string ConvertDateTimeToIsoString(DateTime value)
		{
			// The value is written as it stands with a literal Z and is not converted, so the
			// caller must pass a UTC value.
			return value.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
		}

		public static string ConvertDateTimeToHttpString(DateTime value)
		{
			// ToUniversalTime converts a local or unspecified value, and a value already marked
			// UTC stays unchanged.
			return value.ToUniversalTime().ToString("R", CultureInfo.InvariantCulture);
		}
	}
}
