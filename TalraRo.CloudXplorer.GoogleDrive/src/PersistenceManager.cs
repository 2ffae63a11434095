/*
 * Saves and restores Google Drive folder items as XML, exported through MEF as the persistence
 * manager for that account type. Persist writes one Folder element per folder item, with the
 * folder's parent chain nested inside it, and skips other item types. UnPersist reads those
 * elements back and rebuilds each Folder against the first registered Google Drive account.
 * Nothing is restored when no such account exists.
 */
namespace TalraRo.CloudXplorer.GoogleDrive
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Xml;

    using TalraRo.CloudXplorer.Common;
    using TalraRo.CloudXplorer.Common.Infrastructure;
    using TalraRo.CloudXplorer.Common.Storage;
    using TalraRo.CloudXplorer.Common.Helpers;
    using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;

    [Export(typeof(IPersistenceManager))]
    [ExportMetadata("AccountType", StorageAccountType.GoogleDrive)]
    public class PersistenceManager : IPersistenceManager
    {
        #region Methods

        /// <summary>
        /// Returns the first account of type GoogleDrive from the resolved account manager, or null
        /// if there is none.
        /// </summary>
        private static IStorageAccount FindAccount()
        {
            IAccountManager accountManager = IoC.Resolve<IAccountManager>();
            return accountManager.Accounts.FirstOrDefault(x => x.Type == StorageAccountType.GoogleDrive);
        }

        /// <summary>
        /// Writes Id and Prefix, then the parent's element before closing this one, so ancestry
        /// becomes nesting. A folder "a/b/" with parent "a/" yields Folder(Id, Prefix "a/b/",
        /// Folder(Id, Prefix "a/")).
        /// </summary>
        private static void PersistFolder(XmlWriter writer, Folder folder)
        {
            writer.WriteStartElement("Folder");
            writer.WriteElementString("Id", folder.Properties.Id);
            writer.WriteElementString("Prefix", folder.Properties.Name);

            if (folder.Parent != null)
            { 
                // recursive for parent
                PersistFolder(writer, folder.Parent);
            }
            
            writer.WriteEndElement();
        }

        /// <summary>
        /// The parent is rebuilt first from the nested Folder element. A node missing Id or Prefix
        /// yields null, which also leaves a child without a parent. The prefix is forced to end in
        /// exactly one slash: "a/b//" and "a/b" both become "a/b/".
        /// </summary>
        private static Folder UnPersistFolder(IStorageAccount account, XmlNode node)
        { 
            string id = XmlHelper.GetNodeStringValue (node, "Id", null);
            string prefix = XmlHelper.GetNodeStringValue (node, "Prefix", null);

            if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(prefix))
            {
                Folder parent = null;

                XmlNode parentNode = node.SelectSingleNode("Folder");
                if (parentNode != null)
                {
                    parent = UnPersistFolder(account, parentNode);
                }

                Folder folder = new Folder(account, parent, new FolderProperties(prefix.TrimEnd('/') + "/"));
                folder.Properties.Id = id;

                return folder;
            }

            return null;
        }

        #endregion

        #region IPersistanceManager Implementation

        public void Persist(XmlWriter writer, IEnumerable<ICloudItem> items)
        { 
            foreach (ICloudItem item in items)
            {
                FolderItem folderItem = item as FolderItem;
                if (folderItem != null)
                {
                    PersistFolder(writer, folderItem.Folder);
                }
            }
        }

        public IEnumerable<ICloudItem> UnPersist(XmlNode doc)
        {
            // Every top-level Folder child is read, so one item comes back for each folder
            // that was written.
            foreach (XmlNode node in doc.SelectNodes("Folder"))
            {
                // The account is looked up for each node, and a null result skips the node instead
                // of failing.
                IStorageAccount account = FindAccount();
                if (account != null)
                { 
                    Folder folder = UnPersistFolder(account, node);
                    if (folder != null)
                    {
                        yield return new FolderItem(folder);
                    }
                }
            }
        }

        #endregion
    }
}
