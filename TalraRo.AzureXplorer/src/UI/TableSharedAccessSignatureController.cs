/*
 * Builds a shared access signature URL for a table, optionally limited to a range of partition and
 * row keys. The constructor only stores the account, table and key bounds in a new model.
 * CreateSignature later reads the times, policy and rights from that same model, so changes made
 * to it in between are included.
 */
namespace TalraRo.AzureXplorer.UI {
  using System;
  using TalraRo.AzureXplorer.Common;
  using TalraRo.AzureXplorer.Services;
  using TalraRo.AzureXplorer.Services.TableService;

  class TableSharedAccessSignatureController {
    public TableSharedAccessSignatureModel Model { get; set; }

    public TableSharedAccessSignatureController(
        IStorageAccount account,
        string table,
        string startPartitionKey,
        string startRowKey,
        string endPartitionKey,
        string endRowKey) {

      this.Model = new TableSharedAccessSignatureModel(account, table, startPartitionKey, startRowKey, endPartitionKey, endRowKey);
    }

    /// <summary>
    /// Local times become UTC, and an unset time stays null. Read, Add, Update and Delete are ORed
    /// from None. The signature covers the account, the table and the start and end keys, and it is
    /// appended after "?" to the URI from UriHelper.ConstructTableUri.
    /// </summary>
    public string CreateSignature() {
      var signer = new SharedAccessSignature {
        StartTime = Model.StartTime.HasValue ? Model.StartTime.Value.ToUniversalTime() : (DateTime?)null,
        Policy = this.Model.Policy,
        ExpiryTime = Model.ExpiryTime.HasValue ? Model.ExpiryTime.Value.ToUniversalTime() : (DateTime?)null,
      };

      var permissions = SharedAccessPermissions.None;
      if (this.Model.ReadAccess) {
        permissions |= SharedAccessPermissions.Read;
      }
      if (this.Model.AddAccess) {
        permissions |= SharedAccessPermissions.Add;
      }
      if (this.Model.UpdateAccess) {
        permissions |= SharedAccessPermissions.Update;
      }
      if (this.Model.DeleteAccess) {
        permissions |= SharedAccessPermissions.Delete;
      }
      signer.Permissions = permissions;

      var signature = signer.Create(this.Model.Account, this.Model.Table, this.Model.StartPartitionKey, this.Model.StartRowKey, this.Model.EndPartitionKey, this.Model.EndRowKey);
      return UriHelper.ConstructTableUri(Model.Account, Model.Table) + "?" + signature;
    }
  }
}
