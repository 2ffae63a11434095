// Stand-in for Appccelerate.EventBroker's handler kinds: how a subscriber is called.
using System;
using System.Threading;

namespace Appccelerate.EventBroker.Handlers
{
	public interface IHandler
	{
		/// <summary>Called when the subscription is registered, on the registering thread.</summary>
		void Initialize();

		void Handle(Action call);
	}

	/// <summary>Calls the subscriber synchronously on the publisher's thread.</summary>
	public class OnPublisher : IHandler
	{
		public void Initialize()
		{
		}

		public void Handle(Action call)
		{
			call();
		}
	}

	/// <summary>Posts the call to the UI synchronization context that was current at registration.</summary>
	public class OnUserInterfaceAsync : IHandler
	{
		private SynchronizationContext context;

		public void Initialize()
		{
			context = SynchronizationContext.Current;
		}

		public void Handle(Action call)
		{
			if (context == null)
			{
				throw new InvalidOperationException("OnUserInterfaceAsync needs a subscriber registered on the UI thread.");
			}
			context.Post(_ => call(), null);
		}
	}
}
