namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure
{
    /// <summary>
    /// A sharing entry of a file or folder; a new one has no Id until the service gives it one.
    /// </summary>
    public class Permission
    {
        public Permission(string id)
        {
            this.Id = id;
        }

        public string Id { get; private set; }

        public string Name { get; set; }

        public string EmailAddress { get; set; }

        /// <summary>owner, writer, commenter or reader.</summary>
        public string Role { get; set; }

        /// <summary>user, group, domain or anyone.</summary>
        public string Type { get; set; }
    }
}
