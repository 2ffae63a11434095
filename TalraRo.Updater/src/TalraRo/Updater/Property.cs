namespace TalraRo.Updater
{
    /// <summary>
    /// The values that the updater's pages hand on to each other through the <see cref="PropertyBag"/>.
    /// </summary>
    internal enum Property
    {
        Product,
        UpdateLocation,
        UpdateVersion,
        PackagePath,
        Exception
    }
}
