namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure
{
    using System;

    /// <summary>
    /// A Drive user, as shown in the properties dialogs.
    /// </summary>
    [Serializable]
    public class Identity
    {
        public Identity(string emailAddress)
        {
            this.EmailAddress = emailAddress;
        }

        public string EmailAddress { get; private set; }

        public string DisplayName { get; set; }

        /// <summary>The name and address, as the properties dialogs show the owner.</summary>
        public string ToQualifiedString()
        {
            return string.IsNullOrEmpty(DisplayName) ? EmailAddress : string.Format("{0} ({1})", DisplayName, EmailAddress);
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(DisplayName) ? EmailAddress : string.Format("{0} <{1}>", DisplayName, EmailAddress);
        }
    }
}
