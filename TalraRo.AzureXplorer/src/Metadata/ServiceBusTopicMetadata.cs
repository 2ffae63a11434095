using System;
using System.ComponentModel;
using VSXtra.Selection;

namespace TalraRo.AzureXplorer.Metadata
{
    /// <summary>
    /// Property grid view of a service bus topic; Size and MaxSize are in megabytes.
    /// </summary>
    [DefaultProperty("Path")]
    public class ServiceBusTopicMetadata : CustomTypeDescriptorBase
    {
        [Category("General")]
        [DisplayName("Path")]
        [Description("Topic path.")]
        public string Path { get; internal set; }

        [Category("General")]
        [DisplayName("Requires duplicate detection")]
        [Description("Indicates whether the topic requires duplicate detection.")]
        public bool RequiresDuplicateDetection { get; internal set; }

        [Category("Connectivity")]
        [DisplayName("Batched operations")]
        [Description("Indicates whether batched operations are enabled.")]
        public bool BatchedOperations { get; internal set; }

        [Category("General")]
        [DisplayName("Max size (MB)")]
        [Description("Indicates the maximum size of the topic.")]
        public long MaxSize { get; internal set; }

        [Category("Status")]
        [DisplayName("Size (MB)")]
        [Description("Indicates the current size of the topic.")]
        public long Size { get; internal set; }

        [Category("General")]
        [DisplayName("Duplicate detection window")]
        [Description("Indicates the duration of the duplicate detection history.")]
        public TimeSpan DuplicateDetectionHistoryTimeWindow { get; internal set; }

        [Category("General")]
        [DisplayName("Message time-to-live")]
        [Description("Indicates the default message time to live value.")]
        public TimeSpan MessageTimeToLive { get; internal set; }

        protected override string ComponentName
        {
            get { return "Topic"; }
        }

        protected override string ClassName
        {
            get { return this.GetType().Name; }
        }
    }
}
