/*
 * Returns the last slash-separated segment of a path after trailing slashes are trimmed: "a/b/"
 * gives "b", and "/" gives an empty string.
 */
using System;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Services
{
    internal static class BlobHelper
    {
        public static string GetName(string value)
        {
            string name = value.TrimEnd(new[] { '/' });
            string[] names = name.Split('/');
            if (names.Length == 0)
                return String.Empty;

            return names[names.Length - 1];
        }
    }
}
