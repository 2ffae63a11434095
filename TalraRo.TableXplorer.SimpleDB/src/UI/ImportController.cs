using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using CsvHelper;
using CsvHelper.Configuration;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.SimpleDB.Helpers;
using TalraRo.TableXplorer.SimpleDB.Infrastructure;
using TalraRo.TableXplorer.SimpleDB.Properties;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
    /// <summary>
    /// Reads items from a delimited file (an optional SEP= line, then a header row whose first
    /// column is the item name) or from an XML file in the export's form (Items/Item with Name and
    /// one element per attribute value), and puts them into a domain.
    /// </summary>
    internal class ImportController
    {
        private const int PreviewCount = 100;
        // The service takes at most 25 items per batch call.
        private const int BatchSize = 25;

        public ImportController(IStorageAccount account, string table)
        {
            Model = new ImportModel(account, table);
        }

        public ImportModel Model { get; private set; }

        /// <summary>
        /// Reads one Item element; null when it has no name.
        /// </summary>
        public static TableEntity ReadEntity(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            var element = XElement.Parse(xml);
            var name = element.Element("Name");
            var entity = new TableEntity((string)name);
            foreach (var attribute in element.Elements().Where(x => x != name))
            {
                entity.Properties.Add(new TableEntityProperty { Name = XmlConvert.DecodeName(attribute.Name.LocalName), Value = attribute.Value });
            }
            return string.IsNullOrEmpty(entity.ItemName) ? null : entity;
        }

        private static IEnumerable<TableEntity> ReadEntities(string path, bool asXml, string separator)
        {
            if (asXml)
            {
                using (var reader = XmlReader.Create(path, new XmlReaderSettings { IgnoreComments = true, IgnoreProcessingInstructions = true, IgnoreWhitespace = true }))
                {
                    while ((reader.NodeType == XmlNodeType.Element && reader.LocalName == "Item") || reader.ReadToFollowing("Item"))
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

            using (var textReader = new StreamReader(path, true))
            {
                // Excel's "SEP=x" first line names the separator; it overrides the chosen one.
                if (textReader.Peek() == 'S' || textReader.Peek() == 's')
                {
                    var first = textReader.ReadLine();
                    if (first.StartsWith("SEP=", StringComparison.OrdinalIgnoreCase) && first.Length > 4)
                    {
                        separator = first.Substring(4);
                    }
                    else
                    {
                        textReader.DiscardBufferedData();
                        textReader.BaseStream.Position = 0;
                    }
                }
                var configuration = new CsvConfiguration(CultureInfo.InvariantCulture)
                {
                    Delimiter = string.IsNullOrEmpty(separator) ? "," : separator,
                    HasHeaderRecord = true,
                    MissingFieldFound = null,
                    BadDataFound = null,
                    DetectColumnCountChanges = false
                };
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
                        var entity = new TableEntity(record.Length > 0 ? record[0] : null);
                        for (int i = 1; i < headers.Length && i < record.Length; i++)
                        {
                            if (!string.IsNullOrEmpty(headers[i]) && !string.IsNullOrEmpty(record[i]))
                            {
                                entity.Properties.Add(new TableEntityProperty { Name = headers[i], Value = record[i] });
                            }
                        }
                        yield return entity;
                    }
                }
            }
        }

        /// <summary>
        /// The first items of the file, for the preview.
        /// </summary>
        public List<TableEntity> ReadPreviewData(string path, bool asXml, string separator, CancellationToken token, Action<int, string> callback)
        {
            var entities = new List<TableEntity>();
            foreach (var entity in ReadEntities(path, asXml, separator).Take(PreviewCount))
            {
                token.ThrowIfCancellationRequested();
                entities.Add(entity);
                callback(entities.Count * 100 / PreviewCount, string.Format(Resources.ReadingDataRows, entities.Count));
            }
            return entities;
        }

        /// <summary>
        /// Puts the file's items in batches; a failed batch is logged and the import goes on. The
        /// result counts the items put.
        /// </summary>
        public long ReadAndImportData(IStorageAccount account, string table, string path, bool asXml, string separator,
            bool clearExistingData, bool useMultipleThreads, CancellationToken token, Action<int, string> progressCallback, Action<string> logCallback)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException(Resources.SpecifiedFileDoesNotExist, path);
            }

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
                var batches = pending.Select((e, i) => new { e, i }).GroupBy(x => x.i / BatchSize, x => x.e).Select(g => g.ToList()).ToList();
                Parallel.ForEach(batches, options, batch =>
                {
                    try
                    {
                        new TableContext(account).InsertBatch(table, batch);
                        Interlocked.Add(ref imported, batch.Count);
                    }
                    catch (Exception exc)
                    {
                        foreach (var entity in batch)
                        {
                            logCallback(string.Format(Error.FailedToImportRow, entity.ItemName));
                        }
                        logCallback(ExceptionHelper.GetExceptionMessage(exc));
                    }
                });
                pending.Clear();
            };

            foreach (var entity in ReadEntities(path, asXml, separator))
            {
                token.ThrowIfCancellationRequested();
                read++;
                if (string.IsNullOrEmpty(entity.ItemName) || entity.Properties.Count == 0)
                {
                    logCallback(string.Format(Error.FailedToImportRow, "#" + read));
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
            string nextToken = null;
            long deleted = 0;
            var names = new List<TableEntity>();
            // All names are read before deleting, so the paging runs over an unchanged domain.
            do
            {
                token.ThrowIfCancellationRequested();
                names.AddRange(context.GetEntities(table, null, new[] { "itemName()" }, null, ref nextToken));
            }
            while (nextToken != null);
            foreach (var batch in names.Select((e, i) => new { e, i }).GroupBy(x => x.i / BatchSize, x => x.e))
            {
                token.ThrowIfCancellationRequested();
                context.DeleteBatch(table, batch);
                deleted += batch.Count();
                progressCallback(-1, string.Format(Resources.DeletingExistingDataRows, deleted));
            }
        }
    }
}
