// Stand-in for Microsoft.ServiceBus entity management: queues, topics, subscriptions and rules of a namespace, kept by the Service Bus stand-in server (stubs/servers/ServiceBusServer), which checks the issuer's shared secret.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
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

	/// <summary>
	/// The connection of a namespace address to the Service Bus stand-in server: the setting
	/// ServiceBusEndpoint (e.g. http://127.0.0.1:10125/) maps sb://{namespace}.servicebus.windows.net/
	/// to {ServiceBusEndpoint}{namespace}/; without it the namespace's own host is called over https.
	/// Entity paths are taken relative to the address's path. The issuer name and secret go with
	/// every request, and the server checks them.
	/// </summary>
	internal sealed class NamespaceConnection
	{
		private static readonly string Endpoint = ConfigurationManager.AppSettings["ServiceBusEndpoint"];
		private readonly string baseUrl, prefix, authorization;

		public NamespaceConnection(Uri address, TokenProvider tokenProvider)
		{
			var name = address.Host.Split('.')[0];
			baseUrl = Endpoint != null ? Endpoint.TrimEnd('/') + "/" + Uri.EscapeDataString(name) + "/" : "https://" + address.Host + "/";
			var path = address.AbsolutePath.Trim('/');
			prefix = path.Length > 0 ? path + "/" : string.Empty;
			authorization = "SharedSecret " + Convert.ToBase64String(Encoding.UTF8.GetBytes((tokenProvider?.IssuerName ?? string.Empty) + ":" + (tokenProvider?.IssuerSecret ?? string.Empty)));
		}

		/// <summary>The entity path as the server knows it (under the address's path).</summary>
		public string Full(string path) { return prefix + path; }

		/// <summary>The entity path relative to the address, or null if it is not under it.</summary>
		public string Relative(string path) { return path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? path.Substring(prefix.Length) : null; }

		/// <summary>Sends one request; route parts are escaped one by one. Answers the reply's elements.</summary>
		public IEnumerable<XElement> Send(string method, XElement body, params string[] route)
		{
			var request = (HttpWebRequest)WebRequest.Create(baseUrl + string.Join("/", route.Select(Uri.EscapeDataString)));
			request.Method = method;
			request.Headers["Authorization"] = authorization;
			try
			{
				if (body != null)
				{
					var bytes = Encoding.UTF8.GetBytes(body.ToString());
					request.ContentType = "application/xml";
					request.ContentLength = bytes.Length;
					using (var stream = request.GetRequestStream()) stream.Write(bytes, 0, bytes.Length);
				}
				else if (method != "GET")
				{
					request.ContentLength = 0;
				}
				using (var response = (HttpWebResponse)request.GetResponse())
				using (var stream = response.GetResponseStream())
				{
					return method == "GET" ? XElement.Load(stream).Elements().ToList() : new List<XElement>();
				}
			}
			catch (WebException e) when (e.Response is HttpWebResponse)
			{
				var entity = route[route.Length - 1];
				switch (((HttpWebResponse)e.Response).StatusCode)
				{
					case HttpStatusCode.Unauthorized: throw new UnauthorizedAccessException("The token provider was unable to provide a security token for " + baseUrl + ".", e);
					case HttpStatusCode.NotFound: throw new MessagingEntityNotFoundException(entity);
					case HttpStatusCode.Conflict: throw new MessagingEntityAlreadyExistsException(entity);
					default: throw new MessagingException(e.Message);
				}
			}
		}

		/// <summary>A description as XML: one element per property (filters and actions with their type and expression).</summary>
		public static XElement ToXml(object description)
		{
			var element = new XElement("Entity");
			foreach (var property in description.GetType().GetProperties())
			{
				var value = property.GetValue(description, null);
				if (value is SqlFilter) element.Add(new XElement(property.Name, new XAttribute("Type", "SqlFilter"), ((SqlFilter)value).SqlExpression));
				else if (value is CorrelationFilter) element.Add(new XElement(property.Name, new XAttribute("Type", "CorrelationFilter"), ((CorrelationFilter)value).CorrelationId));
				else if (value is SqlRuleAction) element.Add(new XElement(property.Name, new XAttribute("Type", "SqlRuleAction"), ((SqlRuleAction)value).SqlExpression));
				else if (value != null) element.Add(new XElement(property.Name, value));
			}
			return element;
		}

		/// <summary>Sets the description's settable properties from the XML that ToXml wrote.</summary>
		public static T FromXml<T>(T description, XElement element)
		{
			foreach (var property in typeof(T).GetProperties())
			{
				var value = element.Element(property.Name);
				var setter = property.GetSetMethod(true);
				if (value == null || setter == null) continue;
				var type = (string)value.Attribute("Type");
				object result =
					type == "SqlFilter" ? new SqlFilter(value.Value) :
					type == "CorrelationFilter" ? new CorrelationFilter(value.Value) :
					type == "SqlRuleAction" ? (object)new SqlRuleAction(value.Value) :
					property.PropertyType == typeof(TimeSpan) ? (TimeSpan)value :
					property.PropertyType == typeof(bool) ? (bool)value :
					property.PropertyType == typeof(long) ? (long)value :
					property.PropertyType == typeof(string) ? (object)value.Value : null;
				if (result != null) setter.Invoke(description, new[] { result });
			}
			return description;
		}
	}

	public class NamespaceManager
	{
		private readonly NamespaceConnection connection;

		public NamespaceManager(Uri address, NamespaceManagerSettings settings)
		{
			Address = address;
			connection = new NamespaceConnection(address, settings?.TokenProvider);
		}

		public Uri Address { get; }

		public IEnumerable<QueueDescription> GetQueues()
		{
			return connection.Send("GET", null, "queues")
				.Select(x => new { Path = connection.Relative((string)x.Attribute("Path")), Element = x }).Where(x => x.Path != null)
				.Select(x => NamespaceConnection.FromXml(new QueueDescription(x.Path), x.Element)).ToList();
		}

		public IEnumerable<TopicDescription> GetTopics()
		{
			return connection.Send("GET", null, "topics")
				.Select(x => new { Path = connection.Relative((string)x.Attribute("Path")), Element = x }).Where(x => x.Path != null)
				.Select(x => NamespaceConnection.FromXml(new TopicDescription(x.Path), x.Element)).ToList();
		}

		public IEnumerable<SubscriptionDescription> GetSubscriptions(string topicPath)
		{
			return connection.Send("GET", null, "topics", connection.Full(topicPath), "subscriptions")
				.Select(x => NamespaceConnection.FromXml(new SubscriptionDescription(topicPath, (string)x.Attribute("Name")), x)).ToList();
		}

		public IEnumerable<RuleDescription> GetRules(string topicPath, string subscriptionName)
		{
			return connection.Send("GET", null, "topics", connection.Full(topicPath), "subscriptions", subscriptionName, "rules")
				.Select(x => NamespaceConnection.FromXml(new RuleDescription(), x)).ToList();
		}

		public QueueDescription CreateQueue(QueueDescription description)
		{
			connection.Send("PUT", NamespaceConnection.ToXml(description), "queues", connection.Full(description.Path));
			return description;
		}

		public QueueDescription CreateQueue(string path) { return CreateQueue(new QueueDescription(path)); }

		public TopicDescription CreateTopic(TopicDescription description)
		{
			connection.Send("PUT", NamespaceConnection.ToXml(description), "topics", connection.Full(description.Path));
			return description;
		}

		public SubscriptionDescription CreateSubscription(SubscriptionDescription description)
		{
			connection.Send("PUT", NamespaceConnection.ToXml(description), "topics", connection.Full(description.TopicPath), "subscriptions", description.Name);
			return description;
		}

		public void DeleteQueue(string path) { connection.Send("DELETE", null, "queues", connection.Full(path)); }

		public void DeleteTopic(string path) { connection.Send("DELETE", null, "topics", connection.Full(path)); }

		public void DeleteSubscription(string topicPath, string name)
		{
			connection.Send("DELETE", null, "topics", connection.Full(topicPath), "subscriptions", name);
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
		private readonly NamespaceConnection connection;

		private MessagingFactory(NamespaceConnection connection) { this.connection = connection; }

		public static MessagingFactory Create(Uri address, MessagingFactorySettings settings)
		{
			return new MessagingFactory(new NamespaceConnection(address, settings?.TokenProvider));
		}

		public SubscriptionClient CreateSubscriptionClient(string topicPath, string name)
		{
			return new SubscriptionClient(connection, topicPath, name);
		}

		public void Close() { }
	}

	public class SubscriptionClient
	{
		private readonly NamespaceConnection connection;

		internal SubscriptionClient(NamespaceConnection connection, string topicPath, string name)
		{
			this.connection = connection;
			TopicPath = topicPath;
			Name = name;
		}

		public string TopicPath { get; }
		public string Name { get; }

		public void AddRule(RuleDescription description)
		{
			connection.Send("PUT", NamespaceConnection.ToXml(description), "topics", connection.Full(TopicPath), "subscriptions", Name, "rules", description.Name);
		}

		public void AddRule(string ruleName, Filter filter) { AddRule(new RuleDescription(ruleName, filter)); }

		public void RemoveRule(string ruleName)
		{
			connection.Send("DELETE", null, "topics", connection.Full(TopicPath), "subscriptions", Name, "rules", ruleName);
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
