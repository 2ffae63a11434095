/*
 * Writes BackBlaze bucket and folder items to XML and rebuilds them from it. A bucket is stored as
 * its account name, Id and Name. A folder element nests a full Bucket element and adds Prefix.
 * Reading looks up the account by name among the registered accounts, rebuilds the bucket, and
 * then walks folder references down the prefix one segment at a time. An item whose account is no
 * longer registered is skipped, not recreated.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Xml;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Helpers;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.BackBlaze.Infrastructure;

namespace TalraRo.CloudXplorer.BackBlaze
{
    [Export(typeof(IPersistenceManager))]
    [ExportMetadata("AccountType", StorageAccountType.BackBlaze)]
    public class PersistenceManager : IPersistenceManager
    {
        /// <summary>
        /// Returns the first BackBlaze account whose AccountInfo equals a StorageAccountInfo built
        /// from the stored name, or null if none matches. This method is overridable.
        /// </summary>
        protected virtual IStorageAccount FindAccount(string name)
        {
            return IoC.Resolve<IAccountManager>()
                      .Accounts
                      .FirstOrDefault(x => x.Type == StorageAccountType.BackBlaze && (new StorageAccountInfo(name).Equals(x.AccountInfo)));
        }

        private B2Bucket UnpersistBucket(XmlNode node)
        {
            string accountName = XmlHelper.GetNodeStringValue(node, "Account");
            string id = XmlHelper.GetNodeStringValue(node, "Id");
            string name = XmlHelper.GetNodeStringValue(node, "Name");

            // A missing or empty Account, Name or Id, or an account name that matches no
            // registered account, yields null instead of a bucket.
            if (!string.IsNullOrEmpty(accountName) &&
                !string.IsNullOrEmpty(name) &&
                !string.IsNullOrEmpty(id))
            {
                IStorageAccount account = FindAccount(accountName);
                if (account != null)
                {
                    return new B2Bucket(account, new BucketProperties(id, name));
                }
            }
            return null;
        }

        #region IPersistenceManager Members

        private void PersistBucket(XmlWriter writer, B2Bucket bucket)
        {
            writer.WriteStartElement("Bucket");
            // The account name written here is what FindAccount matches on when reading.
            writer.WriteElementString("Account", bucket.Account.AccountInfo.AccountName);
            writer.WriteElementString("Id", bucket.Properties.Id);
            writer.WriteElementString("Name", bucket.Properties.Name);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Each item must be a BucketItem or a FolderItem, because any other type makes the
        /// FolderItem cast throw. Folders are written as Folder, then a nested Bucket with Account,
        /// Id and Name, then Prefix, which is the shape UnPersist reads.
        /// </summary>
        public void Persist(XmlWriter writer, IEnumerable<ICloudItem> items)
        {
            foreach(var item in items)
            {
                // Explicit check so that we avoid casting to a general interface.
                if (item is BucketItem)
                {
                    var bucket = ((BucketItem)item).Bucket;
                    PersistBucket(writer, bucket);

                    continue;
                }

                var directory = ((FolderItem)item).Folder;

                writer.WriteStartElement("Folder");
                PersistBucket(writer, directory.Bucket);
                writer.WriteElementString("Prefix", directory.Prefix);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Reads only the first Folder child or, failing that, the first Bucket child, so it yields
        /// at most one item. As an iterator, it does no work until it is enumerated.
        /// </summary>
        public IEnumerable<ICloudItem> UnPersist(XmlNode doc)
        {
            // Try directory.
            var dirNode = doc.SelectSingleNode("Folder");
            if (dirNode == null)
            {
                // Try bucket.
                var bucketNode = doc.SelectSingleNode("Bucket");
                if (bucketNode != null)
                {
                    B2Bucket bucket = UnpersistBucket(bucketNode);
                    if (bucket != null)
                    {
                        yield return new BucketItem(bucket);
                    }
                }
            }
            else
            {
                string prefix = XmlHelper.GetNodeStringValue(dirNode, "Prefix");

                // An empty prefix yields nothing, because the walk below needs at least one
                // segment.
                if (!string.IsNullOrEmpty(prefix))
                {
                    var bucketNode = dirNode.SelectSingleNode("Bucket");
                    if (bucketNode != null)
                    {
                        B2Bucket bucket = UnpersistBucket(bucketNode);

                        if (bucket != null)
                        {
                            // Splits on both slash kinds and drops empty segments, so
                            // "photos/2020/" becomes "photos" and "2020".
                            string[] folderNames = prefix.Split(new[] {'/', '\\'}, System.StringSplitOptions.RemoveEmptyEntries);

                            // The first segment resolves from the bucket, and each later segment
                            // nests inside the previous folder, giving photos, then photos/2020.
                            var folder = bucket.GetFolderReference(folderNames[0]);
                            foreach (string folderName in folderNames.Skip(1))
                            {
                                folder = folder.GetFolderReference(folderName);
                            }

                            yield return new FolderItem(folder);
                        }
                    }
                }  
            }
        }

        #endregion
    }
}
