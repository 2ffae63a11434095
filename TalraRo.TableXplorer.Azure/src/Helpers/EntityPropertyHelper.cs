/*
 * Converts between the text a user types and typed table property values, and compares property
 * values. IsDataValid checks text against a property type without converting it, and
 * GetConvertedValue then turns accepted text into a typed value with the same culture and styles.
 * The two accept the keywords "now" for DateTime and "auto" for Guid, so the parse methods in
 * GetConvertedValue, which throw on bad input, are meant to run only after validation has passed.
 * Binary text needs no validation because GetConvertedValue always finds some reading of it.
 */
namespace TalraRo.TableXplorer.Azure.Helpers
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    using Infrastructure;

    internal static class EntityPropertyHelper
    {
        /// <summary>
        /// Properties of different types are never equal, even when their values would look the
        /// same as text.
        /// </summary>
        public static bool Equals(TableEntityProperty property1, TableEntityProperty property2)
        {
            if (property1.Type != property2.Type)
            {
                return false;
            }
            if (property1.Type == EntityPropertyType.Binary)
            {
                // Byte arrays compare by reference under object.Equals, so binary values are
                // compared byte by byte instead.
                var buffer1 = (byte[])property1.Value;
                var buffer2 = (byte[])property2.Value;
                return buffer1.SequenceEqual(buffer2);
            }
            // For the other types object.Equals compares the boxed values, so two Int32 values of
            // 5 are equal.
            return object.Equals(property1.Value, property2.Value);
        }

        public static string ByteBufferToString(byte[] buffer)
        {
            // Capacity holds two hex digits per byte plus the prefix, so { 0x0A, 0xFF } becomes
            // "0x0aff" in 6 characters.
            var sb = new StringBuilder("0x", buffer.Length * 2 + 2);
            Array.ForEach(buffer, b => sb.Append(b.ToString("x2", CultureInfo.InvariantCulture)));
            return sb.ToString();
        }

        public static bool IsDataValid(string propName, EntityPropertyType propType, string propValue, out string errorMessage)
        {
            errorMessage = null;

            if (string.IsNullOrEmpty(propName))
            {
                // Special case when updating a row in the grid. Not really required to check as ChangeProperty in the
                // view model also validates before updating the row.
                return true;
            }

            // Only String properties may be empty; every other type needs some text.
            if (string.IsNullOrEmpty(propValue) && propType != EntityPropertyType.String)
            {
                errorMessage = Properties.Resources.Required;
                return false;
            }
            switch (propType)
            {
                case EntityPropertyType.Binary:
                    // There is no data required to be validated
                    break;

                case EntityPropertyType.Boolean:
                    if (!bool.TryParse(propValue, out _))
                    {
                        errorMessage = Properties.Error.InvalidBooleanValue;
                        return false;
                    }
                    break;

                case EntityPropertyType.DateTime:
                    if (string.Equals(propValue, "now", StringComparison.OrdinalIgnoreCase))
                    {
                        // Special format accepted
                        break;
                    }

                    // Uses the current culture and the same styles as GetConvertedValue, so text
                    // that passes here also parses there.
                    if (!DateTime.TryParse(propValue, DateTimeFormatInfo.CurrentInfo,
                        DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeUniversal, out DateTime _))
                    {
                        errorMessage = Properties.Error.InvalidDateTimeValue;
                        return false;
                    }
                    break;

                case EntityPropertyType.Double:
                    if (!double.TryParse(propValue, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out _))
                    {
                        errorMessage = Properties.Error.InvalidDoubleValue;
                        return false;
                    }
                    break;

                case EntityPropertyType.Guid:
                    if (string.Equals(propValue, "auto", StringComparison.OrdinalIgnoreCase))
                    {
                        // Special format accepted
                        break;
                    }

                    try
                    {
                        // The parsed value is discarded; the constructor is called only to see
                        // whether it throws.
                        new Guid(propValue);
                    }
                    catch (Exception)
                    {
                        errorMessage = Properties.Error.InvalidGuidValue;
                        return false;
                    }
                    break;

                case EntityPropertyType.Int32:
                    if (!int.TryParse(propValue, NumberStyles.Integer, NumberFormatInfo.CurrentInfo, out _))
                    {
                        errorMessage = Properties.Error.InvalidInt32Value;
                        return false;
                    }
                    break;

                case EntityPropertyType.Int64:
                    if (!long.TryParse(propValue, NumberStyles.Integer, NumberFormatInfo.CurrentInfo, out _))
                    {
                        errorMessage = Properties.Error.InvalidInt64Value;
                        return false;
                    }
                    break;

                case EntityPropertyType.String:
                    // There is no data required to be validated
                    break;
            }
            return true;
        }

        public static object GetConvertedValue(EntityPropertyType propType, string value)
        {
            // Empty or null text gives an empty string whatever the requested type, so callers can
            // receive a string even for numeric or Boolean properties.
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            switch (propType)
            {
                case EntityPropertyType.Binary:
                    // Hex needs an even total length, so "0x" plus pairs of digits; with an odd
                    // length this branch is skipped and the base64 and raw text readings are
                    // tried.
                    if ((value.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) && value.Length % 2 == 0)
                    {
                        // Try parsing using the '0x hex' format
                        bool success = true;
                        // The "0x" prefix takes one pair, so "0x0aff" (length 6) gives a buffer of
                        // 6/2-1 = 2 bytes, and "0x" alone gives an empty array.
                        var buffer = new byte[value.Length / 2 - 1];
                        for (int i = 2; i < value.Length; i += 2)
                        {
                            try
                            {
                                // Pair at offset i goes to index i/2-1: offset 2 fills index 0 and
                                // offset 4 fills index 1.
                                buffer[i / 2 - 1] = byte.Parse(value.Substring(i, 2), NumberStyles.AllowHexSpecifier, NumberFormatInfo.InvariantInfo);
                            }
                            catch (FormatException)
                            {
                                success = false;
                                break;
                            }
                            catch (OverflowException)
                            {
                                success = false;
                                break;
                            }
                        }
                        // A bad pair such as "zz" leaves success false, and the text goes on to
                        // the base64 and raw readings.
                        if (success) return buffer;
                    }

                    if ((value.StartsWith("base64:", StringComparison.OrdinalIgnoreCase)))
                    {
                        // Try parsing using the 'base64: text' format
                        try
                        {
                            return Convert.FromBase64String(value.Substring("base64:".Length));
                        }
                        catch (FormatException)
                        {
                            // Bad base64 falls back to the raw text, as a bad hex pair does.
                        }
                    }

                    // Finally, take the text as is
                    return Encoding.UTF8.GetBytes(value);

                case EntityPropertyType.Boolean:
                    // Throws FormatException on text such as "yes", which IsDataValid would
                    // already have rejected.
                    return bool.Parse(value);

                case EntityPropertyType.DateTime:
                    if (string.Equals(value, "now", StringComparison.OrdinalIgnoreCase))
                    {
                        // Special format accepted
                        return DateTime.UtcNow;
                    }

                    // Text without an offset is taken as UTC and the result is normalized to UTC,
                    // so "2020-01-01 10:00" stays 10:00 UTC.
                    return DateTime.Parse(value, DateTimeFormatInfo.CurrentInfo,
                        DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeUniversal).ToUniversalTime();

                case EntityPropertyType.Double:
                    return double.Parse(value, NumberStyles.Float, NumberFormatInfo.CurrentInfo);

                case EntityPropertyType.Guid:
                    if (string.Equals(value, "auto", StringComparison.OrdinalIgnoreCase))
                    {
                        // Special format accepted
                        return Guid.NewGuid();
                    }

                    return new Guid(value);

                case EntityPropertyType.Int32:
                    return int.Parse(value, NumberStyles.Integer, NumberFormatInfo.CurrentInfo);

                case EntityPropertyType.Int64:
                    return long.Parse(value, NumberStyles.Integer, NumberFormatInfo.CurrentInfo);

                default:
                    // Strings and any other type come back unchanged; the null fallback never
                    // applies here because empty and null text returned earlier.
                    return value ?? string.Empty;
            }
        }
    }
}
