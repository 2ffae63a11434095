namespace TalraRo.CloudXplorer.GoogleStorage.Infrastructure
{
    // What a bucket listing yields: a GsFolder (prefix) or a GsObject.
    public interface IGsItem
    {
        string Name { get; }

        GsBucket Bucket { get; }

        GsFolder Parent { get; }

        object Tag { get; set; }

        string Uri { get; }
    }
}
