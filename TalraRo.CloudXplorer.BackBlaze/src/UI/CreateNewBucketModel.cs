/*
 * Holds the item the new bucket will be created under, for the controller.
 */
using System.Runtime.CompilerServices;

using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze.UI
{
	internal class CreateNewBucketModel
	{
		public ICloudItem Parent { get; private set; }

		public CreateNewBucketModel(ICloudItem parent)
		{
			Parent = parent;
		}
	}
}
