/*
 * Base for favorite entries: IsCacheable always returns false, so anything that checks
 * ICacheBehavior treats favorite items as not cacheable.
 */
using System;
using TalraRo.CloudXplorer.Common.Behaviors;

namespace TalraRo.CloudXplorer.Favorites
{
    [Serializable]
    public abstract class FavItemBase : ICacheBehavior
    {
        protected FavItemBase()
        {
        }

        public bool IsCacheable
        {
            get { return false; }
        }
    }
}
