/*
 * Reads trimmed text lines from a "Data" folder next to the running executable, and offers
 * best-effort file deletion and character replacement. A file name passes through GetDataFilePath,
 * which builds on GetFullDirectoryName. ReadTextLines turns access and IO errors into an empty
 * result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TalraRo.TableXplorer.SimpleDB.Helpers
{
    static class FileHelper
    {
        static string GetFullDirectoryName(string name)
        {
            // If the first command-line argument is empty, the raw command line is used instead,
            // with outer quotes and trailing backslashes removed.
            string path = Environment.GetCommandLineArgs()[0];
            if (string.IsNullOrEmpty(path))
            {
                string path2 = Environment.CommandLine.Trim().Trim('"');
                path = path2.TrimEnd('\\');
            }

            return Path.Combine(Path.GetDirectoryName(path), name);
        }

        static string GetDataFilePath(string fileName)
        {
            return Path.Combine(GetFullDirectoryName("Data"), fileName);
        }

        /// <summary>
        /// The name is used as given, not resolved under Data; any failure is swallowed silently.
        /// </summary>
        public static void Delete(string fileName)
        {
            try
            {
                File.Delete(fileName);
            }
            catch (Exception)
            {
            }
        }

        public static string ReplaceInvalidChars(string value, char[] charsToReplace)
        {
            StringBuilder sb = new StringBuilder(value);
            foreach (var c in charsToReplace)
            {
                // For example, "a/b" with '/' becomes "a_b".
                sb.Replace(c, '_');
            }
            return sb.ToString();
        }

        public static string[] ReadTextLines(string fileName)
        {
            try
            {
                if (!string.IsNullOrEmpty(fileName))
                {
                    using (var file = new System.IO.StreamReader(GetDataFilePath(fileName), true))
                    {
                        List<string> lines = new List<string>();
                        while (true)
                        {
                            var line = file.ReadLine();
                            if (line == null) break;
                            // Only spaces and tabs are trimmed; other whitespace stays.
                            line = line.Trim(new char[] { ' ', '\t' });
                            lines.Add(line);
                        }
                        return lines.ToArray();
                    }
                }
            }
            catch (UnauthorizedAccessException) { }
            catch (System.IO.IOException) { }
            catch (System.Security.SecurityException) { }

            // Reached for a null or empty name, or after a caught error.
            return new string[0];
        }
    }
}
