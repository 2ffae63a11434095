/*
 * Saves folder items as XML "Folder" elements holding subscription, account name and prefix, and
 * rebuilds folder items from that XML. Persist writes only FolderItem entries; UnPersist looks up
 * the matching Data Lake account among those the IoC-resolved account manager holds, then walks
 * the prefix segments to rebuild a chain of folder references. A saved folder whose account is not
 * found, or whose name or prefix is empty, yields no item. Both methods rely on the same element
 * names to round-trip.
 */
using TalraRo.CloudXplorer.Azure.DataLake.Infrastructure;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Helpers;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Xml;

namespace TalraRo.CloudXplorer.Azure.DataLake
{
    /// <summary>
    /// PersistenceManager in <see cref="TalraRo.CloudXplorer.Azure.DataLake"/>
    /// </summary>
    /// <seealso cref="IPersistenceManager" />
    [Export(typeof(IPersistenceManager))]
    [ExportMetadata("AccountType", StorageAccountType.AzureDataLake)]
    public class PersistenceManager : IPersistenceManager
    {
        /// <summary>
        /// Finds the account.
        /// </summary>
        /// <param name="subscription">The subscription.</param>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        private static IStorageAccount FindAccount(string subscription, string name)
        {
            // Compares a probe built from name and subscription against each Data Lake account;
            // StorageAccountInfo.Equals ignores case on both, so "Store1"/"sub" matches
            // "store1"/"SUB". Returns null when nothing matches.
            return IoC.Resolve<IAccountManager>().Accounts.FirstOrDefault(
                x => x.Type == StorageAccountType.AzureDataLake &&
                     new StorageAccountInfo(name) { AdditionalInfo = subscription }.Equals(x.AccountInfo));
        }

        /// <summary>
        /// Persists the specified items to XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="items">The items.</param>
        public void Persist(XmlWriter writer, IEnumerable<ICloudItem> items)
        {
            // Other item kinds, such as files or roots, are skipped and are not written.
            foreach (var item in items.OfType<FolderItem>())
            {
                Folder folder = item.Folder;
                writer.WriteStartElement("Folder");
                writer.WriteElementString("Subscription", folder.Account.AccountInfo.AdditionalInfo);
                writer.WriteElementString("Account", folder.Account.AccountInfo.AccountName);
                // The folder's full path name is stored here; UnPersist splits it back into
                // segments.
                writer.WriteElementString("Prefix", folder.Properties.Name);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Unpersists the items which were saved in XML using Persist.
        /// </summary>
        /// <param name="doc">The node.</param>
        /// <returns></returns>
        public IEnumerable<ICloudItem> UnPersist(XmlNode doc)
        {
            // Every Folder child is read, so each item Persist wrote comes back.
            foreach (XmlNode node in doc.SelectNodes("Folder"))
            {
                string accountName = XmlHelper.GetNodeStringValue(node, "Account");
                string subscription = XmlHelper.GetNodeStringValue(node, "Subscription");
                string prefix = XmlHelper.GetNodeStringValue(node, "Prefix");
                // Subscription may be empty; only account name and prefix are required.
                if (!String.IsNullOrEmpty(accountName) && !String.IsNullOrEmpty(prefix))
                {
                    IStorageAccount account = FindAccount(subscription, accountName);
                    if (account != null)
                    {
                        // Splits on both slash kinds and drops empty segments, so "a//b/" gives
                        // ["a","b"]; a prefix of only slashes gives no parts and no item.
                        var parts = prefix.Split('/', '\\').Where(x => !String.IsNullOrEmpty(x)).ToArray();
                        if (parts.Length > 0)
                        {
                            // The first segment comes from the account's storage and each later
                            // one nests under the previous, ending at the deepest folder.
                            var folder = new DataLakeStorage(account).GetFolderReference(parts[0]);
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
