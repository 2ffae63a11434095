/*
 * Wraps an Appccelerate event broker that is exported through MEF under both its own type and
 * IEventBroker. Initialize must run before Register, which forwards items to the inner broker.
 * Also defines event args that carry a success flag.
 */
using System;
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Common.Events;

namespace TalraRo.CloudXplorer.Infrastructure.Events
{
	[Export(typeof(EventBroker))]
	[Export(typeof(IEventBroker))]
	class EventBroker : IEventBroker
	{
		public Appccelerate.EventBroker.EventBroker Broker { get; private set; }

		#region IInitializable Members

		public void Initialize()
		{
			Broker = new Appccelerate.EventBroker.EventBroker();
		}

		#endregion

		public void Register(object item)
		{
			Broker.Register(item);
		}
	}

	class ListPopulatedEventArgs : EventArgs
	{
		public bool IsSuccess { get; private set; }

		public ListPopulatedEventArgs(bool isSuccess)
		{
			IsSuccess = isSuccess;
		}
	}
}
