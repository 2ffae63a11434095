/*
 * Holds the parent item a command acts on and an optional array of items, and rejects a null
 * parent; only the constructor sets either value.
 */
using System;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Common.Commands
{
	public class CommandState
	{
        public ICloudItem Parent { get; private set; }

        public ICloudItem[] Items { get; private set; }

        /// <summary>
        /// Chains to the two-argument constructor, so Items is null and the parent check still
        /// runs.
        /// </summary>
        public CommandState(ICloudItem parent) : this(parent, null)
        {
        }

        /// <summary>
        /// Parent is required; items may be null.
        /// </summary>
        public CommandState(ICloudItem parent, ICloudItem[] items)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }
            Parent = parent;
            Items = items;
        }
	}
}
