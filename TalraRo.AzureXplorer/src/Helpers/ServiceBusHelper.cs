/*
 * Builds Service Bus clients for one namespace. Both methods form an "sb" service URI from the
 * namespace name and service path, using an empty path when it is null. Both authenticate with a
 * shared-secret token made from the issuer name and secret. One returns a NamespaceManager and the
 * other a MessagingFactory that uses net messaging transport settings.
 */
namespace TalraRo.AzureXplorer.Helpers {
  using System;
  using Microsoft.ServiceBus;
  using Microsoft.ServiceBus.Messaging;

  static class ServiceBusHelper {
    public static NamespaceManager CreateNamespaceManager(IServiceNamespaceProperties ns) {
      var uri = ServiceBusEnvironment.CreateServiceUri("sb", ns.Name, ns.ServicePath ?? String.Empty);
      var tokenProvider = TokenProvider.CreateSharedSecretTokenProvider(ns.IssuerName, ns.IssuerSecret);
      var settings = new NamespaceManagerSettings { TokenProvider = tokenProvider };

      return new NamespaceManager(uri, settings);
    }

    public static MessagingFactory CreateMessagingFactory(IServiceNamespaceProperties ns) {
      var uri = ServiceBusEnvironment.CreateServiceUri("sb", ns.Name, ns.ServicePath ?? string.Empty);
      var tokenProvider = TokenProvider.CreateSharedSecretTokenProvider(ns.IssuerName, ns.IssuerSecret);
      var settings = new MessagingFactorySettings {
        TokenProvider = tokenProvider,
        NetMessagingTransportSettings = new NetMessagingTransportSettings()
      };

      return MessagingFactory.Create(uri, settings);
    }
  }
}
