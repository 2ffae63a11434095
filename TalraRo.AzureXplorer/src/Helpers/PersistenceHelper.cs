/*
 * Saves and restores the explorer's three kinds of connections (service namespaces, storage
 * accounts and subscriptions) as XML files under the current user's application data folder. Each
 * public Persist method walks the children of a tree node and collects the connection objects of
 * the matching nested hierarchies on the calling thread. It then queues a thread-pool item that
 * writes the whole list, replacing the previous file. Secrets and account keys are encrypted with
 * Windows data protection for the current user and stored as Base64. The Load methods reverse
 * this, skip entries that fail to parse or decrypt, drop duplicates, and return a sorted list, or
 * null when the file cannot be read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Security.Cryptography;

using TalraRo.AzureXplorer.Azure;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Hierarchy;
using TalraRo.AzureXplorer.Services;

using VSXtra.Hierarchy;
using System.Security.Cryptography.X509Certificates;
using System.Globalization;
using System.Threading;

namespace TalraRo.AzureXplorer.Helpers
{
    static class PersistenceHelper
    {
        /// <summary>
        /// These are relative paths, combined with the application data folder, and each save
        /// creates their directory first.
        /// </summary>
        private const string PersistAccountsFileName = @"TalraRo Software\AzureXplorer\accounts.xml";
        private const string PersistSubscriptionsFileName = @"TalraRo Software\AzureXplorer\subscriptions.xml";
        private const string PersistServiceNamespacesFileName = @"TalraRo Software\AzureXplorer\namespaces.xml";


        /// <summary>
        /// Takes only children whose nested hierarchy is a service-namespace hierarchy and ignores
        /// all others. The list is built before queueing, so the background write works on a
        /// snapshot taken at call time rather than reading the tree from the pool thread.
        /// </summary>
        public static void PersistServiceNamespaces(HierarchyNode node)
        {
            List<IServiceNamespaceProperties> namespaces = new List<IServiceNamespaceProperties>();

            foreach (HierarchyNode child in node.Children)
            {
                if (child.NestedHierarchy != null && child.NestedHierarchy is ServiceNamespaceHierarchyManager)
                {
                    namespaces.Add(((ServiceNamespaceHierarchyManager)child.NestedHierarchy).Connection);
                }
            }

            // The lambda calls the private overload that takes the list. This method returns
            // before the file is written, and no failure in the write reaches the caller.
            ThreadPool.QueueUserWorkItem(
                state => PersistServiceNamespaces(namespaces)
                );
        }

        /// <summary>
        /// Follows the same pattern as PersistServiceNamespaces, but converts each connection with
        /// ToStorageAccount so the writer works on IStorageAccount values.
        /// </summary>
        public static void PersistAccounts(HierarchyNode node)
        {
            List<IStorageAccount> accounts = new List<IStorageAccount>();

            foreach (HierarchyNode child in node.Children)
            {
                if (child.NestedHierarchy != null && child.NestedHierarchy is StorageAccountHierarchyManager)
                {
                    accounts.Add(((StorageAccountHierarchyManager)child.NestedHierarchy).Connection.ToStorageAccount());
                }
            }

            ThreadPool.QueueUserWorkItem(
                state => PersistAccounts(accounts) 
                );
        }


        /// <summary>
        /// Follows the same pattern again, taking the Subscription object of each subscription
        /// hierarchy.
        /// </summary>
        public static void PersistSubscriptions(HierarchyNode node)
        {
            List<ISubscriptionProperties> subscriptions = new List<ISubscriptionProperties>();

            foreach (HierarchyNode child in node.Children)
            {
                if (child.NestedHierarchy != null && child.NestedHierarchy is SubscriptionHierarchyManager)
                {
                    subscriptions.Add(((SubscriptionHierarchyManager)child.NestedHierarchy).Subscription);
                }
            }

            ThreadPool.QueueUserWorkItem(
                state => PersistSubscriptions(subscriptions) 
                );
        }


        /// <summary>
        /// Rewrites the namespaces file from scratch, because XmlWriter.Create truncates an
        /// existing file. The saved set is exactly the list passed in, and an empty list yields a
        /// bare Namespaces element.
        /// </summary>
        private static void PersistServiceNamespaces(List<IServiceNamespaceProperties> namespaces)
        {
            if (namespaces == null)
            {
                throw new ArgumentNullException("namespaces");
            }

            // Everything after the null check sits inside a catch-all, so I/O or encryption errors
            // end the save without any report.
            try
            {
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                string filePath = Path.Combine(appDataPath, PersistServiceNamespacesFileName);

                // CreateDirectory succeeds without change when the folder already exists, which
                // lets the first save on a machine work too.
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));

                using (XmlWriter writer = XmlWriter.Create(
                    filePath,
                    new XmlWriterSettings
                    {
                        Encoding = Encoding.UTF8,
                        Indent = true
                    }))
                {
                    // Passing true writes standalone="yes" in the XML declaration.
                    writer.WriteStartDocument(true);
                    writer.WriteStartElement("Namespaces");

                    foreach (IServiceNamespaceProperties ns in namespaces)
                    {
                        writer.WriteStartElement("Namespace");

                        writer.WriteElementString("Name", ns.Name);
                        writer.WriteElementString("ServicePath", ns.ServicePath);
                        writer.WriteElementString("IssuerName", ns.IssuerName);
                        // The secret is UTF-8 encoded, encrypted with DPAPI in current-user scope
                        // with no extra entropy, then Base64 encoded. Only the same Windows user
                        // can decrypt it again in LoadServiceNamespaces.
                        writer.WriteElementString("IssuerSecret", Convert.ToBase64String(
                                                                        ProtectedData.Protect(
                                                                            Encoding.UTF8.GetBytes(ns.IssuerSecret),
                                                                            null,
                                                                            DataProtectionScope.CurrentUser)));
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Writes each subscription's ID and display name, then an optional Certificate element
        /// whose content depends on where the certificate lives. LoadSubscriptions reads back the
        /// same element names.
        /// </summary>
        private static void PersistSubscriptions(List<ISubscriptionProperties> subscriptions)
        {
            if (subscriptions == null)
            {
                throw new ArgumentNullException("subscriptions");
            }

            try
            {
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                string filePath = Path.Combine(appDataPath, PersistSubscriptionsFileName);

                Directory.CreateDirectory(Path.GetDirectoryName(filePath));

                using (XmlWriter writer = XmlWriter.Create(
                    filePath,
                    new XmlWriterSettings
                    {
                        Encoding = Encoding.UTF8,
                        Indent = true
                    }))
                {
                    writer.WriteStartDocument(true);
                    writer.WriteStartElement("Subscriptions");

                    foreach (ISubscriptionProperties subscription in subscriptions)
                    {
                        writer.WriteStartElement("Subscription");

                        writer.WriteElementString("ID", subscription.SubscriptionId);
                        writer.WriteElementString("DisplayName", subscription.DisplayName);

                        // A subscription without a certificate gets no Certificate element, and
                        // the loader reads that back as no certificate.
                        if (subscription.Certificate != null)
                        {
                            writer.WriteStartElement("Certificate");

                            writer.WriteElementString("IsStore", subscription.Certificate.IsStoreCertificate ? "true" : "false");

                            // A store certificate is saved by location, store name and thumbprint
                            // so it can be looked up again, while a file certificate is saved only
                            // by its path. The enum values are written with ToString and parsed
                            // back by name.
                            if (subscription.Certificate.IsStoreCertificate)
                            {
                                writer.WriteElementString("StoreLocation", subscription.Certificate.StoreLocation.ToString());
                                writer.WriteElementString("StoreName", subscription.Certificate.StoreName.ToString());
                                writer.WriteElementString("Thumbprint", subscription.Certificate.Thumbprint);
                            }
                            else
                            {
                                writer.WriteElementString("Path", subscription.Certificate.Path);
                            }

                            writer.WriteEndElement();

                        }

                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// A development-storage account stores only its host, because the loader rebuilds its name
        /// and key. A real account stores its name, encrypted key, host and HTTPS flag.
        /// </summary>
        private static void PersistAccounts(List<IStorageAccount> accounts)
        {
            if (accounts == null)
            {
                throw new ArgumentNullException("accounts");
            }

            try
            {
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                string filePath = Path.Combine(appDataPath, PersistAccountsFileName);

                Directory.CreateDirectory(Path.GetDirectoryName(filePath));

                using (XmlWriter writer = XmlWriter.Create(
                    filePath,
                    new XmlWriterSettings
                    {
                        Encoding = Encoding.UTF8,
                        Indent = true
                    }))
                {
                    writer.WriteStartDocument(true);
                    writer.WriteStartElement("Accounts");

                    foreach (IStorageAccount account in accounts)
                    {
                        writer.WriteStartElement("Account");

                        writer.WriteElementString("IsDevStorage", account.IsDevStorage ? "true" : "false");
                        if (account.IsDevStorage)
                        {
                            writer.WriteElementString("Host", account.DomainName);
                        }
                        else
                        {
                            writer.WriteElementString("Name", account.AccountName);
                            // The key is encrypted the same way as namespace secrets: UTF-8
                            // encoding, DPAPI in current-user scope, then Base64.
                            writer.WriteElementString("Key", Convert.ToBase64String(
                                                                ProtectedData.Protect(
                                                                    Encoding.UTF8.GetBytes(account.AccountKey),
                                                                    null,
                                                                    DataProtectionScope.CurrentUser)));
                            writer.WriteElementString("Host", account.DomainName);
                            writer.WriteElementString("UseHttps", account.UseHttps ? "true" : "false");
                        }

                        // Retries is written for both kinds in the invariant culture, matching the
                        // invariant parse in LoadAccounts.
                        writer.WriteElementString("Retries", account.Retries.ToString(CultureInfo.InvariantCulture));

                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Returns null rather than an empty list when the file is missing or is not well-formed
        /// XML, because doc.Load throws and the outer catch returns null. An empty list means the
        /// file loaded but held no usable entries.
        /// </summary>
        public static List<IServiceNamespaceProperties> LoadServiceNamespaces()
        {
            List<IServiceNamespaceProperties> namespaces = new List<IServiceNamespaceProperties>();

            try
            {
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                string filePath = Path.Combine(appDataPath, PersistServiceNamespacesFileName);

                XmlDocument doc = new XmlDocument();

                doc.Load(filePath);

                // The // path matches Namespace elements under a Namespaces element anywhere in
                // the document.
                foreach (XmlNode node in doc.SelectNodes("//Namespaces/Namespace"))
                {
                    XmlNode nameNode = node.SelectSingleNode("Name");
                    XmlNode pathNode = node.SelectSingleNode("ServicePath");
                    XmlNode issuerNode = node.SelectSingleNode("IssuerName");
                    XmlNode secretNode = node.SelectSingleNode("IssuerSecret");

                    // A missing child element becomes null rather than throwing, so a partial
                    // entry still reaches the name check.
                    string name = nameNode != null ? nameNode.InnerText : null;
                    string path = pathNode != null ? pathNode.InnerText : null;
                    string issuer = issuerNode != null ? issuerNode.InnerText : null;
                    string secret = secretNode != null ? secretNode.InnerText : null;

                    // Entries without a name are dropped, since the name is the identity that
                    // equality uses.
                    if (!string.IsNullOrEmpty(name))
                    {
                        // If the secret is missing, is not Base64, or was encrypted by another
                        // Windows user, FromBase64String or Unprotect throws here and only this
                        // entry is skipped.
                        try
                        {
                            // The IssuerName from the file replaces the constructor's "owner"
                            // default even when the element is absent and issuer is null. An empty
                            // ServicePath is stored as null.
                            ServiceNamespaceProperties ns = new ServiceNamespaceProperties 
                            {
                                Name         = name, 
                                ServicePath  = string.IsNullOrEmpty(path) ? null : path,
                                IssuerName   = issuer,
                                IssuerSecret = Encoding.UTF8.GetString(
                                                    ProtectedData.Unprotect(
                                                        Convert.FromBase64String(secret),
                                                        null,
                                                        DataProtectionScope.CurrentUser)) 
                            };

                            // Contains uses ServiceNamespaceProperties.Equals, so a later entry
                            // whose name matches an earlier one ignoring case is dropped and the
                            // first one wins.
                            if (!namespaces.Contains(ns))
                            {
                                namespaces.Add(ns);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }

            // Sorts by name with the default comparer. Names here are never null, since empty
            // names were filtered out above.
            return namespaces
                        .OrderBy(x => x.Name)
                        .ToList();
        }


        /// <summary>
        /// Follows the same shape as LoadServiceNamespaces: null when the file cannot be loaded,
        /// bad entries skipped, duplicates dropped by the Equals of SubscriptionProperties, and the
        /// result sorted.
        /// </summary>
        public static List<ISubscriptionProperties> LoadSubscriptions()
        {
            List<ISubscriptionProperties> subscriptions = new List<ISubscriptionProperties>();

            try
            {
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                string filePath = Path.Combine(appDataPath, PersistSubscriptionsFileName);

                XmlDocument doc = new XmlDocument();

                doc.Load(filePath);

                foreach (XmlNode node in doc.SelectNodes("//Subscriptions/Subscription"))
                {
                    XmlNode idNode = node.SelectSingleNode("ID");
                    XmlNode displayNameNode = node.SelectSingleNode("DisplayName");
                    XmlNode certificateNode = node.SelectSingleNode("Certificate");

                    // The certificate sub-elements are looked up only when a Certificate element
                    // exists; otherwise all four stay null.
                    XmlNode certPathNode = certificateNode != null ? certificateNode.SelectSingleNode("Path") : null;
                    XmlNode certStoreLocationNode = certificateNode != null ? certificateNode.SelectSingleNode("StoreLocation") : null;
                    XmlNode certStoreNameNode = certificateNode != null ? certificateNode.SelectSingleNode("StoreName") : null;
                    XmlNode certThumbprintNode = certificateNode != null ? certificateNode.SelectSingleNode("Thumbprint") : null;


                    string id      = idNode          != null ? idNode.InnerText          : null;
                    string display = displayNameNode != null ? displayNameNode.InnerText : null;
                    string file    = certPathNode    != null ? certPathNode.InnerText    : null;
                    string storeLoc     = certStoreLocationNode != null ? certStoreLocationNode.InnerText : null;
                    string storeName    = certStoreNameNode     != null ? certStoreNameNode.InnerText     : null;
                    string thumbrpint   = certThumbprintNode    != null ? certThumbprintNode.InnerText    : null;
                    

                    if (!string.IsNullOrEmpty(id))
                    {
                        try
                        {
                            SubscriptionProperties props = new SubscriptionProperties();

                            props.SubscriptionId = id;
                            props.DisplayName    = display;

                            // A certificate is built when either a path or a thumbprint is
                            // present. The IsStore element is never read, so a non-empty Path
                            // takes priority over any store data.
                            if (!string.IsNullOrEmpty(file) || !string.IsNullOrEmpty(thumbrpint))
                            {
                                var sp = new SubscriptionCertificate();

                                if (!string.IsNullOrEmpty(file))
                                {
                                    sp.Path = file;
                                }
                                else
                                {
                                    sp.IsStoreCertificate = true;
                                    // Enum.Parse ignores case, so a StoreLocation of "currentuser"
                                    // parses. A missing StoreLocation or StoreName passes null,
                                    // and an unknown value fails to parse; either way Enum.Parse
                                    // throws and the whole subscription is skipped, not just its
                                    // certificate.
                                    sp.StoreLocation = (StoreLocation)Enum.Parse(typeof(StoreLocation), storeLoc, true);
                                    sp.StoreName = (StoreName)Enum.Parse(typeof(StoreName), storeName, true);
                                    sp.Thumbprint = thumbrpint;
                                }

                                props.Certificate = sp;
                            }

                            // The duplicate check relies on SubscriptionProperties' own Equals.
                            if (!subscriptions.Contains(props))
                            {
                                subscriptions.Add(props);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }

            // A subscription without a display name sorts by its ID instead; for example, a null
            // DisplayName with ID "1234" sorts as "1234".
            return subscriptions
                        .OrderBy(x => x.DisplayName ?? x.SubscriptionId)
                        .ToList();
        }


        /// <summary>
        /// An entry is kept when it is marked as development storage, or when it has both a name
        /// and an encrypted key.
        /// </summary>
        public static List<IStorageAccount> LoadAccounts()
        {
            List<IStorageAccount> accounts = new List<IStorageAccount>();

            try
            {
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                string filePath = Path.Combine(appDataPath, PersistAccountsFileName);

                XmlDocument doc = new XmlDocument();

                doc.Load(filePath);

                foreach (XmlNode node in doc.SelectNodes("//Accounts/Account"))
                {
                    XmlNode isDevNode = node.SelectSingleNode("IsDevStorage");
                    XmlNode nameNode = node.SelectSingleNode("Name");
                    XmlNode secretNode = node.SelectSingleNode("Key");
                    XmlNode retriesNode = node.SelectSingleNode("Retries");
                    XmlNode httpsNode = node.SelectSingleNode("UseHttps");
                    XmlNode domainNode = node.SelectSingleNode("Host");

                    // IsDevStorage counts as true only for the text "true" in any letter case. A
                    // missing element or any other value means a real account.
                    bool isDev = isDevNode != null && String.Compare(isDevNode.InnerText, "true", StringComparison.OrdinalIgnoreCase) == 0;
                    string name = nameNode != null ? nameNode.InnerText : null;
                    string secret = secretNode != null ? secretNode.InnerText : null;
                    string retries = retriesNode != null ? retriesNode.InnerText : null;
                    string https = httpsNode != null ? httpsNode.InnerText : null;
                    string domain = domainNode != null ? domainNode.InnerText : null;

                    if (isDev || (!String.IsNullOrEmpty(name) && !String.IsNullOrEmpty(secret)))
                    {
                        try
                        {

                            // Development-storage entries ignore any Name and Key in the file and
                            // use fixed built-in credentials with the third constructor argument
                            // set. A real account's key is decrypted with DPAPI for the current
                            // user, so a key saved by another user throws and that entry is
                            // skipped.
                            StorageAccount account = isDev ?
                                     new StorageAccount("devstoreaccount1", "Eby8goN10oKJsmZxbKiITIfsHxgDLOA0FRoCE41kOZN8DVlvVh6ZMNjUh0E7ry/U6MWNDDRjv/IDUAjawoQWQv==", true) :
                                     new StorageAccount(name, Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(secret), null, DataProtectionScope.CurrentUser)));

                            int R;

                            // Retries is applied only when it parses as a positive
                            // invariant-culture integer. Values such as "0", "-2" or "abc", or a
                            // missing element, keep whatever the StorageAccount constructor set.
                            if (Int32.TryParse(retries, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out R) && R > 0)
                            {
                                account.Retries = R;
                            }

                            if (isDev)
                            {
                                // A dev account with no Host falls back to the loopback address
                                // 127.0.0.1.
                                account.DomainName = string.IsNullOrEmpty(domain) ? "127.0.0.1" : domain;
                            }
                            else
                            {
                                account.DomainName = domain;
                                // UseHttps is true only for "true" in any letter case. A missing
                                // element leaves https null, which String.Compare orders before
                                // "true", so the result is false.
                                account.UseHttps = String.Compare(https, "true", StringComparison.OrdinalIgnoreCase) == 0;
                            }

                            // Contains uses StorageAccount's Equals to drop repeated entries.
                            if (!accounts.Contains(account))
                            {
                                accounts.Add(account);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }

            // Sorts by AccountName with the default comparer.
            return accounts
                        .OrderBy(x => x.AccountName)
                        .ToList();
        }
    }
}
