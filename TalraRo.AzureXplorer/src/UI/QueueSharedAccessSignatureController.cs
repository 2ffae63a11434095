/*
 * Turns the queue signature model's settings into a signed URL for its queue. CreateSignature
 * converts any start and expiry times to UTC and passes the policy through. It then combines the
 * four access booleans into permission flags and appends the resulting signature to the queue URI
 * after a "?".
 */
namespace TalraRo.AzureXplorer.UI {
  using System;
  using TalraRo.AzureXplorer.Services;
  using TalraRo.AzureXplorer.Services.QueueService;

  class QueueSharedAccessSignatureController {
    public QueueSharedAccessSignatureModel Model { get; set; }

    public QueueSharedAccessSignatureController(Queue queue) {
      this.Model = new QueueSharedAccessSignatureModel(queue);
    }

    public string CreateSignature() {
      var signer = new SharedAccessSignature {
        StartTime = Model.StartTime.HasValue ? Model.StartTime.Value.ToUniversalTime() : (DateTime?)null,
        Policy = this.Model.Policy,
        ExpiryTime = Model.ExpiryTime.HasValue ? Model.ExpiryTime.Value.ToUniversalTime() : (DateTime?)null,
      };

      // Starts at None and ORs in one flag per granted right. For example, Read and Process set
      // gives Read | Process, and none set leaves None.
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
      if (this.Model.ProcessAccess) {
        permissions |= SharedAccessPermissions.Process;
      }
      signer.Permissions = permissions;

      var signature = signer.Create(this.Model.Queue);
      return this.Model.Queue.Uri + "?" + signature;
    }
  }
}
