using System.Collections.Generic;
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.WindowsAzure;

namespace TalraRo.CloudXplorer.GoogleStorage
{
    /// <summary>
    /// Default content headers per bucket and folder, applied to objects uploaded below them.
    /// Kept for the session.
    /// </summary>
    [Export]
    class DefaultAttributesManager
    {
        private readonly Dictionary<ICloudItem, DefaultAttributes> m_attrs = new Dictionary<ICloudItem, DefaultAttributes>();

        public void Set(ICloudItem item, DefaultAttributes attrs)
        {
            lock (m_attrs) m_attrs[item] = attrs;
        }

        public DefaultAttributes Get(ICloudItem item)
        {
            lock (m_attrs) return m_attrs.TryGetValue(item, out var result) ? result : null;
        }

        /// <summary>
        /// The item's own entry, else the nearest parent's, up to the bucket.
        /// </summary>
        public DefaultAttributes GetRecursive(ICloudItem item)
        {
            for (; item != null && !(item is ICloudAccountItem); item = item.GetParent())
            {
                var result = Get(item);
                if (result != null) return result;
            }
            return null;
        }
    }
}
