namespace TalraRo.CloudXplorer.AzureBlobs.Vhd
{
    /// <summary>
    /// The disk type field of a VHD footer.
    /// </summary>
    public enum DiskType
    {
        None = 0,

        Fixed = 2,

        Dynamic = 3,

        Differencing = 4
    }
}
