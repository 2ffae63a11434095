namespace TalraRo.CloudXplorer.GoogleStorage.Infrastructure
{
    public enum GsPermission
    {
        None,
        Read,
        Write,
        FullControl
    }

    public enum GsVersioningStatus
    {
        Off,
        Enabled,
        Suspended
    }

    // Every member after Default is sent, upper-cased, as the bucket's LocationConstraint.
    public enum GsRegion
    {
        Default,
        US,
        EU,
        Asia,
        SecondTokyo
    }

    public enum GsStorageClass
    {
        Unknown,
        Standard,
        Reduced,
        Nearline,
        Coldline
    }
}
