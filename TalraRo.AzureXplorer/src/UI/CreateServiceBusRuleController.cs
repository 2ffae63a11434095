using System;
using System.ComponentModel;
using Microsoft.ServiceBus.Messaging;
using TalraRo.AzureXplorer.Helpers;

namespace TalraRo.AzureXplorer.UI
{
    internal class CreateServiceBusRuleController
    {
        public CreateServiceBusRuleModel Model { get; private set; }

        public CreateServiceBusRuleController(IServiceNamespaceProperties props, TopicDescription topic, SubscriptionDescription subscription)
        {
            this.Model = new CreateServiceBusRuleModel(props, topic, subscription);
        }

        /// <summary>
        /// Adds a rule with a SQL filter (all messages when empty) and, when given, a SQL action.
        /// The callback gets either the error or the rule.
        /// </summary>
        public void CreateRule(string name, string filter, string action, Action<Exception, object> callback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
                {
                    var rule = new RuleDescription(name, new SqlFilter(string.IsNullOrEmpty(filter) ? "1=1" : filter));
                    if (!string.IsNullOrEmpty(action))
                    {
                        rule.Action = new SqlRuleAction(action);
                    }

                    var factory = ServiceBusHelper.CreateMessagingFactory(this.Model.ServiceBusProperties);
                    try
                    {
                        var client = factory.CreateSubscriptionClient(this.Model.Topic.Path, this.Model.Subscription.Name);
                        client.AddRule(rule);
                        client.Close();
                    }
                    finally
                    {
                        factory.Close();
                    }
                    e.Result = rule;
                };
            worker.RunWorkerCompleted += (sender, e) =>
                {
                    if (e.Error == null)
                    {
                        this.Model.Rule = (RuleDescription)e.Result;
                    }

                    if (callback != null)
                    {
                        callback(e.Error, e.Error == null ? e.Result : null);
                    }
                };
            worker.RunWorkerAsync();
        }
    }
}
