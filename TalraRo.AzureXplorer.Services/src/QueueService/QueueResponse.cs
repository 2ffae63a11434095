/*
 * Turns queue service HTTP responses into result objects: a queue listing, the messages in a
 * queue, and a queue's shared access policies. Each static method opens the response body stream,
 * reads what it needs, and disposes the stream before returning. PeekMessages reads the XML
 * itself, while the other two methods pass the stream to a parser on another type. None of the
 * methods checks the response status code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;

namespace TalraRo.AzureXplorer.Services.QueueService
{
    /// <summary>
    /// Represents a response to a Windows Azure Queue service protocol request.
    /// </summary>
    internal static class QueueResponse
    {
        /// <summary>
        /// The parsed result is produced inside the using block, so parsing finishes before the
        /// stream is disposed.
        /// </summary>
        public static ListQueuesResponse List(HttpWebResponse response)
        {
            using (Stream responseStream = response.GetResponseStream())
            {
                return ListQueuesResponse.CreateQueuesResponseFromStream(responseStream);
            }
        }

        public static List<Message> PeekMessages(HttpWebResponse response)
        {
            var messages = new List<Message>();

            using (Stream answer = response.GetResponseStream())
            {
                // Load messages into DOM tree
                var xmldoc = new XmlDocument();
                // A null resolver means the document does not fetch external resources, such as
                // DTDs or entities, while loading.
                xmldoc.XmlResolver = null;
                {
                    // A malformed body is rethrown as an AzureServerException with
                    // ServiceBadResponse, passing along the XmlException.
                    try
                    {
                        // Load the messages into a DOM tree
                        xmldoc.Load(answer);
                    }
                    catch (XmlException ex)
                    {
                        // Rethrow as our own exception
                        throw new AzureServerException(AzureErrorCode.ServiceBadResponse, Properties.Resources.Error_InvalidResponse, 0, ex);
                    }
                }

                // Create IEnumerable based on result
                XmlNodeList messageNodes = xmldoc.SelectNodes(XPathQueries.MessageQuery);

                foreach (XmlNode node in messageNodes)
                {
                    string messageId = XPathQueries.GetNodeStringValue(node, "MessageId");
                    string insertionTimeString = XPathQueries.GetNodeStringValue(node, "InsertionTime");
                    string expirationTimeString = XPathQueries.GetNodeStringValue(node, "ExpirationTime");
                    long? dequeueCount = XPathQueries.GetNodeLongValue(node, "DequeueCount");
                    string messageText = XPathQueries.GetNodeStringValue(node, "MessageText");

                    // Nodes without a MessageId are skipped, so the list can hold fewer entries
                    // than the matched message nodes.
                    if (!string.IsNullOrEmpty(messageId))
                    {
                        var message = new Message(messageId)
                        {
                            Text = messageText
                        };

                        // When no count is returned, DequeueCount keeps its default value; the
                        // long value is narrowed to int.
                        if (dequeueCount.HasValue)
                        {
                            message.DequeueCount = (int)dequeueCount.Value;
                        }

                        // Both timestamps reuse this variable. Each is assigned only when its
                        // parse succeeds, so a bad time string leaves that property at its default
                        // instead of failing the whole peek.
                        DateTime? dateTimeValue;
                        if (DateTimeHelper.TryGetDateTimeFromHttpString(insertionTimeString, out dateTimeValue))
                        {
                            message.InsertionTime = dateTimeValue.Value;
                        }

                        if (DateTimeHelper.TryGetDateTimeFromHttpString(expirationTimeString, out dateTimeValue))
                        {
                            message.ExpirationTime = dateTimeValue.Value;
                        }

                        messages.Add(message);
                    }
                }
            }

            return messages;
        }

        /// <summary>
        /// Returns a new QueuePermissions whose SharedAccessPolicies list gets the parsed policies
        /// appended.
        /// </summary>
        public static QueuePermissions GetAcl(HttpWebResponse response)
        {
            var queuePermissions = new QueuePermissions();

            using (Stream responseStream = response.GetResponseStream())
            {
                // Parse returned body into a list of queue names
                queuePermissions.SharedAccessPolicies.AddRange(QueuePermissions.CreateSharedAccessPoliciesFromStream(responseStream));
            }

            return queuePermissions;
        }
    }
}
