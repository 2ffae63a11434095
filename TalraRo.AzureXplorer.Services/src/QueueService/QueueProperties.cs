using System;

namespace TalraRo.AzureXplorer.Services.QueueService
{
    /// <summary>
    /// Represents a queue's properties.
    /// </summary>
    [Serializable]
    public class QueueProperties
    {
        /// <summary>
        /// Gets name of queue.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="QueueProperties"/> class.
        /// </summary>
        /// <param name="name">Name of queue.</param>
        public QueueProperties(string name)
        {
            // Empty names are rejected as well as null, so every instance has a usable name for
            // hashing and equality.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            Name = name;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A 32-bit signed integer that is the hash code for this instance.</returns>
        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        /// <summary>
        /// Returns a value indicating whether this instance is equal to a
        /// specified object.
        /// </summary>
        /// <param name="obj">An object to compare with this instance.</param>
        /// <returns>
        /// True if <paramref name="obj"/> is a queue with the same name as this instance;
        /// otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            QueueProperties q = obj as QueueProperties;
            if (q != null)
            {
                // Equality is by name only, compared with the current culture, so two instances
                // with the same name are equal whatever else differs.
                return string.Compare(q.Name, Name, StringComparison.CurrentCulture) == 0;
            }

            // For any other object type this falls back to reference equality, which is false for
            // a non-queue.
            return base.Equals(obj);
        }
    }
}
