using System.Runtime.CompilerServices;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer
{
    /// <summary>
    /// A Tag for every ICloudItem, kept beside the item: the list and the reports cache the shell
    /// type name there.
    /// </summary>
    internal static class CloudItemTags
    {
        private static readonly ConditionalWeakTable<ICloudItem, object> Tags = new ConditionalWeakTable<ICloudItem, object>();

        extension(ICloudItem item)
        {
            public object Tag
            {
                get
                {
                    object value;
                    return Tags.TryGetValue(item, out value) ? value : null;
                }
                set
                {
                    lock (Tags)
                    {
                        Tags.Remove(item);
                        if (value != null)
                        {
                            Tags.Add(item, value);
                        }
                    }
                }
            }
        }
    }
}
