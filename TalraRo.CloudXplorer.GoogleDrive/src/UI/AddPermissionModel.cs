using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;

namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
    /// <summary>
    /// The values of the add/edit permission dialog; a new permission starts as a reader user.
    /// </summary>
    internal class AddPermissionModel
    {
        public AddPermissionModel(Permission permission)
        {
            this.Permission = permission;
            this.EmailAddress = permission == null ? null : permission.EmailAddress;
            this.Role = permission == null || permission.Role == null ? "reader" : permission.Role;
            this.Type = permission == null || permission.Type == null ? "user" : permission.Type;
        }

        /// <summary>The permission being edited, or null for a new one.</summary>
        public Permission Permission { get; private set; }

        public string EmailAddress { get; set; }

        public string Role { get; set; }

        public string Type { get; set; }

        /// <summary>The permission the dialog's values describe, keeping the edited one's id and name.</summary>
        public Permission ToPermission()
        {
            return new Permission(Permission == null ? null : Permission.Id)
            {
                Name = Permission == null ? null : Permission.Name,
                EmailAddress = EmailAddress,
                Role = Role,
                Type = Type,
            };
        }
    }
}
