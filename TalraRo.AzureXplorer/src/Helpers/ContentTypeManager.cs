using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace TalraRo.AzureXplorer.Helpers
{
    /// <summary>
    /// Per-extension MIME types chosen by the user, consulted before the system table; kept in
    /// mimetypes.xml beside the other settings.
    /// </summary>
    internal static class ContentTypeManager
    {
        private const string PersistContentTypesFileName = @"TalraRo Software\AzureXplorer\mimetypes.xml";
        private static readonly object _LockCookie = new object();
        private static readonly Dictionary<string, string> _ContentTypes = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);

        static ContentTypeManager()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PersistContentTypesFileName);
            if (!File.Exists(path))
            {
                return;
            }
            foreach (var mime in XDocument.Load(path).Root.Elements("MIME"))
            {
                var extension = (string)mime.Element("Extension");
                var contentType = (string)mime.Element("ContentType");
                if (!string.IsNullOrEmpty(extension) && !string.IsNullOrEmpty(contentType))
                {
                    _ContentTypes[extension] = contentType;
                }
            }
        }

        public static Dictionary<string, string> ContentTypes
        {
            get
            {
                lock (_LockCookie)
                {
                    return new Dictionary<string, string>(_ContentTypes, StringComparer.CurrentCultureIgnoreCase);
                }
            }
        }

        public static void Assign(IEnumerable<Tuple<string, string>> contentTypes)
        {
            lock (_LockCookie)
            {
                _ContentTypes.Clear();
                foreach (var pair in contentTypes)
                {
                    _ContentTypes[pair.Item1] = pair.Item2;
                }
            }
        }

        public static void Save()
        {
            var fullPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PersistContentTypesFileName);
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
            var database = new XElement("Database");
            lock (_LockCookie)
            {
                foreach (var item in _ContentTypes)
                {
                    database.Add(new XElement("MIME", new XElement("Extension", item.Key), new XElement("ContentType", item.Value)));
                }
            }
            database.Save(fullPath);
        }

        /// <summary>
        /// User table first (by the last extension), then the system table.
        /// </summary>
        public static string GetContentType(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            lock (_LockCookie)
            {
                int index = name.LastIndexOf('.');
                string contentType;
                if (index >= 0 && _ContentTypes.TryGetValue(name.Substring(index), out contentType))
                {
                    return contentType;
                }
            }
            return System.Web.MimeMapping.GetMimeMapping(name);
        }
    }
}
