using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
	internal class LifecycleRuleController
	{
		public LifecycleRuleModel Model { get; private set; }

		public LifecycleRuleController(GsBucket bucket)
		{
			Model = new LifecycleRuleModel(bucket);
		}
	}
}
