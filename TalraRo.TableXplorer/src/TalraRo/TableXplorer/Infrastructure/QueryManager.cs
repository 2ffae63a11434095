/*
 * Keeps named query lists per cookie, stored as one XML file per cookie under the user's
 * application data folder and cached in memory. Initialize must run first because it creates the
 * lock and the cache. Load reads a cookie's file into the cache once, Get hands out copies from
 * the cache, and Save writes the file, replaces the cache entry and raises QueriesChanged. File
 * and parse failures are logged and swallowed, not thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Events;
using TalraRo.TableXplorer.Common.Infrastructure;
using TalraRo.TableXplorer.Common.Logging;

namespace TalraRo.TableXplorer.Infrastructure
{    
    [Export(typeof(QueryManager))]
    [Export(typeof(IQueryManager))]
    internal class QueryManager : IQueryManager
    {
        public void Initialize()
        {                       
            m_lockObj = new object();
            // Cookies are compared ignoring case, so "Acct" and "acct" share one cache entry.
            m_queries = new Dictionary<string, IList<Query>>(StringComparer.InvariantCultureIgnoreCase);
        }
        
        public event EventHandler<GenericEventArgs<string>> QueriesChanged;

        protected void OnQueriesChanged(
           GenericEventArgs<string> e)
        {
            var handler = QueriesChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public void Load(string cookie)
        {            
            lock (m_lockObj)
            {
                // A cookie that is already cached is not read again, and only Save replaces its
                // entry from then on.
                if (m_queries.ContainsKey(cookie))
                {
                    return;
                }
            }

            try
            {
                var folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                var path = Path.Combine(folder, @"TalraRo Software\TableXplorer", cookie + ".qry");
                // When the file is missing the cookie stays uncached, so Get returns an empty list
                // and a later Load checks the disk again.
                if (File.Exists(path))
                {
                    using (var reader = new StreamReader(path))
                    {
                        // Reading and parsing happen outside the lock, and only the cache write is
                        // guarded.
                        var queries = Load(reader);
                        lock (m_lockObj)
                        {
                            m_queries[cookie] = queries;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A malformed file ends up here and leaves nothing cached for the cookie, so a
                // later Load tries again.
                Log.Exception(e);
            }
        }

        public IList<Query> Get(string cookie)
        {
            lock (m_lockObj)
            {
                IList<Query> queries;
                if (m_queries.TryGetValue(cookie, out queries))
                {
                    // Returns a copy so callers can change the list without touching the cache.
                    return new List<Query>(queries);                    
                }
            }
            // An unknown cookie gets a new empty list, never null.
            return new List<Query>();
        }

        public void Save(string cookie, IList<Query> queries)
        {
            try
            {
                var folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                var path = Path.Combine(folder, @"TalraRo Software\TableXplorer", cookie + ".qry");
                // Creates the folder on the first save and does nothing if it already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(path));

                using (var writer = new StreamWriter(path, false))
                {
                    Save(writer, queries);                   
                    lock (m_lockObj)
                    {
                        // The cache keeps the caller's list itself, while Get still returns copies
                        // of it.
                        m_queries[cookie] = queries;
                    }
                    // An exception while writing skips both the cache update and this event.
                    OnQueriesChanged(new GenericEventArgs<string>(cookie));
                }
            }
            catch (Exception e)
            {
                Log.Exception(e);
            }
        }

        private static void Save(StreamWriter writer, IList<Query> queries)
        {
            var root = new XElement("Queries");
            // Each query becomes a Query element. XmlConvert.EncodeName stores a name such as "my
            // query" as my_x0020_query, and the content is stored as Base64 of its UTF-8 bytes, so
            // "a" becomes YQ==. A blank name is written empty, and null content becomes empty
            // Base64.
            foreach (var query in queries.OfType<Query>())
            {
                root.Add(new XElement("Query",
                                      new XElement("Name", String.IsNullOrWhiteSpace(query.Name)
                                                               ? string.Empty
                                                               : XmlConvert.EncodeName(query.Name)),
                                      new XElement("Content",
                                                   Convert.ToBase64String(
                                                       System.Text.Encoding.UTF8.GetBytes(query.Content ?? String.Empty)))));
            }
            root.Save(writer);
        }

        private static IList<Query> Load(StreamReader reader)
        {
            var result = new List<Query>();

            string content = reader.ReadToEnd();
            // A parse error here escapes to the public Load, which logs it.
            var xDoc = XDocument.Parse(content, LoadOptions.None);
            foreach (var elem in xDoc.Root.Elements("Query"))
            {
                // An error in one Query element, such as invalid Base64, is logged and that
                // element skipped while the rest still load.
                try
                {
                    var name = elem.Element("Name");
                    var content2 = elem.Element("Content");

                    // A blank or missing Name or Content becomes null, which reverses the empty
                    // values Save writes.
                    var query = new Query(name == null || String.IsNullOrWhiteSpace(name.Value) ? null : XmlConvert.DecodeName(name.Value))
                    {
                        Content = content2 == null || String.IsNullOrWhiteSpace(content2.Value)
                                          ? null
                                          : System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(content2.Value))
                    };

                    result.Add(query);
                }
                catch (Exception e)
                {
                    Log.Exception(e);
                }
            }

            return result;            
        }

        private object m_lockObj;
        private IDictionary<string, IList<Query>> m_queries;
    }
}
