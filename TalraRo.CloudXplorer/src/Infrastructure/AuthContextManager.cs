/*
 * Saves and restores authentication contexts for every registered auth manager in an XML file
 * under the roaming ApplicationData folder. Save writes an Auth root with one Contexts element per
 * IAuthManager, tagged with its StorageAccountType and filled by that manager's Persist; Load
 * finds those elements and passes each to the manager resolved for its type through UnPersist.
 * Both work on the thread pool and return at once, and any exception inside them is swallowed.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Auth;
using TalraRo.CloudXplorer.Common.Storage;
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading.Tasks;
using System.Xml;

namespace TalraRo.CloudXplorer.Infrastructure
{
    [Export(typeof(IAuthContextManager))]
    public class AuthContextManager : IAuthContextManager
    {
        private const string PersistFileName = @"TalraRo Software\CloudXplorer\auth.xml";

        public void Load()
        {
            Task.Run(() =>
            {
                try
                {
                    // FileShare.ReadWrite lets the file be opened while another handle has it open
                    // for writing.
                    using (FileStream stream = new FileStream(
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PersistFileName),
                        FileMode.Open,
                        FileAccess.Read,
                        FileShare.ReadWrite))
                    {
                        XmlDocument doc = new XmlDocument();
                        // With no resolver, external references in the file are not fetched.
                        doc.XmlResolver = null;
                        doc.Load(stream);
                        // "//Contexts" matches Contexts elements at any depth, not only directly
                        // under Auth.
                        foreach (XmlNode node in doc.SelectNodes("//Contexts"))
                        {
                            XmlAttribute att = node.Attributes["StorageAccountType"];
                            StorageAccountType type;
                            // Elements without a parseable type are skipped; Enum.TryParse also
                            // accepts numeric text.
                            if (att != null && !string.IsNullOrEmpty(att.Value) &&
                                Enum.TryParse<StorageAccountType>(att.Value, out type))
                            {
                                IAuthManager authManager = IoC.Resolve<IAuthManager>(type);
                                // A type with no registered auth manager is ignored.
                                if (authManager != null)
                                {
                                    authManager.UnPersist(node);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        public void Save()
        {
            Task.Run(() =>
            {
                try
                {
                    // XmlWriter.Create with a path replaces any existing file.
                    using (XmlWriter writer = XmlWriter.Create(
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PersistFileName)))
                    {
                        writer.WriteStartDocument();
                        writer.WriteStartElement("Auth");
                        foreach (IAuthManager manager in IoC.ResolveAll<IAuthManager>())
                        {
                            writer.WriteStartElement("Contexts");
                            writer.WriteAttributeString("StorageAccountType", manager.AccountType.ToString());
                            manager.Persist(writer);
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                        writer.WriteEndDocument();
                    }
                }
                catch (Exception)
                {
                }
            });
        }
    }
}
