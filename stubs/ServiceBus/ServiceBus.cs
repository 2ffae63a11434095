// Stand-in for Microsoft.ServiceBus entity management: queues, topics, subscriptions and rules kept in an in-memory store per namespace address, guarded by the issuer's shared secret.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ServiceBus.Messaging;

namespace Microsoft.ServiceBus
{
	public static class ServiceBusEnvironment
	{
		public static Uri CreateServiceUri(string scheme, string serviceNamespace, string servicePath)
		{
			return new Uri(scheme + "://" + serviceNamespace + ".servicebus.windows.net/" + (servicePath ?? string.Empty).TrimStart('/'));
		}
	}

	public abstract class TokenProvider
	{
		internal string IssuerName { get; private set; }
		internal string IssuerSecret { get; private set; }

		public static TokenProvider CreateSharedSecretTokenProvider(string issuerName, string issuerSecret)
		{
			return new SharedSecretTokenProvider { IssuerName = issuerName, IssuerSecret = issuerSecret };
		}

		private sealed class SharedSecretTokenProvider : TokenProvider { }
	}

	public class NamespaceManagerSettings
	{
		public TokenProvider TokenProvider { get; set; }
	}

	public class NetMessagingTransportSettings { }

	/// <summary>The store of one namespace: its entities and the issuer credentials it accepts (the first ones seen).</summary>
	internal sealed class NamespaceStore
	{
		private static readonly Dictionary<string, NamespaceStore> Stores = new Dictionary<string, NamespaceStore>(StringComparer.OrdinalIgnoreCase);

		public readonly Dictionary<string, QueueDescription> Queues = new Dictionary<string, QueueDescription>(StringComparer.OrdinalIgnoreCase);
		public readonly Dictionary<string, TopicDescription> Topics = new Dictionary<string, TopicDescription>(StringComparer.OrdinalIgnoreCase);
		public readonly Dictionary<string, Dictionary<string, SubscriptionDescription>> Subscriptions = new Dictionary<string, Dictionary<string, SubscriptionDescription>>(StringComparer.OrdinalIgnoreCase);
		public readonly Dictionary<string, Dictionary<string, RuleDescription>> Rules = new Dictionary<string, Dictionary<string, RuleDescription>>(StringComparer.OrdinalIgnoreCase);
		private string issuer, secret;

		public static NamespaceStore Open(Uri address, TokenProvider tokenProvider)
		{
			lock (Stores)
			{
				var key = address.GetLeftPart(UriPartial.Path).TrimEnd('/');
				if (!Stores.TryGetValue(key, out var store))
					Stores[key] = store = new NamespaceStore { issuer = tokenProvider?.IssuerName, secret = tokenProvider?.IssuerSecret };
				if (tokenProvider == null || tokenProvider.IssuerName != store.issuer || tokenProvider.IssuerSecret != store.secret)
					throw new UnauthorizedAccessException("The token provider was unable to provide a security token for " + key + ".");
				return store;
			}
		}
	}

	public class NamespaceManager
	{
		private readonly NamespaceStore store;

		public NamespaceManager(Uri address, NamespaceManagerSettings settings)
		{
			Address = address;
			store = NamespaceStore.Open(address, settings?.TokenProvider);
		}

		public Uri Address { get; }

		public IEnumerable<QueueDescription> GetQueues() { lock (store) return store.Queues.Values.ToList(); }

		public IEnumerable<TopicDescription> GetTopics() { lock (store) return store.Topics.Values.ToList(); }

		public IEnumerable<SubscriptionDescription> GetSubscriptions(string topicPath)
		{
			lock (store) return Subscriptions(topicPath).Values.ToList();
		}

		public IEnumerable<RuleDescription> GetRules(string topicPath, string subscriptionName)
		{
			lock (store) return Rules(topicPath, subscriptionName).Values.ToList();
		}

		public QueueDescription CreateQueue(QueueDescription description)
		{
			lock (store)
			{
				if (store.Queues.ContainsKey(description.Path) || store.Topics.ContainsKey(description.Path))
					throw new MessagingEntityAlreadyExistsException(description.Path);
				return store.Queues[description.Path] = description;
			}
		}

