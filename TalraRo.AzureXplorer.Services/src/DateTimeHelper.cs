/*
 * Converts between DateTime and the text forms used on the wire: snapshot timestamps, ISO 8601
 * strings and HTTP RFC 1123 dates. The parsing methods return null or false on bad input instead
 * of throwing.
 */
using System.Globalization;

namespace TalraRo.AzureXplorer.Services
{
    using System;

    internal static class DateTimeHelper
    {
        /// <summary>
        /// Null or empty input, or text that does not parse, yields null; a parsed value is
        /// adjusted to UTC.
        /// </summary>
        public static DateTime? SnapshotStringToDateTime(string snapshot)
        {
            if (string.IsNullOrEmpty(snapshot))
            {
                return null;
            }

            DateTime dt;
            if (DateTime.TryParse(snapshot, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out dt))
            {
                return dt;
            }

            return null;
        }

        public static string DateTimeToSnapshotString(this DateTime dateTime)
        {
            // The value is formatted as is, with seven fractional digits and a literal Z, so
            // callers should pass a UTC time.
            return dateTime.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffffff'Z'", CultureInfo.InvariantCulture);
        }

        public static bool TryGetDateTimeFromIsoString(string value, out DateTime? result)
        {
            result = null;
            DateTime dt;

            // Only the round-trip "O" layout parses; other ISO layouts fail. A value with no
            // offset is taken as UTC.
            var res = DateTime.TryParseExact(value, "O", null, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out dt);
            if (res)
            {
                // workaround PCL/full .NET bug
                if (dt.Kind == DateTimeKind.Unspecified)
                {
                    dt = DateTime.SpecifyKind(dt, DateTimeKind.Utc);
                }

                result = dt;
                return true;
            }

            return false;
        }

        public static bool TryGetDateTimeFromHttpString(string value, out DateTime? result)
        {
            result = null;
            DateTime dt;

            // The "R" pattern accepts only the RFC 1123 form, which is read as UTC.
            var res = DateTime.TryParseExact(value, "R", null, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out dt);
            if (res)
            {
                // workaround PCL/full .NET bug
                if (dt.Kind == DateTimeKind.Unspecified)
                {
                    dt = DateTime.SpecifyKind(dt, DateTimeKind.Utc);
                }

                result = dt;
                return true;
            }

            return false;
        }

        public static string ConvertDateTimeToIsoString(this DateTime value)
        {
            // Unlike the snapshot form, this drops fractional seconds and does not convert to UTC
            // before appending Z.
            return value.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
        }

        public static string ConvertDateTimeToHttpString(DateTime value)
        {
            return value.ToUniversalTime().ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
