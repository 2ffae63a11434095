/*
 * Checks and converts the text a user types for a table entity property of a given type.
 * IsDataValid runs the same parses that GetConvertedValue performs later, with the same styles and
 * culture, but returns a resource message instead of throwing. GetConvertedValue then turns the
 * text into the typed value and throws on text that would have failed validation. The words "now"
 * for DateTime and "auto" for Guid pass validation and are turned into values only at conversion
 * time.
 */
using System;
using System.Globalization;
using TalraRo.AzureXplorer.Services.TableService;

namespace TalraRo.AzureXplorer.Helpers
{
    internal static class EntityPropertyHelper
    {
        /// <summary>
        /// Sets errorMessage only when it returns false; on success the message stays null.
        /// </summary>
        public static bool IsDataValid(string propName, EntityPropertyType propType, string propValue, out string errorMessage)
        {
            errorMessage = null;

            // A row with no name passes whatever its value, even an empty one.
            if (string.IsNullOrEmpty(propName))
            {
                return true;
            }

            // Empty text is rejected for every type, Binary included, but text made only of white
            // space goes on to the type checks.
            if (string.IsNullOrEmpty(propValue))
            {
                errorMessage = Resources.Required;
                return false;
            }

            // Types with no case below, such as Binary, accept any non-empty text.
            switch (propType)
            {
                case EntityPropertyType.Boolean:
                    bool boolResult;
                    if (!bool.TryParse(propValue, out boolResult))
                    {
                        errorMessage = Resources.InvalidBooleanValue;
                        return false;
                    }
                    break;

                case EntityPropertyType.DateTime:
                    if (string.Compare(propValue, "now", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // so just use the current UTC time
                        return true;
                    }
                    // These are the same styles GetConvertedValue uses. AssumeUniversal reads text
                    // with no zone as UTC, and the current thread's culture decides the order of
                    // day and month.
                    const DateTimeStyles DateTimeParseStyles =
                        DateTimeStyles.AllowLeadingWhite |
                        DateTimeStyles.AllowTrailingWhite |
                        DateTimeStyles.AllowInnerWhite |
                        DateTimeStyles.AssumeUniversal;
                    DateTime dateTimeResult;
                    if (!DateTime.TryParse(propValue, DateTimeFormatInfo.CurrentInfo, DateTimeParseStyles, out dateTimeResult))
                    {
                        errorMessage = Resources.InvalidDateTimeValue;
                        return false;
                    }
                    break;

                case EntityPropertyType.Double:
                    double doubleResult;
                    // Float allows a sign, a decimal point, an exponent and surrounding white
                    // space, but no group separators: "1e3" passes and "1,000" fails.
                    if (!double.TryParse(propValue, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out doubleResult))
                    {
                        errorMessage = Resources.InvalidDoubleValue;
                        return false;
                    }
                    break;

                case EntityPropertyType.Guid:
                    if (string.Compare(propValue, "auto", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // so just use a new GUID
                        return true;
                    }
                    // The Guid constructor throws on bad text, and GetConvertedValue uses the same
                    // constructor, so text that passes here also converts there.
                    try
                    {
                        new Guid(propValue);
                    }
                    catch (Exception exc)
                    {
                        // Critical exceptions are rethrown so that a fatal runtime failure isn't
                        // hidden behind a validation message.
                        if (ExceptionHelper.IsExceptionCritical(exc))
                        {
                            throw;
                        }
                        errorMessage = Resources.InvalidGuidValue;
                        return false;
                    }
                    break;

                case EntityPropertyType.Int32:
                    int int32Result;
                    // Integer allows only white space and a leading sign; out-of-range text such
                    // as "2147483648" fails here, just as it would overflow in int.Parse.
                    if (!int.TryParse(propValue, NumberStyles.Integer, NumberFormatInfo.CurrentInfo, out int32Result))
                    {
                        errorMessage = Resources.InvalidInt32Value;
                        return false;
                    }
                    break;

                case EntityPropertyType.Int64:
                    long int64Result;
                    if (!long.TryParse(propValue, NumberStyles.Integer, NumberFormatInfo.CurrentInfo, out int64Result))
                    {
                        errorMessage = Resources.InvalidInt64Value;
                        return false;
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Expects text that IsDataValid accepted, because the Parse calls and the Guid constructor
        /// throw on anything else. Binary text gets its own fallbacks and always ends as a byte
        /// array.
        /// </summary>
        public static object GetConvertedValue(EntityPropertyType propType, string value)
        {
            switch (propType)
            {
                case EntityPropertyType.Binary:
                    // The hex form needs an even length so the digits after the two-character
                    // prefix come in pairs. "0x1A2B" gives 0x1A and 0x2B, and "0x" alone gives an
                    // empty array. An odd length such as "0x123" goes to the UTF-8 fallback.
                    if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase) && value.Length % 2 == 0)
                    {
                        bool success = true;
                        // The array has half the length minus one slot for the prefix, so a length
                        // of 6 gives 2 bytes, and the pair at i goes to index i / 2 - 1.
                        byte[] bytes = new byte[value.Length / 2 - 1];
                        for (int i = 2; i < value.Length; i += 2)
                        {
                            try
                            {
                                bytes[i / 2 - 1] = byte.Parse(value.Substring(i, 2),
                                    NumberStyles.AllowHexSpecifier, NumberFormatInfo.InvariantInfo);
                            }
                            catch (FormatException)
                            {
                                // A pair that isn't hex, such as "zz", stops the loop, and the
                                // partly filled array is dropped.
                                success = false;
                                break;
                            }
                            catch (OverflowException)
                            {
                                success = false;
                                break;
                            }
                        }
                        if (success)
                        {
                            return bytes;
                        }
                    }
                    else if (value.StartsWith("base64:", StringComparison.OrdinalIgnoreCase))
                    {
                        // The "base64:" prefix matches in any case and is stripped before
                        // decoding. Text that doesn't decode falls through to UTF-8, as bad hex
                        // does.
                        try
                        {
                            return Convert.FromBase64String(value.Substring("base64:".Length));
                        }
                        catch (FormatException)
                        {
                        }
                    }
                    // Bad hex, base64 that won't decode and plain text all end here; the whole
                    // original string, prefix included, is stored as UTF-8.
                    return System.Text.Encoding.UTF8.GetBytes(value);

                case EntityPropertyType.Boolean:
                    return bool.Parse(value);

                case EntityPropertyType.DateTime:
                    if (string.Compare(value, "now", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // The time is taken at conversion, not at validation.
                        return DateTime.UtcNow;
                    }
                    const DateTimeStyles DateTimeParseStyles =
                        DateTimeStyles.AllowLeadingWhite |
                        DateTimeStyles.AllowTrailingWhite |
                        DateTimeStyles.AllowInnerWhite |
                        DateTimeStyles.AssumeUniversal;
                    return DateTime.Parse(value, DateTimeFormatInfo.CurrentInfo, DateTimeParseStyles);

                case EntityPropertyType.Double:
                    return double.Parse(value, NumberStyles.Float, NumberFormatInfo.CurrentInfo);

                case EntityPropertyType.Guid:
                    if (string.Compare(value, "auto", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Each call makes a fresh GUID.
                        return Guid.NewGuid();
                    }
                    return new Guid(value);

                case EntityPropertyType.Int32:
                    return int.Parse(value, NumberStyles.Integer, NumberFormatInfo.CurrentInfo);

                case EntityPropertyType.Int64:
                    return long.Parse(value, NumberStyles.Integer, NumberFormatInfo.CurrentInfo);

                default:
                    // A type with no case here gets the original text back unchanged.
                    return value;
            }
        }
    }
}
