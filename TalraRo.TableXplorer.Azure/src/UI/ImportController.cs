using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.XPath;
using CsvHelper;
using CsvHelper.Configuration;
using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure.UI
{
    /// <summary>
    /// Reads entities from a CSV file (a header row naming PartitionKey, RowKey and the properties)
    /// or from an XML file in the table service's Atom feed form, and inserts them into a table.
    /// </summary>
    internal class ImportController
    {
        private const int PreviewCount = 100;
        private const int BatchSize = 100;

        public ImportController(IStorageAccount account, string table)
        {
            Model = new ImportModel(account, table);
        }

        public ImportModel Model { get; private set; }

        /// <summary>
        /// Reads one Atom entry; null when it lacks a partition or row key. Timestamp is not
        /// imported, and a null-marked property is left out.
        /// </summary>
        public static TableEntity ReadEntity(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }

            XPathNavigator nav;
            using (var reader = new StringReader(xml))
            {
                nav = new XPathDocument(reader).CreateNavigator();
            }
            var nsmgr = new XmlNamespaceManager(nav.NameTable);
            nsmgr.AddNamespace("atom", ExportController.AtomNamespace);
            nsmgr.AddNamespace("m", ExportController.DataServicesMetadataNamespace);

            var entity = new TableEntity();
            foreach (XPathNavigator prop in nav.Select("//atom:content/m:properties/*", nsmgr))
            {
                string name = prop.LocalName;
                string value = prop.Value;
                if (string.Equals(prop.GetAttribute("null", ExportController.DataServicesMetadataNamespace), "true", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                var type = EntityPropertyType.String;
                string edmType = prop.GetAttribute("type", ExportController.DataServicesMetadataNamespace);
                if (!string.IsNullOrEmpty(edmType) && edmType.StartsWith("Edm.", StringComparison.OrdinalIgnoreCase))
                {
                    Enum.TryParse(edmType.Substring(4), true, out type);
                }

                if (string.Equals(name, "PartitionKey", StringComparison.OrdinalIgnoreCase))
                {
                    entity.PartitionKey = value;
                }
                else if (string.Equals(name, "RowKey", StringComparison.OrdinalIgnoreCase))
                {
                    entity.RowKey = value;
                }
                else if (!string.Equals(name, "Timestamp", StringComparison.OrdinalIgnoreCase))
                {
                    if (type != EntityPropertyType.String && string.IsNullOrEmpty(value))
                    {
                        continue;
                    }
                    entity.AddProperty(new TableEntityProperty(name) { Type = type, Value = ParseXmlValue(type, value) });
                }
            }

            return !string.IsNullOrEmpty(entity.PartitionKey) && !string.IsNullOrEmpty(entity.RowKey) ? entity : null;
        }

        private static object ParseXmlValue(EntityPropertyType type, string value)
        {
            switch (type)
            {
                case EntityPropertyType.Binary: return Convert.FromBase64String(value);
                case EntityPropertyType.Boolean: return XmlConvert.ToBoolean(value);
                case EntityPropertyType.DateTime: return XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Utc);
                case EntityPropertyType.Double: return XmlConvert.ToDouble(value);
                case EntityPropertyType.Guid: return XmlConvert.ToGuid(value);
                case EntityPropertyType.Int32: return XmlConvert.ToInt32(value);
                case EntityPropertyType.Int64: return XmlConvert.ToInt64(value);
                default: return value;
            }
        }

        /// <summary>
        /// Yields the file's entities one by one; CSV cells become string properties.
        /// </summary>
        private static IEnumerable<TableEntity> ReadEntities(string path, bool asXml, string separator)
        {
            if (asXml)
            {
                using (var reader = XmlReader.Create(path, new XmlReaderSettings { IgnoreComments = true, IgnoreProcessingInstructions = true, IgnoreWhitespace = true }))
                {
                    while ((reader.NodeType == XmlNodeType.Element && reader.LocalName == "entry" && reader.NamespaceURI == ExportController.AtomNamespace)
                        || reader.ReadToFollowing("entry", ExportController.AtomNamespace))
                    {
                        var entity = ReadEntity(reader.ReadOuterXml());
                        if (entity != null)
                        {
                            yield return entity;
                        }
                    }
                }
                yield break;
            }

            var configuration = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                Delimiter = string.IsNullOrEmpty(separator) ? "," : separator,
                HasHeaderRecord = true,
                MissingFieldFound = null,
                BadDataFound = null,
                DetectColumnCountChanges = false
            };
            using (var textReader = new StreamReader(path, true))
            using (var csv = new CsvReader(textReader, configuration))
            {
                if (!csv.Read())
                {
                    yield break;
                }
                csv.ReadHeader();
                string[] headers = csv.HeaderRecord;
                while (csv.Read())
                {
                    string[] record = csv.Parser.Record;
                    var entity = new TableEntity();
                    for (int i = 0; i < headers.Length && i < record.Length; i++)
                    {
                        string name = headers[i];
                        if (string.Equals(name, "PartitionKey", StringComparison.OrdinalIgnoreCase))
                        {
                            entity.PartitionKey = record[i];
                        }
                        else if (string.Equals(name, "RowKey", StringComparison.OrdinalIgnoreCase))
                        {
                            entity.RowKey = record[i];
                        }
                        else if (!string.Equals(name, "Timestamp", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(record[i]))
                        {
                            entity.AddProperty(new TableEntityProperty(name) { Type = EntityPropertyType.String, Value = record[i] });
                        }
                    }
                    yield return entity;
                }
            }
        }

        /// <summary>
        /// The first entities of the file, for the preview.
        /// </summary>
        public List<TableEntity> ReadPreviewData(string path, bool asXml, string separator)
        {
            return ReadEntities(path, asXml, separator).Take(PreviewCount).ToList();
        }

        /// <summary>
        /// Imports the file in batches of one partition key (insert or merge). A failed batch is
        /// logged and the import goes on; the result counts the entities inserted.
        /// </summary>
        public long ReadAndImportData(IStorageAccount account, string table, string path, bool asXml, string separator,
            bool clearExistingData, bool useMultipleThreads, CancellationToken token, Action<int, string> progressCallback, Action<string> logCallback)
        {
            if (clearExistingData)
            {
                progressCallback(0, Resources.DeletingExistingData);
                DeleteExistingData(account, table, token, progressCallback);
            }

            progressCallback(0, Resources.ImportingData);
            long read = 0;
            long imported = 0;
            var pending = new List<TableEntity>();
            var options = new ParallelOptions { MaxDegreeOfParallelism = useMultipleThreads ? Environment.ProcessorCount : 1, CancellationToken = token };

            Action flush = () =>
            {
                var batches = pending.GroupBy(x => x.PartitionKey, StringComparer.Ordinal)
                    .SelectMany(g => g.Select((e, i) => new { e, i }).GroupBy(x => x.i / BatchSize, x => x.e))
                    .Select(g => g.ToList())
                    .ToList();
                Parallel.ForEach(batches, options, batch =>
                {
                    try
                    {
                        new TableContext(account).InsertBatch(table, batch);
                        Interlocked.Add(ref imported, batch.Count);
                    }
                    catch (Exception exc)
                    {
                        logCallback(string.Format(CultureInfo.CurrentCulture, "{0} ({1}, {2} entities): {3}",
                            batch[0].PartitionKey, batch[0].RowKey, batch.Count, exc.GetExceptionMessage()));
                    }
                });
                pending.Clear();
            };

            foreach (var entity in ReadEntities(path, asXml, separator))
            {
                token.ThrowIfCancellationRequested();
                read++;
                if (entity.PartitionKey == null || entity.RowKey == null)
                {
                    logCallback(string.Format(CultureInfo.CurrentCulture, "#{0}: PartitionKey or RowKey missing", read));
                    continue;
                }
                pending.Add(entity);
                if (pending.Count >= BatchSize * 10)
                {
                    flush();
                    progressCallback(-1, string.Format(Resources.ImportingDataRows, imported));
                }
            }
            flush();
            progressCallback(100, Resources.Finishing);
            return imported;
        }

        internal static void DeleteExistingData(IStorageAccount account, string table, CancellationToken token, Action<int, string> progressCallback)
        {
            var context = new TableContext(account);
            string nextPartitionKey = null, nextRowKey = null;
            long deleted = 0;
            do
            {
                token.ThrowIfCancellationRequested();
                var entities = context.GetEntities(table, null, new[] { "PartitionKey", "RowKey" }, 1000, ref nextPartitionKey, ref nextRowKey);
                foreach (var batch in entities.GroupBy(x => x.PartitionKey, StringComparer.Ordinal)
                    .SelectMany(g => g.Select((e, i) => new { e, i }).GroupBy(x => x.i / BatchSize, x => x.e)))
                {
                    context.DeleteBatch(table, batch);
                }
                deleted += entities.Count;
                progressCallback(-1, string.Format(Resources.DeletingExistingDataRows, deleted));
            }
            while (nextPartitionKey != null || nextRowKey != null);
        }
    }
}
