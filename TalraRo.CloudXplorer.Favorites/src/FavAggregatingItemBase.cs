/*
 * Wraps a real cloud item as a favorite entry. Equality and hash code come from the wrapped item,
 * so two wrappers around equal items match in list lookups and removals. The wrapped item is
 * stored and restored under the serialization key "Item". Redirect moves the hierarchy selection
 * onto the wrapped item.
 */
using System;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Favorites
{
    [Serializable]
    public abstract class FavAggregatingItemBase :
        FavItemBase,
        IEquatable<FavAggregatingItemBase>,
        ISerializable,
        IRedirectBehavior
    {
        public ICloudItem Item { get; private set; }

        /// <summary>
        /// Null is rejected here because equality, hashing and Redirect all dereference Item.
        /// </summary>
        public FavAggregatingItemBase(ICloudItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            this.Item = item;
        }

        protected FavAggregatingItemBase(SerializationInfo info, StreamingContext context)
        {
            this.Item = (ICloudItem)info.GetValue("Item", typeof(ICloudItem));
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Item", this.Item);
        }

        public bool Equals(FavAggregatingItemBase other)
        {
            return this.Item.Equals(other.Item);
        }

        public override bool Equals(object obj)
        {
            if (obj is FavAggregatingItemBase)
            {
                return this.Equals((FavAggregatingItemBase)obj);
            }

            // A non-wrapper falls through to FavItemBase, which does not override Equals, so
            // reference equality decides.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return this.Item.GetHashCode();
        }

        public void Redirect()
        {
            IoC.Resolve<IHierarchyManager>().SelectedItem = this.Item;
        }
    }
}
