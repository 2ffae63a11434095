/*
 * Describes a Service Bus subscription for a property grid: Category, Description and DisplayName
 * attributes set how each value is grouped and labelled, and DefaultProperty makes Name the
 * initially selected entry. Setters are internal, so only code in this assembly fills the values.
 * The two overrides supply the component and class names that the CustomTypeDescriptorBase base
 * reports.
 */
using System;
using System.ComponentModel;
using Microsoft.ServiceBus.Messaging;
using VSXtra.Selection;

namespace TalraRo.AzureXplorer.Metadata
{
    [DefaultProperty("Name")]
    public class ServiceBusSubscriptionMetadata : CustomTypeDescriptorBase
    {
        [Category("General")]
        [Description("Subscription name.")]
        [DisplayName("Name")]
        public String Name { get; internal set; }

        [Category("Connectivity")]
        [Description("Indicates whether the subscription requires session.")]
        [DisplayName("Requires session")]
        public Boolean RequiresSession { get; internal set; }

        [Category("Connectivity")]
        [Description("Indicates whether batched operations are enabled.")]
        [DisplayName("Batched operations")]
        public Boolean BatchedOperations { get; internal set; }

        [Category("Connectivity")]
        [Description("Indicates whether expired messages are moved to the dead letter queue.")]
        [DisplayName("Dead lettering on message expiration")]
        public Boolean DeadLetteringOnMessageExpiration { get; internal set; }

        [Category("Connectivity")]
        [Description("Indicates whether expired messages are moved to the dead letter queue upon filter exceptions.")]
        [DisplayName("Dead lettering on filter exceptions")]
        public Boolean DeadLetteringOnFilterExceptions { get; internal set; }

        [Category("Status")]
        [Description("Indicates the number of messages in the queue.")]
        [DisplayName("Message count")]
        public Int64 MessageCount { get; internal set; }

        /// <summary>
        /// TimeSpan values are shown as the grid formats a TimeSpan.
        /// </summary>
        [Category("General")]
        [Description("Indicates the default message time to live value.")]
        [DisplayName("Message time-to-live")]
        public TimeSpan MessageTimeToLive { get; internal set; }

        [Category("General")]
        [Description("Indicates the duration of time that a message is locked for other receivers.")]
        [DisplayName("Lock duration")]
        public TimeSpan LockDuration { get; internal set; }

        protected override string ComponentName
        {
            get { return "Subscription"; }
        }

        protected override string ClassName
        {
            // Uses the runtime type, so a derived class would report its own name.
            get { return GetType().Name; }
        }
    }
}
