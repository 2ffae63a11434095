/*
 * Saves container and folder items to XML and restores them. Persist writes a Container element
 * per container, or a Folder element that wraps a Container element plus a Prefix. UnPersist reads
 * one such element back and rebuilds the item. It matches the stored account name and endpoint
 * against the accounts registered with the account manager, and yields nothing when no account
 * matches.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System;
using System.Xml;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Helpers;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs
{
    [Export(typeof(IPersistenceManager))]
    [ExportMetadata("AccountType", StorageAccountType.AzureBlobs)]
    public class PersistenceManager : IPersistenceManager
    {
        protected virtual IStorageAccount FindAccount(string name, string endpoint)
        {
            // Matches by building a probe StorageAccountInfo from the name and endpoint and
            // relying on its Equals against each Azure Blobs account.
            return IoC.Resolve<IAccountManager>().Accounts.FirstOrDefault(x => x.Type == StorageAccountType.AzureBlobs && new StorageAccountInfo(name) { AdditionalInfo = endpoint }.Equals(x.AccountInfo));
        }

        private Container UnpersistContainer(XmlNode node)
        {
            string accountName = XmlHelper.GetNodeStringValue(node, "Account");
            string endpoint = XmlHelper.GetNodeStringValue(node, "Endpoint");
            string containerName = XmlHelper.GetNodeStringValue(node, "Name");
            string eTag = XmlHelper.GetNodeStringValue(node, "ETag");
            DateTime? lastModified = XmlHelper.GetNodeDateTimeValue(node, "LastModified", true);

            // Both account and container name are required; the endpoint and ETag may be empty.
            if (!String.IsNullOrEmpty(accountName) && !String.IsNullOrEmpty(containerName))
            {
                IStorageAccount account = FindAccount(accountName, endpoint);

                if (account != null)
                {
                    // A missing LastModified value is replaced by the current UTC time.
                    return new Container(account, new ContainerProperties(containerName) { ETag = eTag, LastModifiedUtc = (lastModified.HasValue ? lastModified.Value : DateTime.UtcNow) });
                }
            }

            return null;
        }

        private void PersistContainer(XmlWriter writer, Container container)
        {
            writer.WriteStartElement("Container");
            writer.WriteElementString("Account", container.Account.AccountInfo.AccountName);
            writer.WriteElementString("Endpoint", container.Account.AccountInfo.AdditionalInfo);
            writer.WriteElementString("Name", container.Properties.Name);
            writer.WriteElementString("ETag", container.Properties.ETag);
            writer.WriteElementString("LastModified", DateTimeHelper.ConvertDateTimeToIsoString(container.Properties.LastModifiedUtc));
            writer.WriteEndElement();
        }

        public void Persist(XmlWriter writer, IEnumerable<ICloudItem> items)
        {
            foreach (ICloudItem item in items)
            {
                // Any item that is not a ContainerItem is cast to FolderItem, so other item types
                // throw InvalidCastException.
                if (item is ContainerItem)
                {
                    Container container = ((ContainerItem)item).Container;
                    PersistContainer(writer, container);
                }
                else
                {
                    Folder folder = ((FolderItem)item).Folder;
                    // The Folder element nests a full Container element before Prefix, which is
                    // the shape UnPersist looks for.
                    writer.WriteStartElement("Folder");
                    PersistContainer(writer, folder.Container);
                    writer.WriteElementString("Prefix", folder.Prefix);
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Iterator method: nothing is read until the result is enumerated. It yields at most one
        /// item, and a Folder child takes precedence over a Container child.
        /// </summary>
        public IEnumerable<ICloudItem> UnPersist(XmlNode doc)
        {
            XmlNode folderNode = doc.SelectSingleNode("Folder");

            if (folderNode != null)
            {
                string prefix = XmlHelper.GetNodeStringValue(folderNode, "Prefix");

                // An empty prefix yields nothing, even when a valid container is present.
                if (!String.IsNullOrEmpty(prefix))
                {
                    XmlNode containerNode = folderNode.SelectSingleNode("Container");

                    if (containerNode != null)
                    {
                        Container container = UnpersistContainer(containerNode);

                        if (container != null)
                        {
                            // Splits on both slash kinds and drops empty segments. It then
                            // rebuilds the parent chain and yields the deepest folder. Example:
                            // "a/b\c/" gives segments a, b, c and folders "a/", "a/b/" and
                            // "a/b/c/", each parented to the previous one.
                            string[] sub = prefix.Split('/', '\\').Where(x => !String.IsNullOrEmpty(x)).ToArray();
                            Folder folder = new Folder(container, sub[0] + "/");

                            foreach (string f in sub.Skip(1))
                            {
                                folder = new Folder(container, folder, folder.Prefix + f + "/");
                            }

                            yield return new FolderItem(folder);
                        }
                    }
                }
            }
            else
            {
                XmlNode containerNode = doc.SelectSingleNode("Container");

                if (containerNode != null)
                {
                    Container container = UnpersistContainer(containerNode);

                    if (container != null)
                    {
                        yield return new ContainerItem(container);
                    }
                }
            }
        }
    }
}
