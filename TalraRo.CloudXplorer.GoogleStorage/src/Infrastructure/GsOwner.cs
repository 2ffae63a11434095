/*
 * Holds an object owner's required id and optional display name, formats them for display and
 * orders owners by display name; both values round-trip through serialization.
 */
using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.GoogleStorage.Infrastructure
{
    [Serializable]
    public class GsOwner : IComparable<GsOwner>, ISerializable
    {
        public string Id { get; private set; }

        public GsOwner(string id)
        {
            if (id == null) throw new ArgumentNullException("id");
            Id = id;
        }

        protected GsOwner(
            SerializationInfo info,
            StreamingContext context)
        {
            Id = info.GetString("Id");
            DisplayName = info.GetString("DisplayName");
        }

        public string DisplayName { get; set; }

        public string ToQualifiedString()
        {
            // With display name "ops" and id "42" this gives "ops (42)"; with no display name it
            // gives just "42".
            return string.IsNullOrEmpty(DisplayName) ? Id : string.Format("{0} ({1})", DisplayName, Id);
        }

        public override string ToString()
        {
            return !string.IsNullOrEmpty(DisplayName) ? DisplayName : Id;
        }

        public int CompareTo(GsOwner other)
        {
            // Owners without a display name sort first and compare equal to each other whatever
            // their ids; otherwise display names compare through the string's culture-sensitive
            // CompareTo.
            if (String.IsNullOrEmpty(DisplayName))
            {
                if (String.IsNullOrEmpty(other.DisplayName))
                {
                    return 0;
                }

                return -1;
            }

            if (String.IsNullOrEmpty(other.DisplayName))
            {
                return 1;
            }

            return this.DisplayName.CompareTo(other.DisplayName);
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Id", Id);
            info.AddValue("DisplayName", DisplayName);
        }
    }
}