		public QueueDescription CreateQueue(string path) { return CreateQueue(new QueueDescription(path)); }

		public TopicDescription CreateTopic(TopicDescription description)
		{
			lock (store)
			{
				if (store.Queues.ContainsKey(description.Path) || store.Topics.ContainsKey(description.Path))
					throw new MessagingEntityAlreadyExistsException(description.Path);
				store.Subscriptions[description.Path] = new Dictionary<string, SubscriptionDescription>(StringComparer.OrdinalIgnoreCase);
				return store.Topics[description.Path] = description;
			}
		}

		public SubscriptionDescription CreateSubscription(SubscriptionDescription description)
		{
			lock (store)
			{
				var subscriptions = Subscriptions(description.TopicPath);
				if (subscriptions.ContainsKey(description.Name))
					throw new MessagingEntityAlreadyExistsException(description.Name);
				store.Rules[description.TopicPath + "/" + description.Name] = new Dictionary<string, RuleDescription>(StringComparer.OrdinalIgnoreCase)
				{
					{ RuleDescription.DefaultRuleName, new RuleDescription(RuleDescription.DefaultRuleName, new SqlFilter("1=1")) }
				};
				return subscriptions[description.Name] = description;
			}
		}

		public void DeleteQueue(string path)
		{
			lock (store) if (!store.Queues.Remove(path)) throw new MessagingEntityNotFoundException(path);
		}

		public void DeleteTopic(string path)
		{
			lock (store)
			{
				if (!store.Topics.Remove(path)) throw new MessagingEntityNotFoundException(path);
				store.Subscriptions.Remove(path);
			}
		}

		public void DeleteSubscription(string topicPath, string name)
		{
			lock (store)
			{
				if (!Subscriptions(topicPath).Remove(name)) throw new MessagingEntityNotFoundException(name);
				store.Rules.Remove(topicPath + "/" + name);
			}
		}

		private Dictionary<string, SubscriptionDescription> Subscriptions(string topicPath)
		{
			if (!store.Subscriptions.TryGetValue(topicPath, out var subscriptions)) throw new MessagingEntityNotFoundException(topicPath);
			return subscriptions;
		}

		internal Dictionary<string, RuleDescription> Rules(string topicPath, string subscriptionName)
		{
			return RulesOf(store, topicPath, subscriptionName);
		}

		internal static Dictionary<string, RuleDescription> RulesOf(NamespaceStore store, string topicPath, string subscriptionName)
		{
			if (!store.Rules.TryGetValue(topicPath + "/" + subscriptionName, out var rules)) throw new MessagingEntityNotFoundException(subscriptionName);
			return rules;
		}
	}
}

namespace Microsoft.ServiceBus.Messaging
{
	public class MessagingException : Exception
	{
		public MessagingException(string message) : base(message) { }
	}

	public class MessagingEntityNotFoundException : MessagingException
	{
		public MessagingEntityNotFoundException(string entity) : base("The messaging entity '" + entity + "' could not be found.") { }
	}

	public class MessagingEntityAlreadyExistsException : MessagingException
	{
		public MessagingEntityAlreadyExistsException(string entity) : base("The messaging entity '" + entity + "' already exists.") { }
	}

	public class MessagingFactorySettings
	{
		public TokenProvider TokenProvider { get; set; }
		public NetMessagingTransportSettings NetMessagingTransportSettings { get; set; }
	}

	public class MessagingFactory
	{
		private readonly NamespaceStore store;

		private MessagingFactory(NamespaceStore store) { this.store = store; }

		public static MessagingFactory Create(Uri address, MessagingFactorySettings settings)
		{
			return new MessagingFactory(NamespaceStore.Open(address, settings?.TokenProvider));
		}

		public SubscriptionClient CreateSubscriptionClient(string topicPath, string name)
		{
			return new SubscriptionClient(store, topicPath, name);
		}

		public void Close() { }
	}

