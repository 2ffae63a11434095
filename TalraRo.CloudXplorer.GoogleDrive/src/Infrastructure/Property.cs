namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure
{
    using System;

    /// <summary>
    /// A custom property of a file or folder. Two properties are the same when key, value and
    /// visibility match, so the properties dialogs find what was added, edited or removed.
    /// </summary>
    public class Property : IEquatable<Property>
    {
        public Property(string key)
        {
            this.Key = key;
        }

        public string Key { get; private set; }

        public string Value { get; set; }

        /// <summary>private or public.</summary>
        public string Visibility { get; set; }

        public bool Equals(Property other)
        {
            return other != null && Key == other.Key && Value == other.Value && Visibility == other.Visibility;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Property);
        }

        public override int GetHashCode()
        {
            return (Key ?? string.Empty).GetHashCode();
        }
    }
}
