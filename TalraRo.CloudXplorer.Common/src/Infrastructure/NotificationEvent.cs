namespace TalraRo.CloudXplorer.Common.Infrastructure
{
	/// <summary>What happened to NotificationEventArgs.Item1 (and Item2).</summary>
	public enum NotificationEvent
	{
		/// <summary>Item1 is a new item.</summary>
		ItemCreated,
		/// <summary>Item1 is gone.</summary>
		ItemDeleted,
		/// <summary>Item1's properties or content changed.</summary>
		ItemChanged,
		/// <summary>Item1 was replaced by Item2 (renamed or edited).</summary>
		ItemReplaced,
		/// <summary>The children of Item1 changed.</summary>
		ChildrenChanged,
	}
}
