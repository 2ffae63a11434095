using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Azure.Query;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure.UI
{
    /// <summary>
    /// Writes the entities a query returns to a CSV file (one header row, then one row per entity)
    /// or to an XML file in the table service's Atom feed form, which the import reads back.
    /// </summary>
    internal class ExportController
    {
        internal const string DataServicesPrefix = "d";
        internal const string DataServicesMetadataPrefix = "m";
        internal const string AtomNamespace = "http://www.w3.org/2005/Atom";
        internal const string DataServicesNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices";
        internal const string DataServicesMetadataNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

        private const int PageSize = 1000;

        public ExportController(IStorageAccount account, string table)
        {
            Model = new ExportModel(account, table);
        }

        public ExportModel Model { get; private set; }

        /// <summary>
        /// Exports what the query selects; a query without a table name reads the dialog's table.
        /// Returns the number of entities written.
        /// </summary>
        public object PerformExport(IStorageAccount account, string baseUri, SelectQuery select, string path, bool asXml, string separator, CancellationToken token, Action<int, string> callback)
        {
            string table = string.IsNullOrEmpty(select.Table) ? Model.Table : select.Table;
            try
            {
                if (asXml)
                {
                    string[] requestIds;
                    return WriteXmlData(account, baseUri, table, select.Where, select.Columns, select.TopRows, path, token, callback, out requestIds);
                }
                return WriteCsvData(account, baseUri, table, select.Where, select.Columns, select.TopRows, separator, path, token, callback);
            }
            catch (Exception)
            {
                // A failed or cancelled export leaves no partial file behind.
                Helpers.FileHelper.Delete(path);
                throw;
            }
        }

        /// <summary>
        /// Reads every page of the query, at most top entities when top is set.
        /// </summary>
        private static IEnumerable<TableEntity> ReadEntities(IStorageAccount account, string table, string where, List<string> columns, int? top, CancellationToken token)
        {
            var context = new TableContext(account);
            string nextPartitionKey = null, nextRowKey = null;
            string[] select = columns == null ? null : columns.ToArray();
            long count = 0;
            do
            {
                token.ThrowIfCancellationRequested();
                int take = top.HasValue ? (int)Math.Min(PageSize, top.Value - count) : PageSize;
                if (take <= 0)
                {
                    yield break;
                }
                foreach (var entity in context.GetEntities(table, where, select, take, ref nextPartitionKey, ref nextRowKey))
                {
                    count++;
                    yield return entity;
                }
            }
            while (nextPartitionKey != null || nextRowKey != null);
        }

        private static void Report(long count, Action<int, string> callback, CancellationToken token)
        {
            if (count < 100 || (count < 1000 && count % 10 == 0) || count % 100 == 0)
            {
                token.ThrowIfCancellationRequested();
                callback(-1, string.Format(Resources.ExportingDataRows, count));
            }
        }

        public static long WriteCsvData(IStorageAccount account, string baseUri, string table, string where, List<string> columns, int? top, string separator, string path, CancellationToken token, Action<int, string> callback)
        {
            callback(0, Resources.ExportingData);
            if (string.IsNullOrEmpty(separator))
            {
                separator = ",";
            }

            // Columns come from the query's column list, else from all entities read: the rows
            // are collected first so that the header names every property.
            var entities = new List<TableEntity>();
            var names = new List<string>();
            var known = new HashSet<string>(StringComparer.Ordinal);
            foreach (var entity in ReadEntities(account, table, where, columns, top, token))
            {
                entities.Add(entity);
                foreach (var property in entity.GetProperties())
                {
                    if (known.Add(property.Name))
                    {
                        names.Add(property.Name);
                    }
                }
                Report(entities.Count, callback, token);
            }
            if (columns != null)
            {
                names = columns.Where(x => x != "PartitionKey" && x != "RowKey" && x != "Timestamp").ToList();
            }

            long count = 0;
            using (var writer = new StreamWriter(path, false, Encoding.UTF8))
            {
                writer.WriteLine(string.Join(separator, new[] { "PartitionKey", "RowKey", "Timestamp" }.Concat(names).Select(x => Quote(x, separator))));
                foreach (var entity in entities)
                {
                    var values = new List<string>
                    {
                        Quote(entity.PartitionKey, separator),
                        Quote(entity.RowKey, separator),
                        entity.Timestamp.ToUniversalTime().ToString("O", CultureInfo.InvariantCulture)
                    };
                    foreach (var name in names)
                    {
                        var property = entity.GetProperty(name);
                        values.Add(property == null ? string.Empty : Quote(FormatValue(property), separator));
                    }
                    writer.WriteLine(string.Join(separator, values));
                    count++;
                }
            }
            callback(100, Resources.Finishing);
            return count;
        }

        public static long WriteXmlData(IStorageAccount account, string baseUri, string table, string where, List<string> columns, int? top, string path, CancellationToken token, Action<int, string> callback, out string[] requestIds)
        {
            requestIds = new string[0];
            callback(0, Resources.ExportingData);
            string feedBase = (baseUri ?? string.Empty).TrimEnd('/');

            long count = 0;
            using (var xmlWriter = XmlWriter.Create(path, new XmlWriterSettings { Encoding = Encoding.UTF8, Indent = true, IndentChars = "\t", NewLineHandling = NewLineHandling.Entitize }))
            {
                xmlWriter.WriteStartDocument(true);
                xmlWriter.WriteStartElement("feed", AtomNamespace);
                xmlWriter.WriteAttributeString("xml", "base", null, feedBase + "/");
                xmlWriter.WriteAttributeString("xmlns", DataServicesPrefix, null, DataServicesNamespace);
                xmlWriter.WriteAttributeString("xmlns", DataServicesMetadataPrefix, null, DataServicesMetadataNamespace);
                xmlWriter.WriteStartElement("title");
                xmlWriter.WriteAttributeString("type", "text");
                xmlWriter.WriteValue(table);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteElementString("id", feedBase + "/" + table);
                xmlWriter.WriteElementString("updated", XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc));
                xmlWriter.WriteStartElement("link");
                xmlWriter.WriteAttributeString("rel", "self");
                xmlWriter.WriteAttributeString("title", table);
                xmlWriter.WriteAttributeString("href", table);
                xmlWriter.WriteEndElement();

                foreach (var entity in ReadEntities(account, table, where, columns, top, token))
                {
                    WriteXmlEntry(xmlWriter, feedBase, table, entity);
                    count++;
                    Report(count, callback, token);
                }

                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndDocument();
            }
            callback(100, Resources.Finishing);
            return count;
        }

        private static void WriteXmlEntry(XmlWriter xmlWriter, string feedBase, string table, TableEntity entity)
        {
            string key = string.Format("{0}(PartitionKey='{1}',RowKey='{2}')", table, entity.PartitionKey.Replace("'", "''"), entity.RowKey.Replace("'", "''"));
            xmlWriter.WriteStartElement("entry");
            xmlWriter.WriteElementString("id", feedBase + "/" + key);
            xmlWriter.WriteStartElement("title");
            xmlWriter.WriteAttributeString("type", "text");
            xmlWriter.WriteEndElement();
            xmlWriter.WriteElementString("updated", XmlConvert.ToString(entity.Timestamp, XmlDateTimeSerializationMode.Utc));
            xmlWriter.WriteStartElement("link");
            xmlWriter.WriteAttributeString("rel", "edit");
            xmlWriter.WriteAttributeString("title", table);
            xmlWriter.WriteAttributeString("href", key);
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("content");
            xmlWriter.WriteAttributeString("type", "application/xml");
            xmlWriter.WriteStartElement(DataServicesMetadataPrefix, "properties", null);
            xmlWriter.WriteElementString(DataServicesPrefix, "PartitionKey", null, entity.PartitionKey);
            xmlWriter.WriteElementString(DataServicesPrefix, "RowKey", null, entity.RowKey);
            xmlWriter.WriteStartElement(DataServicesPrefix, "Timestamp", null);
            xmlWriter.WriteAttributeString(DataServicesMetadataPrefix, "type", null, "Edm.DateTime");
            xmlWriter.WriteValue(XmlConvert.ToString(entity.Timestamp, XmlDateTimeSerializationMode.Utc));
            xmlWriter.WriteEndElement();

            foreach (var property in entity.GetProperties())
            {
                xmlWriter.WriteStartElement(DataServicesPrefix, property.Name, null);
                if (property.Type != EntityPropertyType.String)
                {
                    xmlWriter.WriteAttributeString(DataServicesMetadataPrefix, "type", null, "Edm." + property.Type);
                }
                if (property.Value == null)
                {
                    xmlWriter.WriteAttributeString(DataServicesMetadataPrefix, "null", null, "true");
                }
                else
                {
                    xmlWriter.WriteValue(FormatXmlValue(property));
                }
                xmlWriter.WriteEndElement();
            }

            xmlWriter.WriteEndElement(); // m:properties
            xmlWriter.WriteEndElement(); // content
            xmlWriter.WriteEndElement(); // entry
        }

        private static string FormatXmlValue(TableEntityProperty property)
        {
            switch (property.Type)
            {
                case EntityPropertyType.Binary:
                    return Convert.ToBase64String((byte[])property.Value);
                case EntityPropertyType.Boolean:
                    return XmlConvert.ToString(Convert.ToBoolean(property.Value));
                case EntityPropertyType.DateTime:
                    return XmlConvert.ToString(Convert.ToDateTime(property.Value).ToUniversalTime(), XmlDateTimeSerializationMode.Utc);
                case EntityPropertyType.Double:
                    return XmlConvert.ToString(Convert.ToDouble(property.Value));
                case EntityPropertyType.Guid:
                    return XmlConvert.ToString((Guid)property.Value);
                case EntityPropertyType.Int32:
                    return XmlConvert.ToString(Convert.ToInt32(property.Value));
                case EntityPropertyType.Int64:
                    return XmlConvert.ToString(Convert.ToInt64(property.Value));
                default:
                    return Convert.ToString(property.Value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// A CSV cell: binary as 0x hex (the form the entity editor reads), dates round-trip,
        /// numbers invariant.
        /// </summary>
        private static string FormatValue(TableEntityProperty property)
        {
            if (property.Value == null)
            {
                return string.Empty;
            }
            switch (property.Type)
            {
                case EntityPropertyType.Binary:
                    return Helpers.EntityPropertyHelper.ByteBufferToString((byte[])property.Value);
                case EntityPropertyType.DateTime:
                    return Convert.ToDateTime(property.Value).ToUniversalTime().ToString("O", CultureInfo.InvariantCulture);
                default:
                    return FormatXmlValue(property);
            }
        }

        /// <summary>
        /// Quotes a value that holds the separator, a quote or a line break, doubling its quotes.
        /// </summary>
        private static string Quote(string value, string separator)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (value.Contains(separator) || value.IndexOfAny(new[] { '"', '\r', '\n' }) >= 0 || value.Trim() != value)
            {
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            }
            return value;
        }
    }
}
