// The drive of an account, as a container item names it.
using System;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.CloudDrive.Infrastructure
{
    [Serializable]
    public class DriveProperties : BaseProperties
    {
        public DriveProperties(string name)
            : base(name)
        {
        }

        protected DriveProperties(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class Drive : IEquatable<Drive>
    {
        public Drive(IStorageAccount account, DriveProperties properties)
        {
            Account = account;
            Properties = properties;
        }

        public IStorageAccount Account { get; private set; }

        public DriveProperties Properties { get; private set; }

        public string Name
        {
            get { return Properties.Name; }
        }

        public bool Equals(Drive other)
        {
            return other != null && Account.Equals(other.Account) && string.Equals(Name, other.Name, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Drive);
        }

        public override int GetHashCode()
        {
            return Account.GetHashCode() ^ Name.GetHashCode();
        }
    }
}
