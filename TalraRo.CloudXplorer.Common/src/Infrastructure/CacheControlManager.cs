/*
 * Keeps a process-wide map from file extension to cache-control value, loaded once from an XML
 * file under the user's application data folder and written back by Save. All access goes through
 * one lock: the static constructor reads the file, Assign replaces the whole map, and
 * GetCacheControl looks up a file name by its last extension. Load and save failures are logged,
 * not thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using TalraRo.CloudXplorer.Common.Logging;


namespace TalraRo.CloudXplorer.Common.Infrastructure
{
	public class CacheControlManager
	{
        public static Dictionary<string, string> CacheControl
        {
            get
            {
                lock (_LockCookie)
                {
                    // Callers get a copy they can enumerate without the lock. The copy uses the
                    // default comparer, so unlike the internal map its keys match
                    // case-sensitively.
                    return new Dictionary<string, string>(_CacheControl);
                }
            }
        }

        private const string PersistCacheControlFileName = @"TalraRo Software\CloudXplorer\cachecontrol.xml";
        /// <summary>
        /// Keys are extensions with the leading dot, compared with the current culture ignoring
        /// case, so ".CSS" and ".css" are one entry.
        /// </summary>
        private static Dictionary<string, string> _CacheControl;
        private static object _LockCookie;

        public static void Assign(IEnumerable<Tuple<string, string>> cacheControl)
        {
            lock (_LockCookie)
            {
                // Replaces rather than merges, and when a key repeats in the input the last pair
                // wins.
                _CacheControl.Clear();
                foreach (var pair in cacheControl)
                {
                    _CacheControl[pair.Item1] = pair.Item2;
                }
            }
        }

        static CacheControlManager()
        {
            _LockCookie = new object();
            _CacheControl = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
            try
            {
                using (var s = new StreamReader(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PersistCacheControlFileName)))
                {
                    var document = XDocument.Load(s, LoadOptions.None);
                    lock (_LockCookie)
                    {
                        foreach (var cache in document.Root.Elements("CACHE"))
                        {
                            var extension = cache.Element("Extension");
                            var contentType = cache.Element("CacheControl");
                            // Entries with a missing or empty Extension or CacheControl element
                            // are skipped. A missing or malformed file is only logged, and the map
                            // starts empty.
                            if (extension != null && contentType != null && !string.IsNullOrEmpty(extension.Value) && !string.IsNullOrEmpty(contentType.Value))
                            {
                                _CacheControl[extension.Value] = contentType.Value;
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
                var fullPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PersistCacheControlFileName);
                // Creates the folder on first save, and a StreamWriter with append false
                // overwrites the previous file.
                Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
                using (var s = new StreamWriter(fullPath, false))
                {
                    var database = new XElement("Database");
                    lock (_LockCookie)
                    {
                        foreach (var item in _CacheControl)
                        {
                            database.Add(new XElement("CACHE",
                                new XElement("Extension", item.Key),
                                new XElement("CacheControl", item.Value)));
                        }
                    }

                    // The XML is built under the lock but written to disk after the lock is
                    // released.
                    database.Save(s);
                }
            }
            catch (Exception x)
            {
                Log.Exception(x);
            }
        }

        public static string GetCacheControl(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            string cacheControl = null;

            lock (_LockCookie)
            {
                int index = name.LastIndexOf('.');
                // Example: "a.tar.gz" looks up ".gz". A name with no dot, or an extension not in
                // the map, returns null with no fallback.
                if (index >= 0 && _CacheControl.TryGetValue(name.Substring(index), out cacheControl))
                {
                    return cacheControl;
                }
            }

            return cacheControl;
        }
	}
}
