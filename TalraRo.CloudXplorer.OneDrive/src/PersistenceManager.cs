/*
 * Saves selected OneDrive folder items as XML and rebuilds a folder item from that XML. Persist
 * writes one Folder element for each FolderItem and skips every other kind of item. That element
 * holds the folder prefix and, for remote folders, the remote ids. UnPersist reads only the first
 * Folder child node, so it yields at most one item. It rebuilds the folder path from the first
 * OneDrive account registered in the IoC container.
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
using TalraRo.CloudXplorer.OneDrive.Infrastructure;

namespace TalraRo.CloudXplorer.OneDrive
{
    /// <summary>
    /// Persistence manager.
    /// </summary>
    [Export(typeof(IPersistenceManager))]
    [ExportMetadata("AccountType", StorageAccountType.OneDrive)]
    public class PersistenceManager : IPersistenceManager
    {
        /// <summary>
        /// Returns the first registered account of OneDrive type, or null when there is none, in
        /// which case UnPersist yields nothing; when several OneDrive accounts exist, only the
        /// first is used.
        /// </summary>
        private static IStorageAccount FindAccount()
        {
            var accountManager = IoC.Resolve<IAccountManager>();
            return accountManager.Accounts.FirstOrDefault(x => x.Type == StorageAccountType.OneDrive);
        }

        /// <summary>
        /// Persists the items using the specific XmlWriter.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="items">The items.</param>
        public void Persist(XmlWriter writer, IEnumerable<ICloudItem> items)
        {
            foreach (ICloudItem item in items)
            {
                if (item is FolderItem)
                {
                    Folder folder = ((FolderItem)item).Folder;

                    writer.WriteStartElement("Folder");
                    writer.WriteElementString("Prefix", folder.Properties.Name);

                    // Remote ids are written only for remote folders; UnPersist marks a folder
                    // remote again only when both ids read back non-empty.
                    if (folder.Properties.IsRemote)
                    {
                        writer.WriteElementString("RemoteId", folder.Properties.RemoteId);
                        writer.WriteElementString("RemoteDriveId", folder.Properties.RemoteDriveId);
                    }

                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Unpersists the items using the specific XmlNode.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <returns></returns>
        public IEnumerable<ICloudItem> UnPersist(XmlNode doc)
        {
            // Because this method is an iterator, none of this body runs, including the account
            // lookup, until the caller enumerates the result.
            var driveNode = doc.SelectSingleNode("Folder");
            if (driveNode != null) 
            {
                string prefix = XmlHelper.GetNodeStringValue(driveNode, "Prefix", null);
                string remoteId = XmlHelper.GetNodeStringValue(driveNode, "RemoteId", null);
                string remoteDriveId = XmlHelper.GetNodeStringValue(driveNode, "RemoteDriveId", null);

                if (!string.IsNullOrEmpty(prefix))
                {
                    var account = FindAccount();
                    if (account != null)
                    {
                        // Either slash separates segments, and empty ones from leading, trailing
                        // or doubled separators are dropped; for example "Docs/Work\\Reports/"
                        // gives "Docs", "Work", "Reports".
                        var path = prefix.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
                        if (path.Length > 0)
                        {
                            // The first segment comes from the account storage and each later
                            // segment is nested under the previous reference, so the final root is
                            // the deepest folder.
                            Folder root = new OneDriveStorage(account).GetFolderReference(path[0]);
                            foreach (string folder in path.Skip(1))
                            {
                                root = root.GetFolderReference(folder);
                            }

                            if (!string.IsNullOrEmpty(remoteId) && !string.IsNullOrEmpty(remoteDriveId))
                            {
                                root.Properties.IsRemote = true;
                                root.Properties.RemoteId = remoteId;
                                root.Properties.RemoteDriveId = remoteDriveId;
                            }

                            yield return new FolderItem(root);
                        }
                    }
                }
            }
        }
    }
}
