/*
 * Converts DateTime values to and from three string forms: snapshot identifiers, ISO 8601 and HTTP
 * (RFC 1123) dates. The parsers return null or false on empty or unparsable input instead of
 * throwing. The formatters differ: snapshot strings carry seven fractional digits, while ISO
 * strings stop at whole seconds.
 */
using System;
using System.Globalization;

namespace TalraRo.CloudXplorer.WindowsAzure
{
    internal static class DateTimeHelper
    {
        public static DateTime? SnapshotStringToDateTime(string snapshot)
        {
            if (String.IsNullOrEmpty(snapshot))
            {
                return null;
            }

            DateTime dateTime;
            // AdjustToUniversal shifts a value that carries an offset, so
            // "2010-01-01T10:00:00+02:00" yields 08:00 UTC.
            if (DateTime.TryParse(
                snapshot,
                CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal,
                out dateTime))
            {
                return dateTime;
            }

            return null;
        }

        public static String DateTimeToSnapshotString(DateTime dateTime)
        {
            // The 'Z' is literal and Kind is not converted, so the caller must pass a UTC value;
            // 08:00 on 2010-01-01 gives "2010-01-01T08:00:00.0000000Z".
            return dateTime.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffffff'Z'", CultureInfo.InvariantCulture);
        }

        public static bool TryGetDateTimeFromIsoString(string value, out DateTime? result)
        {
            result = null;
            if (!String.IsNullOrEmpty(value))
            {
                DateTime time;
                // "O" is the round-trip pattern with seven fractional digits; AssumeUniversal
                // reads a string without an offset as UTC.
                bool ok = DateTime.TryParseExact(value, "O", null, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time);
                if (ok)
                {
                    if (time.Kind == DateTimeKind.Unspecified)
                    {
                        time = DateTime.SpecifyKind(time, DateTimeKind.Utc);
                    }
                    result = time;
                    return true;
                }
                // Fallback for ISO strings that lack the fractional digits "O" needs, such as the
                // output of ConvertDateTimeToIsoString. It parses with the current culture and no
                // styles.
                ok = DateTime.TryParse(value, out time);
                if (ok)
                {
                    if (time.Kind == DateTimeKind.Unspecified)
                    {
                        time = DateTime.SpecifyKind(time, DateTimeKind.Utc);
                    }
                    result = time;
                    return true;
                }
            }
            return false;
        }

        public static bool TryGetDateTimeFromHttpString(string value, out DateTime? result)
        {
            result = null;
            if (!String.IsNullOrEmpty(value))
            {
                DateTime time;
                // "R" matches strings like "Fri, 01 Jan 2010 08:00:00 GMT".
                bool ok = DateTime.TryParseExact(value, "R", null, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time);
                if (ok)
                {
                    if (time.Kind == DateTimeKind.Unspecified)
                    {
                        DateTime.SpecifyKind(time, DateTimeKind.Utc);
                    }
                    result = time;
                    return true;
                }
            }
            return false;
        }

        public static string ConvertDateTimeToIsoString(DateTime value)
        {
            // Unlike ConvertDateTimeToHttpString, nothing converts the value first, so a local
            // time would be written with a misleading 'Z'.
            return value.ToString(@"yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
        }

        public static string ConvertDateTimeToHttpString(DateTime value)
        {
            // ToUniversalTime treats an Unspecified value as local time before formatting.
            return value.ToUniversalTime().ToString(@"R", CultureInfo.InvariantCulture);
        }
    }
}
