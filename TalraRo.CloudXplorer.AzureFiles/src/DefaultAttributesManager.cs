namespace TalraRo.CloudXplorer.AzureFiles
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using TalraRo.CloudXplorer.Common;
    using TalraRo.CloudXplorer.Common.Storage;
    using TalraRo.CloudXplorer.AzureFiles.Infrastructure;

    /// <summary>
    /// Exported through MEF. Holds default content headers per share and per folder. The table
    /// is read lazily from an XML file under the user's application data folder and rewritten in
    /// full on every change.
    /// </summary>
    [Export]
    class DefaultAttributesManager
    {
        private const string PersistFileName = @"TalraRo Software\CloudXplorer\{E56C5254-CFA5-48E4-A96D-F99720C54EC7}.shares.xml";

        private object m_lockObj = new object();
        /// <summary>
        /// Starts signaled so the first save runs at once. Each save waits on it and sets it again
        /// in finally, so only one task writes the file at a time.
        /// </summary>
        private AutoResetEvent m_saveEvent = new AutoResetEvent(true);

        /// <summary>
        /// Counts snapshots handed to Save, under m_lockObj. A save task writes only if its snapshot
        /// is still the newest one.
        /// </summary>
        private int m_saveVersion;

        private Dictionary<ICloudItem, DefaultAttributes> m_attrs;

        /// <summary>
        /// Receives a snapshot array taken under the lock, so the background task never reads the
        /// live dictionary while callers change it.
        /// </summary>
        private void Save(KeyValuePair<ICloudItem, DefaultAttributes>[] values)
        {
            int version = ++m_saveVersion;
            Task.Factory.StartNew(() =>
            {
                m_saveEvent.WaitOne();
                try
                {
                    lock (m_lockObj)
                    {
                        if (version != m_saveVersion)
                        {
                            return;
                        }
                    }

                    // Any I/O or XML failure is swallowed. The outer finally still signals the
                    // event, so later saves are not blocked.
                    try
                    {
                        string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                        string fileName = Path.Combine(appData, PersistFileName);
                        using (StreamWriter sw = new StreamWriter(fileName, false))
                        {
                            XElement root = new XElement("DefaultAttributes");
                            string accountName, containerName, path;
                            foreach (var kvp in values)
                            {
                                // Container entries get an empty Path. Folder prefixes lose their
                                // trailing slash, e.g. "a/b/" is written as "a/b".
                                if (kvp.Key is ShareItem)
                                {
                                    var item = (ShareItem)kvp.Key;
                                    accountName = item.Share.Account.AccountInfo.AccountName;
                                    containerName = item.Share.Name;
                                    path = string.Empty;
                                }
                                else
                                {
                                    var item = (FolderItem)kvp.Key;
                                    accountName = item.Folder.Share.Account.AccountInfo.AccountName;
                                    containerName = item.Folder.Share.Name;
                                    path = item.Prefix.TrimEnd('/');
                                }

                                // Null headers are written as empty elements. Load drops an entry
                                // whose headers are all empty, so after a round trip null and
                                // empty cannot be told apart.
                                root.Add(
                                    new XElement("Attributes",
                                        new XAttribute("Account", accountName),
                                        new XAttribute("Container", containerName),
                                        new XAttribute("Path", path),
                                        new XElement("ContentType", kvp.Value.ContentType ?? string.Empty),
                                        new XElement("ContentEncoding", kvp.Value.ContentEncoding ?? string.Empty),
                                        new XElement("ContentLanguage", kvp.Value.ContentLanguage ?? string.Empty),
                                        new XElement("CacheControl", kvp.Value.CacheControl ?? string.Empty),
                                        new XElement("ContentDisposition", kvp.Value.ContentDisposition ?? string.Empty)));
                            }

                            root.Save(sw);
                        }
                    }
                    catch (Exception)
                    {
                        // squelch
                    }
                }
                finally
                {
                    m_saveEvent.Set();
                }
            });
        }

        /// <summary>
        /// Runs only on first use, under the caller's lock. m_attrs is created before reading, so a
        /// missing or unreadable file leaves an empty table and is not read again.
        /// </summary>
        private void Load()
        {
            if (m_attrs == null)
            {
                m_attrs = new Dictionary<ICloudItem, DefaultAttributes>();
                try
                {
                    string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    string fileName = Path.Combine(appData, PersistFileName);
                    using (StreamReader sr = new StreamReader(fileName))
                    {
                        var doc = XDocument.Load(sr);
                        foreach (var el in doc.Root.Elements("Attributes"))
                        {
                            ICloudItem item = null;

                            try
                            {
                                var acc = el.Attribute("Account");
                                var cont = el.Attribute("Container");
                                var path = el.Attribute("Path");

                                // Entries without an account or container name are skipped.
                                if (acc == null || cont == null || string.IsNullOrEmpty(acc.Value) || string.IsNullOrEmpty(cont.Value))
                                {
                                    continue;
                                }

                                // Only the account name is restored. Lookups match these rebuilt
                                // items against callers' items through the key type's Equals and
                                // GetHashCode.
                                var accInfo = IoC.Resolve<IStorageAccountInfoFactory>(StorageAccountType.AzureFiles).CreateAccountInfo(acc.Value, null, false);
                                var container = new Share(new TalraRo.CloudXplorer.Common.Storage.StorageAccount(accInfo, StorageAccountType.AzureFiles), new ShareProperties(cont.Value));
                                if (path != null && !string.IsNullOrEmpty(path.Value))
                                {
                                    // Both slash kinds separate levels and empty segments are
                                    // dropped, e.g. "a//b\c" becomes a → b → c. If no segment
                                    // remains, the entry applies to the container.
                                    var dirs = path.Value.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (dirs.Length > 0)
                                    {
                                        var dir = container.GetFolderReference(dirs[0]);
                                        foreach (var str in dirs.Skip(1))
                                        {
                                            dir = dir.GetFolderReference(str);
                                        }

                                        item = IoC.Resolve<ICloudItemFactory>(StorageAccountType.AzureFiles).CreateItem(dir);
                                    }
                                }

                                if (item == null)
                                {
                                    item = IoC.Resolve<ICloudItemFactory>(StorageAccountType.AzureFiles).CreateItem(container);
                                }

                                var type = el.Element("ContentType");
                                var enc = el.Element("ContentEncoding");
                                var lang = el.Element("ContentLanguage");
                                var cache = el.Element("CacheControl");
                                var disp = el.Element("ContentDisposition");

                                if ((type != null && !string.IsNullOrEmpty(type.Value)) ||
                                    (enc != null && !string.IsNullOrEmpty(enc.Value)) ||
                                    (lang != null && !string.IsNullOrEmpty(lang.Value)) ||
                                    (cache != null && !string.IsNullOrEmpty(cache.Value)) ||
                                    (disp != null && !string.IsNullOrEmpty(disp.Value)))
                                {
                                    var attrs = new DefaultAttributes
                                    {
                                        ContentType = type != null ? type.Value : null,
                                        ContentEncoding = enc != null ? enc.Value : null,
                                        ContentLanguage = lang != null ? lang.Value : null,
                                        CacheControl = cache != null ? cache.Value : null,
                                        ContentDisposition = disp != null ? disp.Value : null
                                    };

                                    // A later entry for the same item overwrites an earlier one.
                                    m_attrs[item] = attrs;
                                }
                            }
                            catch (Exception)
                            {
                                // don't let one bad line stop everything
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // this is just a fallback to prevent a crash.
                }
            }
        }

        /// <summary>
        /// The whole table is saved in the background, so this returns before the file is written.
        /// </summary>
        public void Remove(ICloudItem item)
        {
            lock (m_lockObj)
            {
                Load();
                m_attrs.Remove(item);

                Save(m_attrs.ToArray());
            }
        }

        /// <summary>
        /// The whole table is saved in the background, so this returns before the file is written.
        /// </summary>
        public void Set(ICloudItem item, DefaultAttributes attrs)
        {
            lock (m_lockObj)
            {
                Load();
                m_attrs[item] = attrs;

                Save(m_attrs.ToArray());
            }
        }

        /// <summary>
        /// Returns null unless this exact item has its own entry. Parents are not consulted.
        /// </summary>
        public DefaultAttributes Get(ICloudItem item)
        {
            lock (m_lockObj)
            {
                Load();

                DefaultAttributes result;
                if (m_attrs.TryGetValue(item, out result))
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Walks up through parents until one has an entry, stopping at the account level or when
        /// there is no parent. E.g. folder "a/b" with no own entry returns the entry of "a", or
        /// else of its container.
        /// </summary>
        public DefaultAttributes GetRecursive(ICloudItem item)
        {
            lock (m_lockObj)
            {
                Load();

                DefaultAttributes result;
                if (m_attrs.TryGetValue(item, out result))
                {
                    return result;
                }

                while (result == null)
                {
                    item = item.GetParent();
                    if (item == null || item is AccountItem)
                    {
                        break;
                    }

                    if (m_attrs.TryGetValue(item, out result))
                    {
                        return result;
                    }
                }
            }

            return null;
        }
    }
}
