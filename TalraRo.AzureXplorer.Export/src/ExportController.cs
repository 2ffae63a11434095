/*
 * Exports one storage table to a file, either as an Atom/OData-style XML feed or as delimited
 * text. ShowDialog keeps reopening ExportForm until the user cancels or PerformExport reports that
 * no retry is needed. PerformExport runs WriteData inside an HourGlassForm work callback and then
 * reports the outcome. WriteData pages through the matching entities with continuation keys and
 * hands each one to WriteXmlFeedEntry or WriteCsvFeedEntry. All of these read path, format,
 * separator and filter from the shared ExportModel, which must be filled in before PerformExport
 * runs.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using VSXtra.Shell;

using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Common.UI;
using TalraRo.AzureXplorer.Services.TableService;

namespace TalraRo.AzureXplorer.Export
{
    /// <summary>
    /// Owns the ExportModel for one export and drives the settings form, the overwrite prompt, the
    /// background write and the result messages.
    /// </summary>
    internal class ExportController
    {
        /// <summary>
        /// These prefixes are bound to the data services namespaces on the feed element. Entry
        /// elements pass the prefixes with a null namespace, so the writer resolves them from the
        /// declarations in scope.
        /// </summary>
        private const string DataServicesPrefix = "d";
        private const string DataServicesMetadataPrefix = "m";
        private const string AtomNamespace = "http://www.w3.org/2005/Atom";
        private const string DataServicesMetadataNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
        private const string DataServicesNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices";
        private const string DataServicesSchemeNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme";

        /// <summary>
        /// Shared with ExportForm, which fills it through data binding and button handlers;
        /// WriteData reads it.
        /// </summary>
        public ExportModel Model { get; private set; }

        /// <summary>
        /// tables feeds the form's table list and table is the one preselected in it.
        /// </summary>
        public ExportController(IStorageAccount account, string[] tables, string table)
        {
            Model = new ExportModel(account, tables, table);
        }

        /// <summary>
        /// One form instance is reused across retries, so the user's entries survive when an export
        /// aborts and the dialog reappears.
        /// </summary>
        public void ShowDialog()
        {
            bool export = false;

            using (ExportForm form = new ExportForm(this))
            {
                do
                {
                    // Cancel ends the loop at once. OK runs PerformExport, and only a false
                    // result, which means an aborted export, shows the form again.
                    export = form.ShowDialog() == DialogResult.OK;
                } while (export && !PerformExport());
            }
        }

        /// <summary>
        /// Returns false only when the export failed with an error, which tells ShowDialog to
        /// reopen the form. Declining the overwrite prompt, finishing, or cancelling the export all
        /// return true.
        /// </summary>
        public bool PerformExport()
        {
            if (File.Exists(Model.ExportPath))
            {
                // Any answer other than Yes ends without writing. Returning true here closes the
                // dialog rather than showing it again.
                if (VsMessageBox.Show(
                    Properties.Resources.SureToOverwrite,
                    null,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1) != DialogResult.Yes)
                {
                    return true;
                }
            }

            VsUIShell.SetWaitCursor();

            using (HourGlassForm form = new HourGlassForm())
            {
                // The progress title is "account:table", e.g. "myaccount:Orders", formatted with
                // the invariant culture.
                form.Text = string.Format(CultureInfo.InvariantCulture, "{0}:{1}", Model.Account.AccountName, Model.Table);
                // Runs on the BackgroundWorker passed in. The row count is stored in e.Result, and
                // a user cancellation is flagged through e.Cancel.
                form.WorkCallback = (worker, e) =>
                {
                    try
                    {
                        bool cancel;
                        e.Result = WriteData(worker, out cancel);
                        if (cancel)
                        {
                            e.Cancel = true;
                        }
                    }
                    catch(Exception)
                    {
                        // On any failure the partly written file is deleted first. If the delete
                        // itself fails, that error is swallowed so the original exception is the
                        // one rethrown.
                        try
                        {
                            File.Delete(Model.ExportPath);
                        }
                        catch
                        {}
                        throw;
                    }
                };

                // An Abort result shows the error message and returns false so the settings form
                // reappears. Any other result besides OK, such as a cancellation, falls through to
                // return true without a message.
                switch (form.RunModal(false))
                {
                case DialogResult.Abort:
                    VsMessageBox.Show(string.Format(Properties.Resources.Aborted, form.Error.Message),
                        null,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Stop);
                    return false;

                case DialogResult.OK:
                    VsMessageBox.Show(string.Format(Properties.Resources.Success, form.Result),
                        null,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Writes every entity matching Model.FilterExpression to Model.ExportPath and returns how
        /// many were written, or -1 with cancel set when the worker is asked to stop.
        /// FileMode.Create truncates an existing file, and FileShare.Read lets other readers open
        /// it while it is being written.
        /// </summary>
        private long WriteData(BackgroundWorker worker, out bool cancel)
        {
            cancel = false;

            using (FileStream fs = new FileStream(Model.ExportPath, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                // Exactly one of the two writers is created, chosen by Model.AsXml. The other
                // stays null, and every later use is guarded by the same flag or a null check.
                StreamWriter writer = Model.AsXml ? null : new StreamWriter(fs, Encoding.UTF8);
                // Entitize writes line breaks inside values as character references, so multi-line
                // property text keeps its exact line breaks when the file is parsed again.
                XmlWriter xmlWriter = Model.AsXml ? XmlWriter.Create(fs, new XmlWriterSettings
                {
                    Encoding = Encoding.UTF8,
                    Indent = true,
                    NewLineHandling = NewLineHandling.Entitize,
                    IndentChars = "\t"
                }) : null;

                // The percentage stays 0 while rows are written because the total row count is not
                // known in advance.
                worker.ReportProgress(0, Properties.Resources.ExportingData);

                if (Model.AsXml)
                {
                    // Writes the declaration with standalone="yes", then opens the feed element in
                    // the Atom namespace. That namespace becomes the default for the unprefixed
                    // elements written after it.
                    xmlWriter.WriteStartDocument(true);
                    xmlWriter.WriteStartElement("feed", AtomNamespace);
                    // xml:base carries the table service root, so the relative href values written
                    // later resolve against it.
                    xmlWriter.WriteAttributeString("xml", "base", null, Model.ServiceBaseUri.ToString());
                    xmlWriter.WriteAttributeString("xmlns", DataServicesPrefix, null, DataServicesNamespace);
                    xmlWriter.WriteAttributeString("xmlns", DataServicesMetadataPrefix, null, DataServicesMetadataNamespace);

                    xmlWriter.WriteStartElement("title");
                    xmlWriter.WriteAttributeString("type", "text");
                    xmlWriter.WriteValue(Model.Table);
                    xmlWriter.WriteEndElement();

                    xmlWriter.WriteStartElement("id");
                    xmlWriter.WriteValue(String.Join("/", Model.ServiceBaseUri.ToString().TrimEnd('/'), Model.Table));
                    xmlWriter.WriteEndElement();

                    xmlWriter.WriteStartElement("updated");
                    xmlWriter.WriteEndElement();

                    xmlWriter.WriteStartElement("link");
                    xmlWriter.WriteAttributeString("rel", "self");
                    xmlWriter.WriteAttributeString("title", Model.Table);
                    xmlWriter.WriteAttributeString("href", Model.Table);
                    xmlWriter.WriteEndElement();
                }

                TableStorageDataServiceContext service = new TableStorageDataServiceContext(Model.Account);

                // names is set once, from the first entity, and only when writing CSV. Both
                // continuation keys start null, which requests the first page.
                long count = 0;
                string[] names = null;
                string nextPartitionKey = null, nextRowKey = null;

                do
                {
                    // Each call returns one page and updates the two keys by ref to point at the
                    // next page. The loop ends when both come back null.
                    foreach (TableEntity entity in service.GetEntities<TableEntity>(Model.Table, Model.FilterExpression, ref nextPartitionKey, ref nextRowKey))
                    {
                        // Columns come from the first entity only. Later entities get empty fields
                        // for columns they lack, and their extra properties are left out. If no
                        // entity matches, no header line is written at all.
                        if (names == null && !Model.AsXml)
                        {
                            names = entity.Properties.Select(it => it.Name).ToArray();

                            // first record, write out property names
                            writer.Write(string.Join(Model.Separator, new[] { "PartitionKey", "RowKey", "Timestamp" }.Concat(names)));
                            writer.WriteLine();
                        }

                        if (Model.AsXml)
                        {
                            WriteXmlFeedEntry(xmlWriter, entity);
                        }
                        else
                        {
                            WriteCsvFeedEntry(writer, entity, names);
                        }

                        count++;

                        // Throttles progress and cancel checks: every row below 100, every 10th
                        // below 1000, then every 100th. For example, 57 and 150 report, 155 does
                        // not, 1100 does and 1150 does not. Cancellation is only noticed at these
                        // points.
                        if ((count < 100) || (count < 1000 && (count % 10 == 0)) || (count % 100 == 0))
                        {
                            if (worker.CancellationPending)
                            {
                                cancel = true;
                                // Returning from inside the using block still disposes the
                                // FileStream.
                                return -1;
                            }

                            worker.ReportProgress(0, string.Format(Properties.Resources.ExportingDataRows, count));
                        }
                    }
                }
                while (nextPartitionKey != null || nextRowKey != null);

                // Closes the feed element and ends the document.
                if (Model.AsXml)
                {
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndDocument();
                }

                // Progress reaches 100 only after all rows and closing tags have been written.
                worker.ReportProgress(100, Properties.Resources.Finishing);

                // Closing either writer flushes its buffer into the FileStream before the using
                // block disposes it.
                if (writer != null)
                {
                    writer.Close();
                }

                if (xmlWriter != null)
                {
                    xmlWriter.Close();
                }

                return count;
            }
        }

        /// <summary>
        /// Wraps a value in double quotes and doubles any embedded ones, e.g. ab"c becomes "ab""c".
        /// This keeps separators and quotes inside keys or strings within one field.
        /// </summary>
        static string Quote(string value)
        {
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Writes one CSV line: the quoted keys, the timestamp in round-trip "O" form, then one
        /// field per header column in header order, each preceded by the separator. A missing or
        /// null property leaves its field empty.
        /// </summary>
        private void WriteCsvFeedEntry(TextWriter writer, TableEntity entity, string[] columns)
        {
            writer.Write(string.Join(Model.Separator, new[]
                {
                    Quote(entity.PartitionKey),
                    Quote(entity.RowKey),
                    entity.Timestamp.ToString("O", CultureInfo.InvariantCulture),
                }));

            // Indexed by name so each column is found directly. ToDictionary throws if two
            // properties share a name.
            var properties = entity.Properties.ToDictionary(it => it.Name, it => it, StringComparer.CurrentCulture);

            foreach (var column in columns)
            {
                writer.Write(Model.Separator);

                TableEntityProperty property;
                if (properties.TryGetValue(column, out property) && (property.Value != null))
                {
                    // A property type not listed below writes nothing, which leaves an empty
                    // field.
                    switch (property.Type)
                    {
                    // Null or empty strings both become an empty field. Here, continue moves to
                    // the next column just as break would.
                    case EntityPropertyType.String:
                        string str = (string)property.Value;
                        if (string.IsNullOrEmpty(str))
                        {
                            continue;
                        }
                        writer.Write(Quote(str));
                        continue;

                    // Bytes are written as 0x followed by two lowercase hex digits each, e.g. {10,
                    // 255} gives 0x0aff. An empty array gives just 0x.
                    case EntityPropertyType.Binary:
                        byte[] binary = (byte[])property.Value;
                        writer.Write("0x");
                        for (int i = 0; i < binary.Length; i++)
                        {
                            writer.Write(binary[i].ToString("x2", CultureInfo.InvariantCulture));
                        }
                        break;

                    case EntityPropertyType.Boolean:
                        bool b = Convert.ToBoolean(property.Value);
                        writer.Write(b ? "true" : "false");
                        break;

                    case EntityPropertyType.DateTime:
                        DateTime dt = Convert.ToDateTime(property.Value);
                        writer.Write(dt.ToString("O", CultureInfo.InvariantCulture));
                        break;

                    // The invariant culture keeps numbers independent of the user's locale, e.g.
                    // 1.5 is never written as 1,5, which would clash with a comma separator.
                    case EntityPropertyType.Double:
                        double db = Convert.ToDouble(property.Value);
                        writer.Write(db.ToString(CultureInfo.InvariantCulture));
                        break;

                    case EntityPropertyType.Guid:
                        Guid guid = (Guid)property.Value;
                        // "B" writes the GUID inside braces.
                        writer.Write(guid.ToString("B"));
                        break;

                    // Both integer widths go through long, which holds every Int32 value.
                    case EntityPropertyType.Int32:
                    case EntityPropertyType.Int64:
                        long lng = Convert.ToInt64(property.Value);
                        writer.Write(lng.ToString(CultureInfo.InvariantCulture));
                        break;
                    }

                }
            }

            writer.WriteLine();
        }

        /// <summary>
        /// Writes one Atom entry whose content holds the entity as m:properties with d: child
        /// elements. The title, updated and author name elements are left empty.
        /// </summary>
        private void WriteXmlFeedEntry(XmlWriter xmlWriter, TableEntity entity)
        {
            xmlWriter.WriteStartElement("entry");

            xmlWriter.WriteStartElement("title");
            xmlWriter.WriteAttributeString("type", "text");
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("updated");
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("id");
            // Single quotes in the keys are doubled, e.g. a'b becomes 'a''b', so the key literal
            // stays well formed. The same relative key path is used as the edit link's href.
            xmlWriter.WriteValue(String.Join("/", Model.ServiceBaseUri.ToString().TrimEnd('/'), string.Format("{0}(PartitionKey='{1}',RowKey='{2}')", Model.Table, entity.PartitionKey.Replace("'", "''"), entity.RowKey.Replace("'", "''"))));
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("author");
            xmlWriter.WriteStartElement("name");
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("link");
            xmlWriter.WriteAttributeString("rel", "edit");
            xmlWriter.WriteAttributeString("title", Model.Table);
            xmlWriter.WriteAttributeString("href", string.Format("{0}(PartitionKey='{1}',RowKey='{2}')", Model.Table, entity.PartitionKey.Replace("'", "''"), entity.RowKey.Replace("'", "''")));
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("content");
            xmlWriter.WriteAttributeString("type", "application/xml");

            // Prefixed elements pass a null namespace, so the writer takes it from the d and m
            // declarations on the feed.
            xmlWriter.WriteStartElement(DataServicesMetadataPrefix, "properties", null);

            xmlWriter.WriteElementString(DataServicesPrefix, "PartitionKey", null, entity.PartitionKey);
            xmlWriter.WriteElementString(DataServicesPrefix, "RowKey", null, entity.RowKey);

            // Timestamp is always tagged Edm.DateTime and written in "O" form.
            xmlWriter.WriteStartElement(DataServicesPrefix, "Timestamp", null);
            xmlWriter.WriteAttributeString(DataServicesMetadataPrefix, "type", null, "Edm.DateTime");
            xmlWriter.WriteValue(entity.Timestamp.ToString("O", CultureInfo.InvariantCulture));
            xmlWriter.WriteEndElement();

            foreach (var property in entity.Properties)
            {
                xmlWriter.WriteStartElement(DataServicesPrefix, property.Name, null);

                // String values get no m:type attribute. Every other type is tagged, and an
                // unlisted type is tagged Edm.String.
                if (property.Type != EntityPropertyType.String)
                {
                    string proptype;
                    switch (property.Type)
                    {
                    case EntityPropertyType.Binary: proptype = "Edm.Binary"; break;
                    case EntityPropertyType.Boolean: proptype = "Edm.Boolean"; break;
                    case EntityPropertyType.DateTime: proptype = "Edm.DateTime"; break;
                    case EntityPropertyType.Double: proptype = "Edm.Double"; break;
                    case EntityPropertyType.Guid: proptype = "Edm.Guid"; break;
                    case EntityPropertyType.Int32: proptype = "Edm.Int32"; break;
                    case EntityPropertyType.Int64: proptype = "Edm.Int64"; break;
                    default: proptype = "Edm.String"; break;
                    }

                    xmlWriter.WriteAttributeString(DataServicesMetadataPrefix, "type", null, proptype);
                }

                // A null value is written as an empty element with m:null="true" and keeps its
                // m:type.
                if (property.Value == null)
                {
                    xmlWriter.WriteAttributeString(DataServicesMetadataPrefix, "null", null, "true");
                }
                else
                {
                    string val;
                    switch (property.Type)
                    {
                    case EntityPropertyType.Binary:
                        // Binary is written as Base64 here, unlike the hex used for CSV.
                        val = Convert.ToBase64String((byte[])property.Value);
                        break;

                    case EntityPropertyType.Boolean:
                        val = XmlConvert.ToString(Convert.ToBoolean(property.Value));
                        break;

                    case EntityPropertyType.DateTime:
                        // RoundtripKind keeps the DateTime's Kind, so a UTC value keeps its
                        // trailing Z.
                        val = XmlConvert.ToString(Convert.ToDateTime(property.Value), XmlDateTimeSerializationMode.RoundtripKind);
                        break;

                    case EntityPropertyType.Double:
                        val = XmlConvert.ToString(Convert.ToDouble(property.Value));
                        break;

                    case EntityPropertyType.Guid:
                        val = XmlConvert.ToString((Guid)property.Value);
                        break;

                    case EntityPropertyType.Int32:
                        val = XmlConvert.ToString(Convert.ToInt32(property.Value));
                        break;

                    case EntityPropertyType.Int64:
                        val = XmlConvert.ToString(Convert.ToInt64(property.Value));
                        break;

                    default:
                        // Unlisted types use the value's ToString.
                        val = property.Value.ToString();
                        break;
                    }

                    xmlWriter.WriteValue(val);
                }

                xmlWriter.WriteEndElement();
            }

            // These three calls close m:properties, content and entry, in that order.
            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndElement();
        }
    }
}
