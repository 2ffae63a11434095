using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Services.BlobService;
using TalraRo.AzureXplorer.Services.QueueService;
using Xunit;

namespace AzureXplorer.Tests
{
    /// <summary>
    /// AzureXplorer.Services' storage clients against azurite on this machine (blob 10000, queue 10001), which runs
    /// with the development key the explorer builds its development account with
    /// (AZURITE_ACCOUNTS, see .ci/run).
    /// </summary>
    public class StorageServicesTests
    {
        // The development-storage key of AzureXplorer's Helpers/PersistenceHelper.
        internal const string DevKey = "Eby8djF68fZOymErkQaUDKoiSdiMVHT9EHtVF86pTJU9HHzoVc5UWYiRs5R4dw/L4HSREFDoq/CQRLkqfkJDOg==";

        // The development account as PersistenceHelper loads it: built-in name and key, Host 127.0.0.1.
        internal static StorageAccount DevAccount(string key = DevKey)
        {
            return new StorageAccount("devstoreaccount1", key, true) { DomainName = "127.0.0.1" };
        }

        static string UniqueName(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        // Creates a container or queue through AzureXplorer.Services (x-ms-version 2009-09-19, Content-Length 0 signed as "0").
        internal static void AzuritePut(int port, string name, bool container)
        {
            if (container)
                new BlobStorage(DevAccount()).CreateContainer(name);
            else
                new QueueStorage(DevAccount()).CreateQueue(name);
        }

        [Fact]
        public void ListContainers_ListsTheDevelopmentAccountsContainers()
        {
            var name = UniqueName("c");
            AzuritePut(10000, name, true);

            var container = new BlobStorage(DevAccount()).ListContainers(null).Single(c => c.Name == name);

            Assert.False(string.IsNullOrEmpty(container.Properties.ETag));
            Assert.InRange(container.Properties.LastModifiedUtc, DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow.AddMinutes(5));
        }

        [Fact]
        public void ListQueues_ListsTheDevelopmentAccountsQueues()
        {
            var name = UniqueName("q");
            AzuritePut(10001, name, false);

            Assert.Contains(name, new QueueStorage(DevAccount()).ListQueues().Select(q => q.Name));
        }

        [Fact]
        public void Listing_WithAWrongKey_FailsAsForbidden()
        {
            var wrongKey = Convert.ToBase64String(Encoding.ASCII.GetBytes("not the development storage key"));

            var error = Assert.ThrowsAny<AzureException>(() => new BlobStorage(DevAccount(wrongKey)).ListContainers(null).ToList());

            Assert.Equal(HttpStatusCode.Forbidden, error.StatusCode);
        }

        [Fact]
        public void StorageAccount_RefusesAKeyThatIsNotBase64()
        {
            var error = Assert.Throws<ArgumentException>(() => new StorageAccount("account", "not base64!"));

            Assert.Equal("accountKey", error.ParamName);
            Assert.StartsWith("The account key is invalid.", error.Message);
        }

        [Fact]
        public void DevelopmentAddresses_KeepOnlyTheHostAndUseTheServicePorts()
        {
            var account = DevAccount();
            account.DomainName = "https://127.0.0.1:8080";

            Assert.Equal("http://127.0.0.1:10000/devstoreaccount1/box", UriHelper.ConstructBlobUri(account, "box").ToString());
            Assert.Equal("http://127.0.0.1:10001/devstoreaccount1/jobs", UriHelper.ConstructQueueUri(account, "jobs").ToString());
        }

        [Fact]
        public void BlobWithAHashInItsName_IsWrittenUnderItsWholeName()
        {
            var container = new BlobStorage(DevAccount()).CreateContainer(UniqueName("c"));

            container.GetBlockBlobReference("a#b?.txt").Put(new System.IO.MemoryStream(Encoding.ASCII.GetBytes("hash")));

            Assert.Equal(new[] { "a#b?.txt" }, container.ListBlobs().Select(b => ((Blob)b).Properties.Name));
        }

        [Fact]
        public void PageBlobPut_ResumedOverTheFirstPagesItWrote_WritesTheRest()
        {
            var container = new BlobStorage(DevAccount()).CreateContainer(UniqueName("c"));
            // 2 MB of data with two empty 4 KB runs; the blob holds only the first 8 KB, as after an interrupted upload.
            var data = new byte[2 * 1024 * 1024];
            new Random(2).NextBytes(data);
            Array.Clear(data, 8192, 4096);
            Array.Clear(data, 16384, 4096);
            var part = new byte[data.Length];
            Array.Copy(data, part, 8192);
            var file = System.IO.Path.GetTempFileName();
            try
            {
                System.IO.File.WriteAllBytes(file, part);
                container.GetPageBlobReference("p.vhd").Put(file, false, null);
                System.IO.File.WriteAllBytes(file, data);
                container.GetPageBlobReference("p.vhd").Put(file, true, null);
            }
            finally
            {
                System.IO.File.Delete(file);
            }

            var stored = new System.IO.MemoryStream();
            container.GetPageBlobReference("p.vhd").Get(stored, null);
            Assert.Equal(data, stored.ToArray());
        }

        [Fact]
        public void ContainerPolicy_SetUnderACultureWithDotTimes_KeepsItsExpiry()
        {
            var container = new BlobStorage(DevAccount()).CreateContainer(UniqueName("c"));
            var expiry = new DateTime(2030, 5, 1, 8, 30, 0, DateTimeKind.Utc);
            var permissions = new ContainerPermissions();
            permissions.SharedAccessPolicies.Add(new SharedAccessPolicy("readers") { ExpiryTime = expiry, Permissions = SharedAccessPermissions.Read });

            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fi-FI");
            try
            {
                container.SetAcl(permissions);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal(expiry, container.GetAcl().SharedAccessPolicies.Single().ExpiryTime.Value.ToUniversalTime());
        }
    }
}
