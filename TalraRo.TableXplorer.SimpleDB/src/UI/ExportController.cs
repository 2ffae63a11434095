/*
 * Exports the items of one table to a file, either as XML or as a separator-delimited text file.
 * The work runs through an hourglass dialog that reports progress and honours cancellation. CSV
 * export is built on XML export: all items are first written to a temporary XML file, which also
 * collects every attribute name. That file is then read back item by item to write rows under a
 * header listing those names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.SimpleDB.Infrastructure;
using TalraRo.TableXplorer.SimpleDB.Helpers;
using TalraRo.TableXplorer.SimpleDB.Properties;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
    class ExportController
    {
        public ExportModel Model { get; private set; }

        public ExportController(IStorageAccount account, string table)
        {
            this.Model = new ExportModel(account, table);
        }

        /// <summary>
        /// Returns false only when the export aborts with an error. Declining to overwrite an
        /// existing file, a successful run and any other dialog result all return true.
        /// </summary>
        public bool PerformExport(IWin32Window owner,
            string filter, string exportPath, bool asXml, string separator)
        {
            bool shouldTryAgain = true;
            if (File.Exists(exportPath))
                shouldTryAgain = TaskDialogMessageBox.Show(owner, string.Format(Resources.ReallyOverwriteFile,
                    exportPath), Resources.TableXplorer, MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning) == DialogResult.Yes;
            if (!shouldTryAgain)
                return true;

            IStorageAccount account = this.Model.Account;
            string tableName = this.Model.Table;

            var form = new HourGlassForm()
            {
                Text = string.Format("{0}:{1}", account, tableName),
            };
            // On any failure, including cancellation, the partly written file is deleted. Errors
            // from the delete are swallowed so that the original exception is rethrown.
            form.WorkCallback = (token, callback) => {
                try
                {
                    object result;
                    if (asXml)
                    {
                        string[] attributes;
                        // The collected attribute names are discarded here, because only CSV needs
                        // them for its header.
                        result = WriteXmlData(account, tableName, filter, exportPath, token, callback, out attributes);
                    }
                    else
                        result = WriteCsvData(account, tableName, filter, separator, exportPath, token, callback);
                    // Checking after the last write means a late cancel still goes through the
                    // catch and removes the output file.
                    token.ThrowIfCancellationRequested();
                    callback(100, Resources.Finishing);
                    return result;
                }
                catch (Exception)
                {
                    try
                    {
                        File.Delete(exportPath);
                    }
                    catch { }
                    throw;
                }
            };
            // Abort carries the worker's exception and OK carries the item count that the worker
            // returned as its result.
            DialogResult rs = form.RunModal(owner);
            form.Dispose();
            switch (rs)
            {
                case DialogResult.Abort:
                    TaskDialogMessageBox.Show(owner,
                        string.Format(Resources.ExportAborted, ExceptionHelper.GetExceptionMessage(form.Error)),
                        Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                case DialogResult.OK:
                    TaskDialogMessageBox.Show(owner,
                        string.Format(Resources.ExportSuccess, form.Result),
                        Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;
            }
            return true;
        }

        /// <summary>
        /// The XML pass has to come first because the CSV header needs the full set of columns
        /// before the first row is written. The temporary file is removed in the finally block
        /// whether or not the export succeeds.
        /// </summary>
        internal static long WriteCsvData(IStorageAccount account, string tableName, string query,
            string separator, string exportPath, CancellationToken token, Action<int, string> callback)
        {
            string xmlPath = Path.GetTempFileName();
            try
            {
                string[] columns;
                WriteXmlData(account, tableName, query, xmlPath, token, callback, out columns);
                token.ThrowIfCancellationRequested();

                using (var fileStream = new FileStream(exportPath, FileMode.Create, FileAccess.Write, FileShare.Read))
                using (var readerStream = new FileStream(xmlPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var reader = XmlReader.Create(readerStream, new XmlReaderSettings()
                    {
                        IgnoreComments = true,
                        IgnoreProcessingInstructions = true,
                        IgnoreWhitespace = true,
                        ValidationType = System.Xml.ValidationType.None,
                    });

                    long count = 0;
                    // Encoding.Unicode writes UTF-16 little-endian with a byte order mark.
                    using (var writer = new StreamWriter(fileStream, Encoding.Unicode))
                    {
                        // Header
                        writer.WriteLine("SEP={0}", separator);
                        // The header row is "Name" followed by the attribute names in first-seen
                        // order, for example Name;Color;Size with ";" as separator.
                        writer.WriteLine(string.Join(separator, new[] { "Name" }.Concat(columns).ToArray()));

                        string buffer;
                        // ReadOuterXml leaves the reader on the node after the item, which may
                        // already be the next Item element. The first test handles that case,
                        // because ReadToFollowing would skip past it.
                        while ((reader.NodeType == XmlNodeType.Element && string.CompareOrdinal("Item", reader.LocalName) == 0)
                            || reader.ReadToFollowing("Item"))
                        {
                            buffer = reader.ReadOuterXml();
                            TableEntity entity = ImportController.ReadEntity(buffer);
                            // Items that ReadEntity cannot turn into an entity are skipped and not
                            // counted.
                            if (entity != null)
                            {
                                WriteCsvEntry(writer, entity, separator, columns);
                                ++count;
                                // Cancellation is checked on every item below 100, on every tenth
                                // below 1000, and then on every hundredth. For example, items 57,
                                // 250 and 1100 are checked, while items 255 and 1050 are not.
                                if (count < 100 || (count < 1000 && count % 10 == 0) || (count % 100 == 0))
                                    token.ThrowIfCancellationRequested();
                            }
                        }
                    }
                    reader.Close();
                    return count;
                }
            }
            finally
            {
                FileHelper.Delete(xmlPath);
            }
        }
        /// <summary>
        /// Items are fetched page by page until no next-page key comes back. Each attribute name is
        /// recorded in first-seen order and returned through attributes, which stays null until the
        /// whole table has been written.
        /// </summary>
        internal static long WriteXmlData(IStorageAccount account, string tableName, string query,
            string exportPath, CancellationToken token, Action<int, string> callback,
            out string[] attributes)
        {
            attributes = null;

            // The OrderedDictionary is used only as an ordered set of names compared by current
            // culture. Re-adding a name keeps its first position.
            OrderedDictionary attrDict = new OrderedDictionary(StringComparer.CurrentCulture);
            using (var fileStream = new FileStream(exportPath, FileMode.Create, FileAccess.Write, FileShare.Read))
            using (var xmlWriter = XmlWriter.Create(fileStream, new System.Xml.XmlWriterSettings()
            {
                Encoding = Encoding.UTF8,
                Indent = true,
                NewLineHandling = NewLineHandling.Entitize,
                IndentChars = "\t",
            }))
            {
                callback(0, Resources.ExportingData);
                // The declaration is written with standalone set to yes.
                xmlWriter.WriteStartDocument(true);
                xmlWriter.WriteStartElement("Items");

                TableContext context = new TableContext(account);
                long count = 0;
                string nextPageKey = null;
                do
                {
                    foreach (TableEntity entity in context.GetEntities(tableName, query, null, null, ref nextPageKey))
                    {
                        WriteXmlEntry(xmlWriter, entity, attrDict);
                        ++count;
                        if (count < 100 || (count < 1000 && count % 10 == 0) || (count % 100 == 0))
                        {
                            token.ThrowIfCancellationRequested();
                            // Progress stays at 0 percent while rows stream in, because the total
                            // is unknown; only the message carries the count.
                            callback(0, string.Format(Resources.ExportingDataRows, count));
                        }
                    }
                } while (nextPageKey != null);

                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndDocument();
                xmlWriter.Close();
                attributes = attrDict.Keys.Cast<string>().ToArray();
                return count;
            }
        }

        /// <summary>
        /// Only values that contain the separator are quoted, and embedded quotes are doubled. With
        /// "," as separator, a,"b" becomes "a,""b""". Other values are written unchanged.
        /// </summary>
        private static string Quote(string value, string separator)
        {
            if (value.IndexOf(separator, StringComparison.Ordinal) >= 0)
            {
                return @"""" + value.Replace(@"""", @"""""") + @"""";
            }
            return value;
        }

        /// <summary>
        /// A separator is written before every column, so each row has one field per column after
        /// the name, even when the item lacks that attribute. Missing, null and empty values leave
        /// the cell empty.
        /// </summary>
        private static void WriteCsvEntry(TextWriter writer,
            TableEntity entity, string separator, string[] columns)
        {
            writer.Write(Quote(entity.ItemName, separator));
            // Only the first value of a multi-valued attribute is written to its column.
            Dictionary<string, TableEntityProperty> dict = entity.Properties.GroupBy(x => x.Name, StringComparer.CurrentCulture).ToDictionary(g => g.Key, g => g.First(), StringComparer.CurrentCulture);

            TableEntityProperty prop;
            foreach (string column in columns)
            {
                writer.Write(separator);
                if (dict.TryGetValue(column, out prop))
                {
                    string value = prop.Value;
                    if (!string.IsNullOrEmpty(value))
                        writer.Write(Quote(value, separator));
                }
            }
            writer.WriteLine();
        }

        private static void WriteXmlEntry(XmlWriter xmlWriter, TableEntity entity,
            IDictionary attributes = null)
        {
            xmlWriter.WriteStartElement("Item");
            xmlWriter.WriteElementString("Name", entity.ItemName);
            foreach (TableEntityProperty prop in entity.Properties)
            {
                // Setting the key to null only registers the name; the values in the dictionary
                // are never used.
                if (attributes != null)
                    attributes[prop.Name] = null;
                // Attribute names are encoded because they need not be valid XML element names.
                // The dictionary above keeps the raw, unencoded name.
                xmlWriter.WriteElementString(XmlConvert.EncodeLocalName(prop.Name), prop.Value);
            }
            xmlWriter.WriteEndElement();
        }
    }
}
