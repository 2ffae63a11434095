/*
 * Writes Amazon S3 bucket and folder items to XML and reads them back, and is exported through MEF
 * with AccountType metadata. Persist writes a Bucket element per bucket item and, for each folder
 * item, a Folder element wrapping a Bucket element and a Prefix. UnPersist reads one such entry
 * and resolves its account by name through the registered IAccountManager. It then rebuilds the
 * item, and yields nothing when data is missing or no account matches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Xml;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Helpers;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AmazonS3
{
    [Export(typeof (IPersistenceManager))]
    [ExportMetadata("AccountType", StorageAccountType.AmazonS3)]
    // ReSharper disable once InconsistentNaming
    public class PersistenceManager : IPersistenceManager
    {
        /// <summary>
        /// Returns the first registered S3 account whose info equals one built from name alone.
        /// S3StorageAccountInfo equality compares only names, case-sensitively, so the key plays no
        /// part. Returns null when nothing matches. It is virtual so the lookup can be replaced.
        /// </summary>
        protected virtual IStorageAccount FindAccount(string name)
        {
            return
                IoC.Resolve<IAccountManager>()
                    .Accounts.FirstOrDefault(
                        x =>
                            x.Type == StorageAccountType.AmazonS3 && new S3StorageAccountInfo(name).Equals(x.AccountInfo));
        }

        /// <summary>
        /// Rebuilds an S3Bucket from the Account, Name and CreatedAt children of node. Returns null
        /// when either name is missing or empty, or when no matching account is registered.
        /// </summary>
        private S3Bucket UnpersistBucket(XmlNode node)
        {
            string accountName = XmlHelper.GetNodeStringValue(node, "Account", null);
            string bucketName = XmlHelper.GetNodeStringValue(node, "Name", null);
            DateTime? createdAt = XmlHelper.GetNodeDateTimeValue(node, "CreatedAt", true, null);

            // This check also keeps FindAccount from being called with an empty name, which the
            // S3StorageAccountInfo constructor would reject with an exception.
            if (!string.IsNullOrEmpty(accountName) && !string.IsNullOrEmpty(bucketName))
            {
                IStorageAccount account = FindAccount(accountName);

                if (account != null)
                {
                    // When no creation time was read, the current UTC time stands in for it.
                    return new S3Bucket(account,
                        new BucketProperties(bucketName)
                        {
                            CreatedAt = createdAt ?? DateTime.UtcNow
                        });
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the three values UnpersistBucket reads back, so the element names on both sides
        /// must stay in step.
        /// </summary>
        private void PersistBucket(XmlWriter writer, S3Bucket bucket)
        {
            writer.WriteStartElement("Bucket");
            writer.WriteElementString("Account", bucket.Account.AccountInfo.AccountName);
            writer.WriteElementString("Name", bucket.Properties.Name);
            writer.WriteElementString("CreatedAt", DateTimeHelper.ConvertDateTimeToIsoString(bucket.Properties.CreatedAt));
            writer.WriteEndElement();
        }

        /// <summary>
        /// A BucketItem is written as a Bucket element. Any other item is cast to FolderItem and
        /// written as a Folder element holding its bucket and only its own full prefix; parent
        /// folders are not written.
        /// </summary>
        public void Persist(XmlWriter writer, IEnumerable<ICloudItem> items)
        {
            foreach (ICloudItem cloudItem in items)
            {
                if (cloudItem is BucketItem)
                {
                    S3Bucket bucket = ((BucketItem) cloudItem).Bucket;
                    PersistBucket(writer, bucket);

                }
                else
                {
                    S3Folder folder = ((FolderItem) cloudItem).Folder;

                    writer.WriteStartElement("Folder");
                    PersistBucket(writer, folder.Bucket);
                    writer.WriteElementString("Prefix", folder.Prefix);
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Reads the first Folder child of doc, and the first Bucket child only when there is no
        /// Folder, so at most one item is yielded per call. As an iterator, it reads nothing until
        /// the result is enumerated.
        /// </summary>
        public IEnumerable<ICloudItem> UnPersist(XmlNode doc)
        {
            XmlNode dirNode = doc.SelectSingleNode("Folder");

            if (dirNode == null)
            {
                XmlNode bucketNode = doc.SelectSingleNode("Bucket");
                if (bucketNode != null)
                {
                    S3Bucket bucket = UnpersistBucket(bucketNode);

                    if (bucket != null)
                    {
                        yield return new BucketItem(bucket);
                    }
                }
            }
            else
            {
                string prefix = XmlHelper.GetNodeStringValue(dirNode, "Prefix", null);

                // An empty or missing prefix yields nothing, since there is no folder to rebuild.
                if (!string.IsNullOrEmpty(prefix))
                {
                    XmlNode bucketNode = dirNode.SelectSingleNode("Bucket");

                    if (bucketNode != null)
                    {
                        S3Bucket bucket = UnpersistBucket(bucketNode);
                        if (bucket != null)
                        {
                            // Splitting on both slash kinds and dropping empty entries turns
                            // "a/b/c/" into a, b and c. The loop then chains folders with prefixes
                            // "a/", "a/b/" and "a/b/c/", each with the previous one as parent. The
                            // deepest folder is returned.
                            string[] segments = prefix.Split(new[] { '/', '\\' },
                                StringSplitOptions.RemoveEmptyEntries);

                            S3Folder baseFolder = new S3Folder(bucket, segments[0] + "/");

                            foreach (string segment in segments.Skip(1))
                            {
                                baseFolder = new S3Folder(bucket, baseFolder, baseFolder.Prefix + segment + "/");
                            }

                            yield return new FolderItem(baseFolder);
                        }
                    }
                }
            }
        }
    }
}
