/*
 * Deletes a file when a path is given, ignoring null or empty paths and swallowing any error the
 * deletion raises.
 */
using System.IO;

namespace TalraRo.AzureXplorer.Helpers
{
    internal static class DeleteHelper
    {
        public static void Delete(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                try
                {
                    File.Delete(filePath);
                }
                catch
                {
                    // Can't delete. Not big issue.
                }
            }
        }
    }
}
