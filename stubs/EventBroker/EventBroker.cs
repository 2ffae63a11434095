// Stand-in for Appccelerate.EventBroker's broker: a topic dictionary built by reflection over the
// publication and subscription attributes of each registered object.
using System;
using System.Collections.Generic;
using System.Reflection;
using Appccelerate.EventBroker.Handlers;

namespace Appccelerate.EventBroker
{
	public class EventBroker
	{
		private readonly Dictionary<string, List<Subscription>> topics = new Dictionary<string, List<Subscription>>();

		private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>
		/// Hooks each [EventPublication] event of item to its topic and adds each [EventSubscription]
		/// method of item to the subscribers of its topic.
		/// </summary>
		public void Register(object item)
		{
			if (item == null)
			{
				throw new ArgumentNullException(nameof(item));
			}

			var type = item.GetType();
			foreach (var evt in type.GetEvents(Members))
			{
				foreach (EventPublicationAttribute publication in evt.GetCustomAttributes(typeof(EventPublicationAttribute), true))
				{
					var relay = new Publisher(this, publication.Topic);
					var relayMethod = typeof(Publisher).GetMethod(nameof(Publisher.Raise));
					evt.GetAddMethod(true).Invoke(item, new object[] { Delegate.CreateDelegate(evt.EventHandlerType, relay, relayMethod) });
				}
			}

			foreach (var method in type.GetMethods(Members))
			{
				foreach (EventSubscriptionAttribute subscription in method.GetCustomAttributes(typeof(EventSubscriptionAttribute), true))
				{
					var handler = (IHandler)Activator.CreateInstance(subscription.HandlerType);
					handler.Initialize();
					lock (topics)
					{
						if (!topics.TryGetValue(subscription.Topic, out var list))
						{
							topics[subscription.Topic] = list = new List<Subscription>();
						}
						list.Add(new Subscription { Target = item, Method = method, Handler = handler });
					}
				}
			}
		}

		/// <summary>Removes the subscriptions of item; its publications are left connected.</summary>
		public void Unregister(object item)
		{
			lock (topics)
			{
				foreach (var list in topics.Values)
				{
					list.RemoveAll(s => ReferenceEquals(s.Target, item));
				}
			}
		}

		/// <summary>Sends sender and e to every subscriber of topic, each through its handler.</summary>
		public void Fire(string topic, object sender, EventArgs e)
		{
			Subscription[] subscribers;
			lock (topics)
			{
				subscribers = topics.TryGetValue(topic, out var list) ? list.ToArray() : new Subscription[0];
			}

			foreach (var subscriber in subscribers)
			{
				var s = subscriber;
				s.Handler.Handle(() => s.Method.Invoke(s.Target, new[] { sender, e }));
			}
		}

		private class Subscription
		{
			public object Target;
			public MethodInfo Method;
			public IHandler Handler;
		}

		private class Publisher
		{
			private readonly EventBroker broker;
			private readonly string topic;

			public Publisher(EventBroker broker, string topic)
			{
				this.broker = broker;
				this.topic = topic;
			}

			public void Raise(object sender, EventArgs e)
			{
				broker.Fire(topic, sender, e);
			}
		}
	}
}
