/*
 * Maps file extensions to MIME content types, combining a user table persisted as XML in the
 * application data folder with SystemContentTypeManager's table. The static constructor loads the
 * file, Assign replaces the user table and Save writes it back. GetContentType tries the user
 * table, then the system table, then a generic binary type. Every access to the user table takes
 * one lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using TalraRo.CloudXplorer.Common.Logging;


namespace TalraRo.CloudXplorer.Common.Infrastructure
{
	public class ContentTypeManager
	{
        public static Dictionary<string, string> ContentTypes
        {
            get
            {
                lock (_LockCookie)
                {
                    // The copy keeps the case-insensitive comparer, so lookups on it behave like
                    // the internal table.
                    return new Dictionary<string, string>(_ContentTypes, StringComparer.CurrentCultureIgnoreCase);
                }
            }
        }

        private const string PersistContentTypesFileName = @"TalraRo Software\CloudXplorer\mimetypes.xml";
        /// <summary>
        /// Keys carry the leading dot, such as ".txt", to match the substring GetContentType
        /// extracts.
        /// </summary>
        private static Dictionary<string, string> _ContentTypes;
        private static object _LockCookie;

        public static void Assign(IEnumerable<Tuple<string, string>> contentTypes)
        {
            lock (_LockCookie)
            {
                // Clearing first means extensions left out of contentTypes fall through to the
                // system table afterwards.
                _ContentTypes.Clear();
                foreach (var pair in contentTypes)
                {
                    _ContentTypes[pair.Item1] = pair.Item2;
                }
            }
        }

        static ContentTypeManager()
        {
            _LockCookie = new object();
            _ContentTypes = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
            try
            {
                using (var s = new StreamReader(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PersistContentTypesFileName)))
                {
                    var document = XDocument.Load(s, LoadOptions.None);
                    lock (_LockCookie)
                    {
                        foreach (var mime in document.Root.Elements("MIME"))
                        {
                            var extension = mime.Element("Extension");
                            var contentType = mime.Element("ContentType");
                            // Blank or incomplete MIME entries are dropped. If the file is missing
                            // or unreadable, the failure is logged and the table starts empty, so
                            // only system types apply.
                            if (extension != null && contentType != null && !string.IsNullOrEmpty(extension.Value) && !string.IsNullOrEmpty(contentType.Value))
                            {
                                _ContentTypes[extension.Value] = contentType.Value;
                            }
                        }
                    }
                }
            }
            catch (Exception x)
            {
                Log.Exception(x);
            }
        }

        public static void Save()
        {
            try
            {
                var fullPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PersistContentTypesFileName);
                Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
                // Overwrites the file with a Database root of MIME elements, the same shape the
                // static constructor reads back.
                using (var s = new StreamWriter(fullPath, false))
                {
                    var database = new XElement("Database");
                    lock (_LockCookie)
                    {
                        foreach (var item in _ContentTypes)
                        {
                            database.Add(new XElement("MIME",
                                new XElement("Extension", item.Key),
                                new XElement("ContentType", item.Value)));
                        }
                    }

                    database.Save(s);
                }
            }
            catch (Exception x)
            {
                Log.Exception(x);
            }
        }

        public static string GetContentType(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            string contentType = null;

            lock (_LockCookie)
            {
                int index = name.LastIndexOf('.');
                // Example: for "Report.PDF" the key ".PDF" matches a user entry ".pdf" because of
                // the case-insensitive comparer.
                if (index >= 0 && _ContentTypes.TryGetValue(name.Substring(index), out contentType))
                {
                    return contentType;
                }
            }

            // Called outside the lock, since the system table is only read once its own static
            // constructor has built it.
            contentType = SystemContentTypeManager.GetContentType(name);
            if (!string.IsNullOrEmpty(contentType))
            {
                return contentType;
            }

            return "application/octet-stream";
        }
	}
}
