/*
 * Exposes an Appccelerate event broker as an MEF-exported IEventBroker; Initialize must run before
 * Register, because Broker stays null until then.
 */
using System.ComponentModel.Composition;
using Appccelerate.EventBroker;

namespace TalraRo.CloudXplorer.Common.Events
{
    [Export(typeof(IEventBroker))]
    public class EventBroker : IEventBroker
    {
        public Appccelerate.EventBroker.EventBroker Broker { get; private set; }

        public void Initialize()
        {
            // Each call replaces the broker, so objects registered earlier are left on the old
            // instance.
            Broker = new Appccelerate.EventBroker.EventBroker();
        }

        public void Register(object item)
        {
            Broker.Register(item);
        }
    }
}