	public class SubscriptionClient
	{
		private readonly NamespaceStore store;

		internal SubscriptionClient(NamespaceStore store, string topicPath, string name)
		{
			this.store = store;
			TopicPath = topicPath;
			Name = name;
		}

		public string TopicPath { get; }
		public string Name { get; }

		public void AddRule(RuleDescription description)
		{
			lock (store)
			{
				var rules = NamespaceManager.RulesOf(store, TopicPath, Name);
				if (rules.ContainsKey(description.Name)) throw new MessagingEntityAlreadyExistsException(description.Name);
				rules[description.Name] = description;
			}
		}

		public void AddRule(string ruleName, Filter filter) { AddRule(new RuleDescription(ruleName, filter)); }

		public void RemoveRule(string ruleName)
		{
			lock (store) if (!NamespaceManager.RulesOf(store, TopicPath, Name).Remove(ruleName)) throw new MessagingEntityNotFoundException(ruleName);
		}

		public void Close() { }
	}

	public class QueueDescription
	{
		public QueueDescription(string path) { Path = path; }
		public string Path { get; }
		public TimeSpan DefaultMessageTimeToLive { get; set; } = TimeSpan.MaxValue;
		public TimeSpan DuplicateDetectionHistoryTimeWindow { get; set; } = TimeSpan.FromMinutes(10);
		public TimeSpan LockDuration { get; set; } = TimeSpan.FromMinutes(1);
		public bool EnableDeadLetteringOnMessageExpiration { get; set; }
		public bool RequiresDuplicateDetection { get; set; }
		public bool RequiresSession { get; set; }
		public long MaxSizeInMegabytes { get; set; } = 1024;
		public bool EnableBatchedOperations { get; set; } = true;
		public long SizeInBytes { get; internal set; }
		public long MessageCount { get; internal set; }
	}

	public class TopicDescription
	{
		public TopicDescription(string path) { Path = path; }
		public string Path { get; }
		public TimeSpan DefaultMessageTimeToLive { get; set; } = TimeSpan.MaxValue;
		public TimeSpan DuplicateDetectionHistoryTimeWindow { get; set; } = TimeSpan.FromMinutes(10);
		public bool RequiresDuplicateDetection { get; set; }
		public long MaxSizeInMegabytes { get; set; } = 1024;
		public bool EnableBatchedOperations { get; set; } = true;
		public long SizeInBytes { get; internal set; }
	}

	public class SubscriptionDescription
	{
		public SubscriptionDescription(string topicPath, string name)
		{
			TopicPath = topicPath;
			Name = name;
		}

		public string TopicPath { get; }
		public string Name { get; }
		public TimeSpan DefaultMessageTimeToLive { get; set; } = TimeSpan.MaxValue;
		public TimeSpan LockDuration { get; set; } = TimeSpan.FromMinutes(1);
		public bool EnableDeadLetteringOnMessageExpiration { get; set; }
		public bool EnableDeadLetteringOnFilterEvaluationExceptions { get; set; } = true;
		public bool RequiresSession { get; set; }
		public bool EnableBatchedOperations { get; set; } = true;
		public long MessageCount { get; internal set; }
	}

	public abstract class Filter { }

	public class SqlFilter : Filter
	{
		public SqlFilter(string sqlExpression) { SqlExpression = sqlExpression; }
		public string SqlExpression { get; }
	}

	public class CorrelationFilter : Filter
	{
		public CorrelationFilter(string correlationId) { CorrelationId = correlationId; }
		public string CorrelationId { get; }
	}

	public abstract class RuleAction { }

	public class SqlRuleAction : RuleAction
	{
		public SqlRuleAction(string sqlExpression) { SqlExpression = sqlExpression; }
		public string SqlExpression { get; }
	}

	public class RuleDescription
	{
		public const string DefaultRuleName = "$Default";

		public RuleDescription() { }

		public RuleDescription(string name, Filter filter)
		{
			Name = name;
			Filter = filter;
		}

		public string Name { get; set; }
		public Filter Filter { get; set; }
		public RuleAction Action { get; set; }
	}
}
