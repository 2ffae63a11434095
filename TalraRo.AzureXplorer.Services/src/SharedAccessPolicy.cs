using System;

namespace TalraRo.AzureXplorer.Services
{
    /// <summary>
    /// Represents a Shared Access Policy for storage services.
    /// </summary>
    [Serializable]
    public class SharedAccessPolicy : ICloneable
    {
        /// <summary>
        /// Creates a new instance of the <see cref="SharedAccessPolicy"/> class.
        /// </summary>
        public SharedAccessPolicy()
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="SharedAccessPolicy"/> class with the specified identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        public SharedAccessPolicy(string id)
        {
            // An empty id is rejected with ArgumentNullException. The parameterless constructor
            // leaves Id null.
            if (String.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException("id");
            }

            Id = id;
        }

        /// <summary>
        /// Returns a copy of this instance.
        /// </summary>
        /// <returns>A copy of this instance.</returns>
        public object Clone()
        {
            // This is a shallow copy; all the fields are strings, nullable values or enums, so
            // nothing mutable is shared.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Gets or sets the time at which the Shared Access Signature (SAS) becomes valid.
        /// </summary>
        /// <value>The time at which the Shared Access Signature (SAS) becomes valid.</value>
        public DateTime? StartTime { get; set; }

        /// <summary>
        /// Gets or sets the time after which the Shared Access Signature (SAS) becomes invalid.
        /// </summary>
        /// <value>The time after which the Shared Access Signature (SAS) becomes invalid.</value>
        public DateTime? ExpiryTime { get; set; }

        /// <summary>
        /// Gets or sets the allowed operations for the Shared Access Signature (SAS).
        /// </summary>
        /// <value>The allowed operations for the Shared Access Signature (SAS).</value>
        public SharedAccessPermissions Permissions { get; set; }

        /// <summary>
        /// Determines whether the specified permission is set.
        /// </summary>
        /// <param name="perm">The permission.</param>
        /// <returns>   
        ///   <c>true</c> if the specified permission is set; otherwise, <c>false</c>.
        /// </returns>
        public bool HasPermission(SharedAccessPermissions perm)
        {
            // Returns true when any of the requested flags is set, not only when all of them are.
            // Asking for None is always false.
            return (this.Permissions & perm) != SharedAccessPermissions.None;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        public override int GetHashCode()
        {
            // The hash uses only Id, to stay consistent with Equals. Two policies with a null Id
            // both hash to 0.
            return this.Id == null ? 0 : this.Id.GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified object is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to test.</param>
        /// <returns><c>true</c> if the specified object is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            if (obj is SharedAccessPolicy)
            {
                SharedAccessPolicy comparer = obj as SharedAccessPolicy;
                // Equality compares only Id, using the current culture and case-sensitive. Times
                // and permissions are not compared.
                return String.Compare(comparer.Id, this.Id, StringComparison.CurrentCulture) == 0;
            }

            return base.Equals(obj);
        }
    }
}
