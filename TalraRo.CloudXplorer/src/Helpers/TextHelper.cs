/*
 * Decides whether a name refers to a text-like file by comparing its extension with a fixed list
 * of text, markup, script and project extensions. Items that are not blobs never count.
 */
using System.IO;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Helpers
{
    internal static class TextHelper
    {
        private static readonly string[] TextExtensions = new[] { ".txt", ".csv", ".htm", ".html", ".css", ".js", ".log", ".xml", ".cs", ".aspx", ".asp", ".vb", ".config", ".sln", ".cproj", ".vbproj" };

        public static bool IsText(string extension)
        {
            if (string.IsNullOrEmpty(extension)) return false;

            // The extension is lowercased before lookup, so ".XML" matches. Path.GetExtension
            // keeps the dot, and so does the list, so "txt" without a dot never matches.
            return System.Array.IndexOf(TextExtensions, extension.ToLowerInvariant()) >= 0;
        }

        public static bool IsText(ICloudItem item)
        {
            return (item is ICloudBlobItem) && IsText(Path.GetExtension(item.Name));
        }
    }
}
