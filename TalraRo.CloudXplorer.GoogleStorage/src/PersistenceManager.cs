/*
 * Saves selected buckets and folders to XML and rebuilds them later, exported through MEF for
 * Google Storage accounts. Persist writes a Bucket element for each bucket, or a Folder element
 * that wraps a Bucket element plus a Prefix. UnPersist reads those same element names back and
 * matches each saved account name against the accounts the account manager holds now. Entries with
 * empty fields or an unknown account are skipped silently, so the loaded list can be shorter than
 * the saved one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Xml;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Helpers;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;

namespace TalraRo.CloudXplorer.GoogleStorage
{
    [Export(typeof(IPersistenceManager))]
    [ExportMetadata("AccountType", StorageAccountType.GoogleStorage)]
    public class PersistenceManager : IPersistenceManager
    {
        /// <summary>
        /// Finds the Google Storage account whose info equals one built from the saved name, or
        /// returns null when none matches. Because it is virtual, it can be overridden.
        /// </summary>
        protected virtual IStorageAccount FindAccount(string name)
        {
            return IoC.Resolve<IAccountManager>().Accounts.FirstOrDefault(
                x =>
                (x.Type == StorageAccountType.GoogleStorage) && new GsStorageAccountInfo(name).Equals(x.AccountInfo));
        }

        #region Helpers

        /// <summary>
        /// Element names shared by writing and reading; changing one stops previously saved XML
        /// from loading.
        /// </summary>
        private static class PersistanceNodes
        {           
            public const string Account = "Account";
            public const string Bucket = "Bucket";
            public const string Name = "Name";
            public const string Prefix = "Prefix";
            public const string CreatedAt = "CreatedAt";
        }

        private GsBucket UnpersistBucket(XmlNode node)
        {
            var accountName = XmlHelper.GetNodeStringValue(node, PersistanceNodes.Account);
            var bucketName = XmlHelper.GetNodeStringValue(node, PersistanceNodes.Name);
            var createdAt = XmlHelper.GetNodeDateTimeValue(node, PersistanceNodes.CreatedAt, true);

            // Both names are required. A missing account or bucket name, or an account that is no
            // longer registered, yields null.
            if (!string.IsNullOrEmpty(accountName) && !string.IsNullOrEmpty(bucketName))
            {
                var storageAccount = FindAccount(accountName);
                if (storageAccount != null)
                {
                    // A missing CreatedAt falls back to the current UTC time.
                    return new GsBucket(storageAccount, new BucketProperties(bucketName)
                    {
                        CreatedAt = createdAt == null ? DateTime.UtcNow : createdAt.Value
                    });
                }
            }

            return null;
        }

        /// <summary>
        /// Writes a Bucket element with Account, Name and CreatedAt children, the date as an ISO
        /// string, in the form UnpersistBucket reads.
        /// </summary>
        private void PersistBucket(XmlWriter writer, GsBucket bucket)
        {
            writer.WriteStartElement(PersistanceNodes.Bucket);
            writer.WriteElementString(PersistanceNodes.Account, bucket.Account.AccountInfo.AccountName);
            writer.WriteElementString(PersistanceNodes.Name, bucket.Properties.Name);
            writer.WriteElementString(PersistanceNodes.CreatedAt, DateTimeHelper.ConvertDateTimeToIsoString(bucket.Properties.CreatedAt));
            writer.WriteEndElement();
        }
        #endregion

        /// <summary>
        /// Items that are not BucketItem are cast to FolderItem, so only those two kinds are
        /// expected. A folder is saved as a Folder element holding its bucket's element followed by
        /// its Prefix.
        /// </summary>
        public void Persist(XmlWriter writer, IEnumerable<ICloudItem> items)
        {
            foreach (var item in items)
            {
                if (item is BucketItem)
                {
                    var bucket = ((BucketItem)item).Bucket;
                    PersistBucket(writer, bucket);
                }
                else
                {
                    var folder = ((FolderItem)item).Folder;
                    writer.WriteStartElement("Folder");
                    PersistBucket(writer, folder.Bucket);
                    writer.WriteElementString(PersistanceNodes.Prefix, folder.Prefix);
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Yields one item for each Folder or Bucket child, in the order they were written.
        /// </summary>
        public IEnumerable<ICloudItem> UnPersist(XmlNode doc)
        {            
            // Selects only the direct Folder and Bucket children; the XPath union returns them in
            // document order.
            foreach (XmlNode node in doc.SelectNodes("Folder|" + PersistanceNodes.Bucket))
            {
                if (node.Name != "Folder")
                {
                    var bucket = UnpersistBucket(node);
                    if (bucket != null)
                    {
                        yield return new BucketItem(bucket);
                    }
                }
                else
                {
                    // A folder is skipped if it has no prefix or no nested Bucket element, or if
                    // its bucket can't be resolved.
                    var prefix = XmlHelper.GetNodeStringValue(node, PersistanceNodes.Prefix);
                    if (!string.IsNullOrEmpty(prefix))
                    {
                        var bucketNode = node.SelectSingleNode(PersistanceNodes.Bucket);

                        if (bucketNode != null)
                        {
                            var bucket = UnpersistBucket(bucketNode);

                            if (bucket != null)
                            {
                                // Rebuilds the folder chain one segment at a time from the bucket,
                                // splitting on either slash and dropping empty segments. For
                                // example, "a/b/" gives folder a, then b under a.
                                var parts = prefix.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
                                var folder = bucket.GetFolderReference(parts[0]);
                                foreach (var part in parts.Skip(1))
                                {
                                    folder = folder.GetFolderReference(part);
                                }
                                yield return new FolderItem(folder);
                            }
                        }
                    }
                }
            }
        }
    }
}
