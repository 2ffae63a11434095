/*
 * Describes one Service Bus queue for a property grid. The attributes set each property's shown
 * name, description and category (General, Connectivity or Status). The properties have internal
 * setters, so code outside the assembly can read them but not fill them.
 */
using System.ComponentModel;

namespace TalraRo.AzureXplorer.Metadata {

	/// <summary>
	/// Path is the property the grid selects first.
	/// </summary>
	[DefaultProperty("Path")]
	public class ServiceBusQueueMetadata : VSXtra.Selection.CustomTypeDescriptorBase {

		[Description("Queue path.")]
		[DisplayName("Path")]
		[Category("General")]
		public string Path { get; internal set; }

		[DisplayName("Duplicate detection")]
		[Description("Indicates whether the queue handles duplicate detection.")]
		[Category("Connectivity")]
		public bool RequiresDuplicateDetection { get; internal set; }

		[DisplayName("Requires session")]
		[Category("Connectivity")]
		[Description("Indicates whether the queue requires session.")]
		public bool RequiresSession { get; internal set; }

		[Description("Indicates whether batched operations are enabled.")]
		[DisplayName("Batched operations")]
		[Category("Connectivity")]
		public bool BatchedOperations { get; internal set; }

		[Description("Indicates whether expired messages are moved to the dead letter queue.")]
		[DisplayName("Dead lettering")]
		[Category("Connectivity")]
		public bool DeadLetteringOnMessageExpiration { get; internal set; }

		/// <summary>
		/// The display name shows the value in megabytes, so whoever sets it must use that unit.
		/// </summary>
		[DisplayName("Size (MB)")]
		[Description("Indicates the current size of the queue.")]
		[Category("Status")]
		public long Size { get; internal set; }

		[DisplayName("Max size (MB)")]
		[Category("General")]
		[Description("Indicates the maximum size of the queue.")]
		public long MaxSize { get; internal set; }

		[Description("Indicates the number of messages in the queue.")]
		[Category("Status")]
		[DisplayName("Message count")]
		public long MessageCount { get; internal set; }

		/// <summary>
		/// Time values are shown as TimeSpan values.
		/// </summary>
		[Category("General")]
		[DisplayName("Message time-to-live")]
		[Description("Indicates the default message time to live value.")]
		public System.TimeSpan MessageTimeToLive { get; internal set; }

		[Description("Indicates the duration of the duplicate detection history.")]
		[DisplayName("Duplicate detection window")]
		[Category("General")]
		public System.TimeSpan DuplicateDetectionHistoryTimeWindow { get; internal set; }

		[Description("Indicates the duration of time that a message is locked for other receivers.")]
		[Category("General")]
		[DisplayName("Lock duration")]
		public System.TimeSpan LockDuration { get; internal set; }

		/// <summary>
		/// The component is always labelled "Queue".
		/// </summary>
		protected override string ComponentName {
			get { return "Queue"; }
		}

		/// <summary>
		/// Uses the runtime type name, so a subclass reports its own name.
		/// </summary>
		protected override string ClassName {
			get { return this.GetType().Name; }
		}
	}
}
