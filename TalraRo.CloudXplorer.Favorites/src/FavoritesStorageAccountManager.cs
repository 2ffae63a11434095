/*
 * Exports the favorites account manager, which has no display name or property dialog, and an XML
 * persistence manager. Each favorite is saved as an Item element holding the wrapped item's
 * account type and optional display name. The manager registered for that type writes and reads
 * the rest, so favorites of any account type round-trip through one section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Common.Storage;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using System.Xml;

namespace TalraRo.CloudXplorer.Favorites
{
    [Export(typeof(IStorageAccountManager))]
    [ExportMetadata("AccountType", StorageAccountType.Favorites)]
    public class FavoritesStorageAccountManager : IStorageAccountManager
    {
        public string DisplayName { get { return null; } }

        public StorageAccount ShowProperties(IWin32Window owner, StorageAccount acc)
        {
            return null;
        }

        public StorageAccountType AccountType { get { return Common.Storage.StorageAccountType.Favorites; } }
    }

    [Export(typeof(IPersistenceManager))]
    [ExportMetadata("AccountType", StorageAccountType.Favorites)]
    public class PersistenceManager : IPersistenceManager
    {
        public void Persist(XmlWriter writer, IEnumerable<ICloudItem> items)
        {
            foreach (var i in items)
            {
                // Only aggregating wrappers are saved; the root account node and any other items
                // are skipped.
                var item = i as FavAggregatingItemBase;
                if (item != null)
                {
                    writer.WriteStartElement("Item");
                    // The type name is written first so that UnPersist can resolve the same
                    // manager when reading back.
                    writer.WriteAttributeString("StorageAccountType", Enum.GetName(typeof(StorageAccountType), item.Item.StorageAccount.Type));

                    if (!string.IsNullOrEmpty(i.Name)) 
                    {
                        writer.WriteAttributeString("DisplayName", i.Name);
                    }

                    // The inner manager writes while the Item element is still open, so its output
                    // nests inside that element.
                    IoC.Resolve<IPersistenceManager>(item.Item.StorageAccount.Type)
                       .Persist(writer, new [] { item.Item });
                    writer.WriteEndElement();
                }
            }
        }

        public IEnumerable<ICloudItem> UnPersist(System.Xml.XmlNode doc)
        {
            if (doc != null)
            {
                // A query starting with // searches the whole owning document, not only this
                // node's subtree.
                var nodes = doc.SelectNodes("//Item");
                foreach (XmlNode node in nodes)
                {
                    var t = node.Attributes["StorageAccountType"];
                    var name = node.Attributes["DisplayName"];
                    // Elements whose type name is missing, empty or not an enum member name are
                    // skipped.
                    if (t != null && !string.IsNullOrEmpty(t.Value) && Enum.IsDefined(typeof(StorageAccountType), t.Value))
                    {
                        var type = (StorageAccountType)Enum.Parse(typeof(StorageAccountType), t.Value);

                        var item = IoC.Resolve<IPersistenceManager>(type)
                             .UnPersist(node).FirstOrDefault();

                        if (item is ICloudContainerItem)
                        {
                            // A saved display name takes precedence; without one, the wrapped
                            // item's own name is used.
                            yield return new FavContainerItem(item) { Name = name == null ? item.Name : name.Value };
                        }
                        else if (item is ICloudFolderItem)
                        {
                            yield return new FavDirectoryItem(item) { Name = name == null ? item.Name : name.Value };
                        }
                    }
                }
            }
        }
    }
}
