/*
 * Extension methods that read attribute and child-node text from XmlNode trees and parse it into
 * nullable numbers and dates. They return null when the target node is missing or its text does
 * not parse.
 */
using System;
using System.Xml;

namespace TalraRo.CloudXplorer.Common.Helpers
{
	public static class XmlHelper
	{
        public static string GetAttributeStringValue(this XmlNode node, string attrName)
        {
            var attr = node.Attributes[attrName];
            if (attr != null)
            {
                return attr.Value;
            }
            return null;
        }

        public static string GetNodeStringValue(this XmlNode node)
        {
            // Reads the first child's Value, which is the text for an element holding only text.
            // An element whose first child is another element yields null.
            if (node != null && node.FirstChild != null)
            {
                return node.FirstChild.Value;
            }
            return null;
        }

        public static string GetNodeStringValue(this XmlNode node, string name, XmlNamespaceManager ns = null)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            // name is an XPath expression evaluated relative to node. The namespace manager is
            // needed only when that expression uses prefixes.
            return GetNodeStringValue(ns == null ? node.SelectSingleNode(name) : node.SelectSingleNode(name, ns));
        }

        public static long? GetNodeLongValue(this XmlNode node, string name, XmlNamespaceManager ns = null)
        {
            long longValue;
            // TryParse fails on a null string, so a missing node gives null rather than an
            // exception.
            if (long.TryParse(GetNodeStringValue(node, name, ns), out longValue))
            {
                return longValue;
            }
            return null;
        }

        public static int? GetNodeIntValue(this XmlNode node, string name, XmlNamespaceManager ns = null)
        {
            int intValue;
            if (int.TryParse(GetNodeStringValue(node, name, ns), out intValue))
            {
                return intValue;
            }
            return null;
        }

        public static DateTime? GetNodeDateTimeValue(this XmlNode node, string name, bool isoType, XmlNamespaceManager ns = null)
        {
            DateTime? utcValue;
            var utcValueAsString = GetNodeStringValue(node, name, ns);
            // isoType picks which DateTimeHelper parser is applied to the text.
            if (isoType ? DateTimeHelper.TryGetDateTimeFromIsoString(utcValueAsString, out utcValue) : DateTimeHelper.TryGetDateTimeFromHttpString(utcValueAsString, out utcValue))
            {
                return utcValue.Value;
            }
            return null;
        }
	}
}
