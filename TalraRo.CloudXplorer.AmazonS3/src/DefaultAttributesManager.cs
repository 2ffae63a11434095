using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AmazonS3
{
    /// <summary>
    /// The content headers new objects get when uploaded below a bucket or folder.
    /// </summary>
    class DefaultAttributes
    {
        public string ContentType { get; set; }

        public string ContentEncoding { get; set; }

        public string ContentLanguage { get; set; }

        public string CacheControl { get; set; }

        public string ContentDisposition { get; set; }
    }

    /// <summary>
    /// Keeps the default content headers per bucket and folder in an XML file under the user's
    /// application data folder.
    /// </summary>
    [Export]
    class DefaultAttributesManager
    {
        private const string PersistFileName = @"TalraRo Software\CloudXplorer\{6B0D3E52-2C71-4D1B-9F4A-5E3C8A1D7B20}.xml";

        private readonly object m_lockObj = new object();

        private Dictionary<string, DefaultAttributes> m_attrs;

        private static string FileName
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PersistFileName); }
        }

        /// <summary>
        /// The key of a bucket or folder: account, bucket and prefix; null for other items.
        /// </summary>
        private static string GetKey(ICloudItem item)
        {
            if (item is BucketItem)
            {
                var bucket = ((BucketItem)item).Bucket;
                return bucket.Account.AccountInfo.AccountName + "|" + bucket.Name + "|";
            }
            if (item is FolderItem)
            {
                var folder = ((FolderItem)item).Folder;
                return folder.Bucket.Account.AccountInfo.AccountName + "|" + folder.Bucket.Name + "|" + folder.Prefix;
            }
            return null;
        }

        private void Load()
        {
            if (m_attrs != null)
            {
                return;
            }
            m_attrs = new Dictionary<string, DefaultAttributes>();
            try
            {
                if (!File.Exists(FileName))
                {
                    return;
                }
                foreach (var el in XDocument.Load(FileName).Root.Elements("Attributes"))
                {
                    m_attrs[(string)el.Attribute("Key")] = new DefaultAttributes
                    {
                        ContentType = (string)el.Element("ContentType"),
                        ContentEncoding = (string)el.Element("ContentEncoding"),
                        ContentLanguage = (string)el.Element("ContentLanguage"),
                        CacheControl = (string)el.Element("CacheControl"),
                        ContentDisposition = (string)el.Element("ContentDisposition")
                    };
                }
            }
            catch (Exception)
            {
                // An unreadable file leaves the table empty.
            }
        }

        private void Save()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FileName));
                new XElement("DefaultAttributes", m_attrs.Select(x => new XElement("Attributes",
                    new XAttribute("Key", x.Key),
                    new XElement("ContentType", x.Value.ContentType ?? string.Empty),
                    new XElement("ContentEncoding", x.Value.ContentEncoding ?? string.Empty),
                    new XElement("ContentLanguage", x.Value.ContentLanguage ?? string.Empty),
                    new XElement("CacheControl", x.Value.CacheControl ?? string.Empty),
                    new XElement("ContentDisposition", x.Value.ContentDisposition ?? string.Empty)))).Save(FileName);
            }
            catch (Exception)
            {
                // The table stays in memory for this session.
            }
        }

        public void Set(ICloudItem item, DefaultAttributes attrs)
        {
            var key = GetKey(item);
            if (key == null)
            {
                return;
            }
            lock (m_lockObj)
            {
                Load();
                if (attrs == null)
                {
                    m_attrs.Remove(key);
                }
                else
                {
                    m_attrs[key] = attrs;
                }
                Save();
            }
        }

        /// <summary>
        /// The entry of this bucket or folder itself, or null.
        /// </summary>
        public DefaultAttributes Get(ICloudItem item)
        {
            var key = GetKey(item);
            lock (m_lockObj)
            {
                Load();
                DefaultAttributes result;
                return key != null && m_attrs.TryGetValue(key, out result) ? result : null;
            }
        }

        /// <summary>
        /// The entry of the nearest bucket or folder above the item that has one, or null.
        /// </summary>
        public DefaultAttributes GetRecursive(ICloudItem item)
        {
            for (var current = item; current != null && !(current is AccountItem); current = current.GetParent())
            {
                var result = Get(current);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }
    }
}
