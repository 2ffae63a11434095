/*
 * Builds an AddPermissionModel from the given Permission once, in the constructor, and exposes it
 * through a property that only this class can reassign.
 */
using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;

namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
    internal class AddPermissionController
    {
        public AddPermissionModel Model { get; private set; }

        public AddPermissionController(Permission permission)
        {
            this.Model = new AddPermissionModel(permission);
        }
    }
}
