using System;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure.UI
{
    /// <summary>
    /// Builds a shared access link for a table, optionally under a stored access policy and
    /// limited to a partition and row key range.
    /// </summary>
    internal class TableSharedAccessSignatureController
    {
        public TableSharedAccessSignatureController(IStorageAccount account, string table,
            string startPartitionKey, string startRowKey, string endPartitionKey, string endRowKey)
        {
            Model = new TableSharedAccessSignatureModel(account, table, startPartitionKey, startRowKey, endPartitionKey, endRowKey);
        }

        public TableSharedAccessSignatureModel Model { get; private set; }

        /// <summary>
        /// What a stored policy already defines is left out of the signature, as the service
        /// refuses a field given twice.
        /// </summary>
        public string CreateSignature()
        {
            var storedPolicy = Model.Policy;
            var policy = new SharedAccessTablePolicy();

            if (Model.StartTime.HasValue && (storedPolicy == null || !storedPolicy.StartTime.HasValue))
            {
                policy.SharedAccessStartTime = Model.StartTime.Value.ToUniversalTime();
            }
            if (Model.ExpiryTime.HasValue && (storedPolicy == null || !storedPolicy.ExpiryTime.HasValue))
            {
                policy.SharedAccessExpiryTime = Model.ExpiryTime.Value.ToUniversalTime();
            }
            if (storedPolicy == null || storedPolicy.Permissions == SharedAccessPermissions.None)
            {
                if (Model.ReadAccess)
                {
                    policy.Permissions |= SharedAccessTablePermissions.Query;
                }
                if (Model.AddAccess)
                {
                    policy.Permissions |= SharedAccessTablePermissions.Add;
                }
                if (Model.UpdateAccess)
                {
                    policy.Permissions |= SharedAccessTablePermissions.Update;
                }
                if (Model.DeleteAccess)
                {
                    policy.Permissions |= SharedAccessTablePermissions.Delete;
                }
            }

            IPAddressOrRange ipRange = null;
            if (!string.IsNullOrEmpty(Model.IpAddressFrom))
            {
                ipRange = string.IsNullOrEmpty(Model.IpAddressTo)
                    ? new IPAddressOrRange(Model.IpAddressFrom)
                    : new IPAddressOrRange(Model.IpAddressFrom, Model.IpAddressTo);
            }
            else if (!string.IsNullOrEmpty(Model.IpAddressTo))
            {
                ipRange = new IPAddressOrRange(Model.IpAddressTo);
            }

            var client = Model.Account.Type == StorageAccountType.WindowsAzureDevStorage
                ? DevStorageTableManager.GetClient(Model.Account)
                : StorageTableManager.GetClient(Model.Account);
            var table = client.GetTableReference(Model.Table);

            // Empty key boxes mean no bound.
            string signature = table.GetSharedAccessSignature(
                policy,
                storedPolicy != null ? storedPolicy.Id : null,
                string.IsNullOrEmpty(Model.StartPartitionKey) ? null : Model.StartPartitionKey,
                string.IsNullOrEmpty(Model.StartRowKey) ? null : Model.StartRowKey,
                string.IsNullOrEmpty(Model.EndPartitionKey) ? null : Model.EndPartitionKey,
                string.IsNullOrEmpty(Model.EndRowKey) ? null : Model.EndRowKey,
                Model.IsHttpsOnly ? SharedAccessProtocol.HttpsOnly : (SharedAccessProtocol?)null,
                ipRange);

            return table.Uri.AbsoluteUri + signature;
        }
    }
}
