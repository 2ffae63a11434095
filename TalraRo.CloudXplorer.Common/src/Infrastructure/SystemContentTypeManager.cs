/*
 * Builds, once per process, a map from file extension to MIME type read from the Windows
 * registry's MIME database. When the registry yields nothing, it falls back to a fixed built-in
 * table. GetContentType looks up a file name's last extension and returns a generic binary type
 * when nothing matches. ContentTypeManager uses it as the second source after the user's own
 * table.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Microsoft.Win32;
using System.Security.Permissions;

namespace TalraRo.CloudXplorer.Common.Infrastructure
{
	public class SystemContentTypeManager
	{
        /// <summary>
        /// Keys are extensions with their leading dot, compared with the current culture ignoring
        /// case. The map is filled only in the static constructor and is read without locking
        /// afterwards.
        /// </summary>
        private static Dictionary<string, string> ContentTypes;

        static SystemContentTypeManager()
        {
            BuildContentTypeCollection();
        }

        private static void BuildContentTypeCollection()
        {
            ContentTypes = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);

            try
            {
                // The registry is read only when code access security grants read access to this
                // key. A SecurityException in the block is swallowed and keeps whatever was
                // already collected.
                if (SecurityManager.IsGranted(new RegistryPermission(RegistryPermissionAccess.Read, @"HKEY_CLASSES_ROOT\MIME\Database\Content Type")))
                {
                    var contentTypeKey = Registry.ClassesRoot.OpenSubKey(@"MIME\Database\Content Type");
                    if (contentTypeKey != null)
                    {
                        try
                        {
                            // Each subkey is named after a content type and may carry an Extension
                            // value. The map is built in reverse: the Extension value becomes the
                            // key and the subkey name the value.
                            var subKeyNames = contentTypeKey.GetSubKeyNames();
                            for (int i = 0; i < subKeyNames.Length; i++)
                            {
                                using (var subKey = contentTypeKey.OpenSubKey(subKeyNames[i]))
                                {
                                    var extension = subKey.GetValue("Extension");
                                    // Non-string or empty Extension values are skipped. When
                                    // several content types list the same extension, the first
                                    // subkey enumerated keeps it, which also keeps Add from
                                    // throwing on the duplicate.
                                    if (extension is string && !string.IsNullOrEmpty((string)extension) && !ContentTypes.ContainsKey((string)extension))
                                    {
                                        ContentTypes.Add((string)extension, subKeyNames[i]);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // Closed in finally so the registry handle is released even if reading
                            // a subkey throws.
                            contentTypeKey.Close();
                        }
                    }
                }
            }
            catch (SecurityException)
            {
            }

            // The built-in table is used only when the registry gave no entries at all, so it is
            // never merged with a partial registry result.
            if (ContentTypes.Count == 0)
            {
                ContentTypes.Add(".doc", "application/msword");
                ContentTypes.Add(".pdf", "application/pdf");
                ContentTypes.Add(".ps", "application/postscript");
                ContentTypes.Add(".rtf", "application/rtf");
                ContentTypes.Add(".xls", "application/vnd.ms-excel");
                ContentTypes.Add(".ppt", "application/vnd.ms-powerpoint");
                ContentTypes.Add(".wks", "application/vnd.ms-works");
                ContentTypes.Add(".z", "application/x-compress");
                ContentTypes.Add(".tgz", "application/x-compressed");
                ContentTypes.Add(".gtar", "application/x-gtar");
                ContentTypes.Add(".gz", "application/gzip");
                ContentTypes.Add(".class", "application/x-java-class");
                ContentTypes.Add(".js", "application/javascript");
                ContentTypes.Add(".m3u", "application/x-mpegurl");
                ContentTypes.Add(".mdb", "application/x-msaccess");
                ContentTypes.Add(".dll", "application/x-msdownload");
                ContentTypes.Add(".wmf", "application/x-msmetafile");
                ContentTypes.Add(".lnk", "application/x-ms-shortcut");
                ContentTypes.Add(".swf", "application/x-shockwave");
                ContentTypes.Add(".tar", "application/tar");
                ContentTypes.Add(".cer", "application/x-x509-ca-cert");
                ContentTypes.Add(".zip", "application/zip");
                ContentTypes.Add(".mid", "audio/mid");
                ContentTypes.Add(".mp3", "audio/mpeg");
                ContentTypes.Add(".wav", "audio/x-wav");
                ContentTypes.Add(".bmp", "image/bmp");
                ContentTypes.Add(".gif", "image/gif");
                ContentTypes.Add(".jpeg", "image/jpeg");
                ContentTypes.Add(".jpg", "image/jpeg");
                ContentTypes.Add(".png", "image/png");
                ContentTypes.Add(".tif", "image/tiff");
                ContentTypes.Add(".ico", "image/x-icon");
                ContentTypes.Add(".eml", "message/rfc822");
                ContentTypes.Add(".csv", "text/comma-separated-values");
                ContentTypes.Add(".css", "text/css");
                ContentTypes.Add(".html", "text/html");
                ContentTypes.Add(".htm", "text/html");
                ContentTypes.Add(".txt", "text/plain");
                ContentTypes.Add(".java", "text/x-java-source");
                ContentTypes.Add(".xml", "text/xml");
                ContentTypes.Add(".mpeg", "video/mpeg");
                ContentTypes.Add(".mov", "video/quicktime");
                ContentTypes.Add(".asf", "video/x-ms-asf");
                ContentTypes.Add(".avi", "video/x-msvideo");
                ContentTypes.Add(".wma", "video/x-ms-wma");
                ContentTypes.Add(".wmv", "video/x-ms-wmv");
            }
        }

        public static string GetContentType(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            string contentType = null;

            // Example: "archive.tar.gz" looks up ".gz", while "README" has no dot and returns
            // "application/octet-stream", as does any unknown extension.
            int index = name.LastIndexOf('.');
            if (index >= 0 && ContentTypes.TryGetValue(name.Substring(index), out contentType))
            {
                return contentType;
            }

            return "application/octet-stream";
        }
	}
}
