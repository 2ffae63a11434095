namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure
{
    using System;
    using Common.Storage;

    /// <summary>
    /// A named drive of an account; two drives are the same when account and name match.
    /// </summary>
    [Serializable]
    public class Drive : IEquatable<Drive>
    {
        public Drive(IStorageAccount account, DriveProperties properties)
        {
            this.Account = account;
            this.Properties = properties;
        }

        public IStorageAccount Account { get; private set; }

        public DriveProperties Properties { get; private set; }

        public string Name
        {
            get { return Properties.Name; }
        }

        public bool Equals(Drive other)
        {
            return other != null && Equals(Account, other.Account) && string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Drive);
        }

        public override int GetHashCode()
        {
            return (Name ?? string.Empty).ToLowerInvariant().GetHashCode();
        }
    }

    [Serializable]
    public class DriveProperties
    {
        public DriveProperties(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }
}
