/*
 * Holds the bucket a lifecycle rule is edited for, and the resulting rule, which is null until
 * set.
 */
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;

namespace TalraRo.CloudXplorer.GoogleStorage.UI {
	internal class LifecycleRuleModel {
		public GsBucket Bucket { get; private set; }
		public GsLifecycleRule Rule { get; set; }

		public LifecycleRuleModel(GsBucket bucket) {
			Bucket = bucket;
		}
	}
}
