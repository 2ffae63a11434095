namespace TalraRo.CloudXplorer.Common.Events
{
	public interface IEventBroker
	{
		Appccelerate.EventBroker.EventBroker Broker { get; }

		void Initialize();

		/// <summary>Connects the publications and subscriptions of item to the broker.</summary>
		void Register(object item);
	}
}
