/*
 * Keeps an encryption setting (method and optional key ARN) for each S3 bucket and persists the
 * list as XML in a fixed file under the roaming application data folder. Get, Set and Remove each
 * take the lock, load the file into memory on first use, and then work on the in-memory list. Set
 * and Remove then pass a copy of the list to Save, which writes it on a background task. Loaded
 * entries are rebuilt into buckets by looking up their account by name among the configured S3
 * accounts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    /// <summary>
    /// MEF shares one instance per container, so all callers use the same list, which is why each
    /// public method locks m_lockObj.
    /// </summary>
    [Export()]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class S3BucketEncryptionPolicyManager
    {
        private const String PersistFileName = @"TalraRo Software\CloudXplorer\{E50CADF9-01C0-44EC-9FDF-3C7347352820}.xml";

        /// <summary>
        /// Guards m_policies, m_saveTask and m_unreadFile across Get, Set and Remove.
        /// </summary>
        private readonly Object m_lockObj;
        /// <summary>
        /// Null until the first Load, and never null after it, even when reading failed.
        /// </summary>
        private List<S3BucketEncryptionPolicy> m_policies;
        private Task m_saveTask;
        /// <summary>
        /// Set when the file is there but could not be read, so this session's saves leave it as
        /// it is instead of overwriting the policies it holds.
        /// </summary>
        private bool m_unreadFile;

        public S3BucketEncryptionPolicyManager()
        {
            m_lockObj = new Object();
        }

        /// <summary>
        /// Returns the first configured AmazonS3 account whose account info equals one built from
        /// the stored name, or null when none matches, for example after that account was removed.
        /// </summary>
        private IStorageAccount FindAccount(String name)
        {
            var accountManager = IoC.Resolve<IAccountManager>();

            var accounts = accountManager.Accounts;

            return accounts.FirstOrDefault(x => x.Type == StorageAccountType.AmazonS3 && new S3StorageAccountInfo(name).Equals(x.AccountInfo));
        }

        /// <summary>
        /// Always called under m_lockObj, so reading and replacing m_saveTask is not raced. The
        /// caller passes a copy of the list, so the background write does not see later changes to
        /// m_policies, though it shares the policy objects.
        /// </summary>
        private void Save(List<S3BucketEncryptionPolicy> policies)
        {
            if (m_unreadFile)
            {
                return;
            }

            // ContinueWith runs each write whether or not the previous one threw; starting from a
            // completed task makes the first write start at once on the default scheduler.
            m_saveTask = (m_saveTask ?? Task.FromResult(0)).ContinueWith(
                _ =>
                    {
                        try
                        {
                            // Overwrites the whole file each time; saves run one after another
                            // in the order they were requested.
                            using (var stream = new StreamWriter(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PersistFileName), false))
                            {
                                // Each Policy holds Bucket (Account, Name), Method as the enum
                                // name, and KeyArn; a null KeyArn is written as an empty element
                                // and reads back as an empty string.
                                var rootElement = new XElement("Policies");

                                foreach (var policy in policies)
                                {
                                    rootElement.Add(
                                        new XElement("Policy",
                                                     new XElement(
                                                         "Bucket",
                                                         new XElement("Account", policy.Bucket.Account.AccountInfo.AccountName),
                                                         new XElement("Name", policy.Bucket.Name)),
                                                     new XElement("Method", policy.Method.ToString()),
                                                     new XElement("KeyArn", policy.KeyArn)));
                                }

                                rootElement.Save(stream);
                            }
                        }
                        catch (Exception)
                        {
                            // Could be IO problem or don't have permissions to write to ApplicationData.
                        }
                    }, TaskScheduler.Default);
        }

        /// <summary>
        /// Must be called under m_lockObj. The list is assigned before reading, so a failed or
        /// partial read still counts as loaded and is not retried; a file that is there but failed
        /// to read is not saved over.
        /// </summary>
        private void Load()
        {
            if (m_policies == null)
            {
                m_policies = new List<S3BucketEncryptionPolicy>();

                try
                {
                    using (var stream = new StreamReader(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PersistFileName)))
                    {
                        // A missing file, malformed XML or a document without a root throws here,
                        // and the catch leaves the list empty.
                        var doc = XDocument.Load(stream, LoadOptions.None);

                        var nodes = doc.Root.Elements("Policy");

                        foreach (var node in nodes)
                        {
                            var bucketNode = node.Element("Bucket");
                            var methodNode = node.Element("Method");
                            var keyArnNode = node.Element("KeyArn");

                            S3EncryptionMethod method;
                            // Bad entries are skipped one by one: a missing Bucket or Method, a
                            // Method that is not an S3EncryptionMethod name or number, an empty
                            // account or bucket name, or an account that is no longer configured.
                            if (bucketNode != null && methodNode != null && Enum.TryParse(methodNode.Value, out method))
                            {
                                var accountNameNode = bucketNode.Element("Account");
                                var bucketNameNode = bucketNode.Element("Name");

                                if (accountNameNode != null && !String.IsNullOrEmpty(accountNameNode.Value) &&
                                    bucketNameNode != null && !String.IsNullOrEmpty(bucketNameNode.Value))
                                {
                                    var account = FindAccount(accountNameNode.Value);

                                    if (account != null)
                                    {
                                        var policy = new S3BucketEncryptionPolicy
                                                         {
                                                             Method = method,
                                                             Bucket = new S3Bucket(account, new BucketProperties(bucketNameNode.Value)),
                                                             KeyArn = keyArnNode == null ? null : keyArnNode.Value
                                                         };

                                        m_policies.Add(policy);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Could be IO problem, don't have permissions to load from disk or invalid format.
                    m_unreadFile = File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PersistFileName));
                }
            }
        }

        /// <summary>
        /// List.Remove uses default equality, and S3BucketEncryptionPolicy does not override
        /// Equals, so only the same instance that Get returned is removed. The file is saved even
        /// when nothing matched.
        /// </summary>
        public void Remove(S3BucketEncryptionPolicy policy)
        {
            lock (m_lockObj)
            {
                Load();

                m_policies.Remove(policy);
                Save(new List<S3BucketEncryptionPolicy>(m_policies));
            }
        }

        /// <summary>
        /// Replaces any entry for a bucket equal by S3Bucket.Equals, so Set never leaves two
        /// policies for one bucket.
        /// </summary>
        public void Set(S3BucketEncryptionPolicy policy)
        {
            lock (m_lockObj)
            {
                Load();

                // Get locks m_lockObj again; Monitor locks are reentrant on one thread, so this
                // does not deadlock.
                var existingPolicy = Get(policy.Bucket);
                if (existingPolicy != null)
                {
                    m_policies.Remove(existingPolicy);
                }

                m_policies.Add(policy);
                Save(new List<S3BucketEncryptionPolicy>(m_policies));
            }
        }

        /// <summary>
        /// Returns the first entry whose bucket equals the given one, or null; the first call may
        /// block while the file is read.
        /// </summary>
        public S3BucketEncryptionPolicy Get(S3Bucket bucket)
        {
            lock (m_lockObj)
            {
                Load();

                return m_policies.FirstOrDefault(x => x.Bucket.Equals(bucket));
            }
        }
    }
}
