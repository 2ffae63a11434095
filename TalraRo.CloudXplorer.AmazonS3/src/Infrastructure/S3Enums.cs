namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    /// <summary>
    /// The storage class of an object or a lifecycle transition. Default means none was given, so
    /// the service applies Standard.
    /// </summary>
    public enum S3StorageClass
    {
        Default,
        Standard,
        Reduced,
        Glacier,
        StandardInfrequentAccess
    }

    /// <summary>
    /// A permission granted in an access control list.
    /// </summary>
    public enum S3Permission
    {
        None,
        FullControl,
        Read,
        Write,
        ReadACP,
        WriteACP,
        Restore
    }

    /// <summary>
    /// Server-side encryption of an object.
    /// </summary>
    public enum S3EncryptionMethod
    {
        None,
        AES256,
        KMS
    }

    /// <summary>
    /// The versioning state of a bucket; Off is a bucket where versioning was never turned on.
    /// </summary>
    public enum S3VersioningStatus
    {
        Off,
        Enabled,
        Suspended
    }

    /// <summary>
    /// A folder or an object of a bucket.
    /// </summary>
    public interface IS3Item
    {
        string Uri { get; }
    }
}
