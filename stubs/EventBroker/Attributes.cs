// Stand-in for Appccelerate.EventBroker's publication and subscription attributes.
using System;

namespace Appccelerate.EventBroker
{
	/// <summary>Marks an event whose raising is sent to every subscriber of the topic.</summary>
	[AttributeUsage(AttributeTargets.Event, AllowMultiple = true)]
	public class EventPublicationAttribute : Attribute
	{
		public EventPublicationAttribute(string topic)
		{
			Topic = topic;
		}

		public string Topic { get; }
	}

	/// <summary>Marks a method (object sender, EventArgs e) that receives the topic, run by the handler type.</summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class EventSubscriptionAttribute : Attribute
	{
		public EventSubscriptionAttribute(string topic, Type handlerType)
		{
			Topic = topic;
			HandlerType = handlerType;
		}

		public string Topic { get; }

		public Type HandlerType { get; }
	}
}
