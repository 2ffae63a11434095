/*
 * Reads table entities from a local file and either writes them into a storage table or returns
 * the first ones for a preview; the file is an Atom/OData XML feed or a delimited text file with a
 * header row. ShowDialog shows the settings form and, on OK, calls PerformImport, which runs
 * ReadAndImportData on a background worker inside an HourGlassForm; PerformPreview does the same
 * with ReadPreviewData. XML entries go through ReadEntity, which parses typed property values,
 * while CSV rows keep their values as text. Imported entities collect in a list that InsertBatch
 * flushes every BatchSize entities and once at the end, with one service context per PartitionKey
 * group. Model is the only shared state: it supplies path, format, separator, target table and the
 * delete and ignore-errors flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Data;

using System.ComponentModel;
using System.ComponentModel.Design;

using System.Runtime.InteropServices;

using System.Globalization;
using System.Diagnostics.CodeAnalysis;

using LumenWorks.Framework.IO.Csv;

using VSXtra.Shell;

using TalraRo.Licensing.Helpers;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Common.UI;
using TalraRo.AzureXplorer.Import.Properties;
using TableService = TalraRo.AzureXplorer.Services.TableService;

namespace TalraRo.AzureXplorer.Import
{
  /// <summary>
  /// Holds no state beyond Model, which every reader and writer method reads for its settings.
  /// </summary>
  internal class FileImportController
  {
    public FileImportModel Model { get; private set; }

    public FileImportController(IStorageAccount account, string[] tables, string table)
    {
      Model = new FileImportModel(account, tables, table);
    }

    /// <summary>
    /// Used both as the number of entities buffered before each InsertBatch call and as the page
    /// size when fetching entities to delete.
    /// </summary>
    const int BatchSize = 100;

    /// <summary>
    /// Parses one serialized Atom entry into a TableEntity. It returns null for an empty string, or
    /// when either key ends up missing or empty. A malformed typed value throws to the caller, for
    /// example a non-Base64 Edm.Binary or a non-Guid Edm.Guid.
    /// </summary>
    private TableService.TableEntity ReadEntity(string s)
    {
      if (String.IsNullOrEmpty(s))
        return null;

      XPathNavigator nav;
      // XPathDocument loads the whole entry in its constructor, so the reader can be disposed
      // before the navigator is used.
      using (TextReader tr = new StringReader(s))
      {
        nav = new XPathDocument(tr).CreateNavigator();
      }

      // The XPath below relies on the 'atom' and 'm' prefixes; 'm' must map to the metadata
      // namespace, which is also where the null and type attributes are looked up.
      var nsmgr = new XmlNamespaceManager(nav.NameTable);
      nsmgr.AddNamespace("atom", AtomNamespace);
      nsmgr.AddNamespace(DataServicesPrefix, DataServicesNamespace);
      nsmgr.AddNamespace(DataServicesMetadataPrefix, DataServicesMetadataNamespace);

      var te = new TableService.TableEntity();

      // Selects each child of m:properties, whatever its namespace, as one property.
      var iter = nav.Select("//atom:content/m:properties/*", nsmgr);
      foreach (XPathNavigator prop in iter)
      {
        string name = prop.LocalName;
        string svalue = prop.Value;

        // Properties with no type attribute, or with an Edm type not listed below, stay String and
        // keep their raw text.
        var type = TableService.EntityPropertyType.String;
        if (prop.HasAttributes)
        {
          // Check for NULL attribute
          if (String.Compare("true", prop.GetAttribute("null", DataServicesMetadataNamespace), StringComparison.OrdinalIgnoreCase) == 0)
            continue;

          // Get the Type attribute
          string attr = prop.GetAttribute("type", DataServicesMetadataNamespace);
          // Type names match case-insensitively, so 'edm.int32' is treated as Edm.Int32.
          if (String.Compare("Edm.Binary", attr, StringComparison.OrdinalIgnoreCase) == 0)
            type = TableService.EntityPropertyType.Binary;
          else if (String.Compare("Edm.Boolean", attr, StringComparison.OrdinalIgnoreCase) == 0)
            type = TableService.EntityPropertyType.Boolean;
          else if (String.Compare("Edm.DateTime", attr, StringComparison.OrdinalIgnoreCase) == 0)
            type = TableService.EntityPropertyType.DateTime;
          else if (String.Compare("Edm.Double", attr, StringComparison.OrdinalIgnoreCase) == 0)
            type = TableService.EntityPropertyType.Double;
          else if (String.Compare("Edm.Guid", attr, StringComparison.OrdinalIgnoreCase) == 0)
            type = TableService.EntityPropertyType.Guid;
          else if (String.Compare("Edm.Int32", attr, StringComparison.OrdinalIgnoreCase) == 0)
            type = TableService.EntityPropertyType.Int32;
          else if (String.Compare("Edm.Int64", attr, StringComparison.OrdinalIgnoreCase) == 0)
            type = TableService.EntityPropertyType.Int64;

          // Typed but without a value, skip.
          if (type != TableService.EntityPropertyType.String && String.IsNullOrEmpty(svalue))
            continue;
        }

        // Key and timestamp names match case-insensitively and never become ordinary properties; a
        // key given twice keeps the last value.
        if (String.Compare("PartitionKey", name, StringComparison.OrdinalIgnoreCase) == 0)
          te.PartitionKey = svalue;
        else if (String.Compare("RowKey", name, StringComparison.OrdinalIgnoreCase) == 0)
          te.RowKey = svalue;
        else if (String.Compare("Timestamp", name, StringComparison.OrdinalIgnoreCase) == 0)
        {
          // Timestamp is not imported
        }
        else
        {
          // A String property with empty text is still added, but no Value is assigned to it.
          var tep = new TableService.TableEntityProperty() { Name = name, Type = type };
          if (!String.IsNullOrEmpty(svalue))
          {
            switch (tep.Type)
            {
              case TableService.EntityPropertyType.Binary:
                tep.Value = Convert.FromBase64String(svalue);
                break;

              case TableService.EntityPropertyType.Boolean:
                tep.Value = XmlConvert.ToBoolean(svalue);
                break;

              case TableService.EntityPropertyType.DateTime:
                // RoundtripKind keeps the UTC, local or unspecified kind of the text, so
                // '2010-01-01T00:00:00Z' stays a UTC DateTime instead of being shifted to local
                // time.
                tep.Value = XmlConvert.ToDateTime(svalue, XmlDateTimeSerializationMode.RoundtripKind);
                break;

              case TableService.EntityPropertyType.Double:
                tep.Value = XmlConvert.ToDouble(svalue);
                break;

              case TableService.EntityPropertyType.Guid:
                tep.Value = new Guid(svalue);
                break;

              case TableService.EntityPropertyType.Int32:
                tep.Value = XmlConvert.ToInt32(svalue);
                break;

              case TableService.EntityPropertyType.Int64:
                tep.Value = XmlConvert.ToInt64(svalue);
                break;

              default:
                tep.Value = svalue;
                break;
            }
          }
          te.Properties.Add(tep);
        }
      }

      // Entries without both keys are dropped here, and the callers neither store nor count them.
      return (!String.IsNullOrEmpty(te.PartitionKey) && !String.IsNullOrEmpty(te.RowKey)) ? te : null;
    }

    /// <summary>
    /// Reads entities from the start of the import file for display only; nothing is written to
    /// storage.
    /// </summary>
    private List<TableService.TableEntity> ReadPreviewData(BackgroundWorker worker, out bool cancel)
    {
      cancel = false;

      var list = new List<TableService.TableEntity>();

      if (Model.AsXml)
      {
        using (var fs = new FileStream(Model.ImportPath, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
          var reader = XmlReader.Create(fs, new XmlReaderSettings()
          {
            IgnoreComments = true,
            IgnoreProcessingInstructions = true,
            IgnoreWhitespace = true,
            ValidationType = ValidationType.None
          });

          int count = 0;
          // ReadOuterXml leaves the reader on the node after the entry. When that node is already
          // the next atom entry, ReadToFollowing would skip past it, so the current node is tested
          // first.
          while ((reader.NodeType == XmlNodeType.Element && String.CompareOrdinal("entry", reader.LocalName) == 0 && String.CompareOrdinal(AtomNamespace, reader.NamespaceURI) == 0) ||
            reader.ReadToFollowing("entry", AtomNamespace))
          {
            var obj = ReadEntity(reader.ReadOuterXml());
            if (obj != null)
            {
              list.Add(obj);

              // Only entities that ReadEntity accepts count toward PreviewCount, so an XML preview
              // holds at most 100 entries.
              if (++count >= PreviewCount)
                break;
            }
          }
          reader.Close();
        }
      }
      else
      {
        // The StreamReader detects the encoding from a byte order mark. Only the first character
        // of Model.Separator is used, so an empty separator throws.
        using (var csv = new CsvReader(new StreamReader(Model.ImportPath, true), true, Model.Separator[0]))
        {
          // Short rows then give null for their missing trailing fields instead of raising a parse
          // error.
          csv.MissingFieldAction = MissingFieldAction.ReplaceByNull;

          int fieldCount = csv.FieldCount;
          string[] headers = csv.GetFieldHeaders();
          // Columns beyond the header row are ignored, which keeps headers[i] in range below.
          if (headers.Length < fieldCount)
            fieldCount = headers.Length;

          int count = 0;
          // count is incremented before the test, so with PreviewCount 100 the loop reads records
          // while count runs from 1 through 99.
          while (++count < PreviewCount && csv.ReadNextRecord())
          {
            var te = new TableService.TableEntity();

            for (int i = 0; i < fieldCount; i++)
            {
              string name = headers[i];

              // Check if it is PartitionKey or RowKey
              if (String.Compare(name, "PartitionKey", StringComparison.OrdinalIgnoreCase) == 0)
                te.PartitionKey = csv[i];
              else if (String.Compare(name, "RowKey", StringComparison.OrdinalIgnoreCase) == 0)
                te.RowKey = csv[i];
              else if (String.Compare(name, "Timestamp", StringComparison.OrdinalIgnoreCase) == 0)
              {} // Timestamp is not imported
              else
                te.Properties.Add(new TableService.TableEntityProperty() { Name = name, Value = csv[i] });
            }

            // Unlike the XML path, a CSV row is kept even when a key column is missing or empty,
            // and its values are never converted from text.
            list.Add(te);
          }
        }
      }

      return list;
    }

    /// <summary>
    /// Each call builds a new context for Model.Account; callers take a new one for each partition
    /// group or retried entity rather than reusing one.
    /// </summary>
    private TableService.TableStorageDataServiceContext CreateServiceContext()
    {
      return new TableService.TableStorageDataServiceContext(Model.Account);
    }

    /// <summary>
    /// Writes one buffer with one batch save per distinct PartitionKey; for example, 100 entities
    /// spread over 3 keys make 3 batch saves. With ignoreErrors false the first failure is thrown.
    /// With it true, a failed batch is retried entity by entity and those single failures are
    /// dropped silently.
    /// </summary>
    private void InsertBatch(List<TableService.TableEntity> list, bool ignoreErrors)
    {
      // ADS only supports batching on a per PartitionKey basis
      var map = list.ToLookup(it => it.PartitionKey, it => it, StringComparer.CurrentCulture);
      foreach (var pk in map)
      {
        var ctx = CreateServiceContext();
        foreach (var te in pk)
        {
          try
          {
            ctx.CreateEntity(Model.Table, te);
          }
          catch (InvalidOperationException e)
          {
            // When errors are ignored, the rejected entity is only left out of this batch; if the
            // batch save then fails, the one-by-one retry below tries it again.
            if (!ignoreErrors)
              throw new InvalidOperationException(Properties.Resources.InvalidPrimaryKey, e);
          }
        }
        try
        {
          ctx.SaveBatchChangesWithRetries();
        }
        catch (Exception e)
        {
          // Critical exceptions are rethrown even when errors are ignored.
          if (Utils.IsExceptionCritical(e) || !ignoreErrors)
            throw;

          // Batch insert failed, so retry them one by one
          foreach (var te in pk)
          {
            // Each retried entity gets its own context and save, so one bad entity does not stop
            // the others.
            ctx = CreateServiceContext();

            try
            {
              ctx.CreateEntity(Model.Table, te);
              ctx.SaveChangesWithRetries();
            }
            catch (Exception)
            {
            }
          }
        }
      }
    }

    /// <summary>
    /// Deletes the entities in Model.Table page by page, fetching up to BatchSize at a time and
    /// following the continuation keys until both come back null. callback is checked before each
    /// page; if it returns false the method stops and returns false, leaving later pages in place.
    /// Non-critical failures are swallowed, so some entities may remain even after a true result.
    /// </summary>
    private bool DeleteExistingData(Func<bool> callback)
    {
      string nextpk = null;
      string nextrk = null;
      do
      {
        if (!callback())
          return false;

        // nextpk and nextrk go in as the continuation from the previous page, null for the first,
        // and come back set for the next one.
        var items = CreateServiceContext().GetEntities<TableService.TableEntity>(Model.Table, BatchSize, ref nextpk, ref nextrk);

        // ADS only supports batching on a per PartitionKey basis
        var map = items.ToLookup(it => it.PartitionKey, it => it, StringComparer.CurrentCulture);
        foreach (var pk in map)
        {
          var ctx = CreateServiceContext();
          try
          {
            foreach (var te in pk)
              ctx.DeleteEntity(Model.Table, te);
            ctx.SaveBatchChangesWithRetries();
          }
          catch (Exception e)
          {
            if (Utils.IsExceptionCritical(e))
              throw;

            // If the batch save fails, the same context is saved again with
            // SaveChangesWithRetries, and a non-critical failure there is ignored as well.
            try
            {
              ctx.SaveChangesWithRetries();
            }
            catch (Exception e2)
            {
              if (Utils.IsExceptionCritical(e2))
                throw;
            }
          }
        }
      }
      while (nextpk != null || nextrk != null);

      return true;
    }

    /// <summary>
    /// Runs on the background worker: optionally clears the table, then streams the file into
    /// BatchSize buffers for InsertBatch. Returns the number of entities read (each CSV row, or
    /// each XML entry that ReadEntity accepts), or -1 with cancel set when the user cancels.
    /// Cancelling does not undo batches already written or deletes already done.
    /// </summary>
    private long ReadAndImportData(BackgroundWorker worker, out bool cancel)
    {
      cancel = false;

      if (Model.DeleteExistingData)
      {
        worker.ReportProgress(0, Resources.DeletingExistingData);
        if (!DeleteExistingData(() => !worker.CancellationPending))
        {
          cancel = true;
          return -1;
        }
      }
      if (worker.CancellationPending)
      {
        cancel = true;
        return -1;
      }

      worker.ReportProgress(0, Resources.ImportingData);

      long count = 0;
      var list = new List<TableService.TableEntity>();

      if (Model.AsXml)
      {
        using (var fs = new FileStream(Model.ImportPath, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
          var reader = XmlReader.Create(fs, new XmlReaderSettings()
          {
            IgnoreComments = true,
            IgnoreProcessingInstructions = true,
            IgnoreWhitespace = true,
            ValidationType = ValidationType.None
          });

          while ((reader.NodeType == XmlNodeType.Element && String.CompareOrdinal("entry", reader.LocalName) == 0 && String.CompareOrdinal(AtomNamespace, reader.NamespaceURI) == 0) ||
            reader.ReadToFollowing("entry", AtomNamespace))
          {
            var obj = ReadEntity(reader.ReadOuterXml());
            if (obj != null)
            {
              list.Add(obj);

              // Progress and cancellation are checked at every entity up to 99, every 10th up to
              // 990, and every 100th after that; for example, 55 is checked, 1050 is not, and 1100
              // is.
              if (++count < 100 || (count < 1000 && count % 10 == 0) || count % 100 == 0)
              {
                if (worker.CancellationPending)
                {
                  cancel = true;
                  return -1;
                }
                worker.ReportProgress(0, String.Format(Resources.ImportingDataRows, count));
              }

              // A full buffer is written and cleared, so at most BatchSize entities are held in
              // memory.
              if (list.Count == BatchSize)
              {
                InsertBatch(list, Model.IgnoreErrors);
                list.Clear();
              }
            }
          }
          reader.Close();
        }
      }
      else
      {
        using (var csv = new CsvReader(new StreamReader(Model.ImportPath, true), true, Model.Separator[0]))
        {
          csv.MissingFieldAction = MissingFieldAction.ReplaceByNull;

          int fieldCount = csv.FieldCount;
          string[] headers = csv.GetFieldHeaders();
          if (headers.Length < fieldCount)
            fieldCount = headers.Length;

          while (csv.ReadNextRecord())
          {
            var te = new TableService.TableEntity();

            for (int i = 0; i < fieldCount; i++)
            {
              string name = headers[i];

              // Check if it is PartitionKey or RowKey
              if (String.Compare(name, "PartitionKey", StringComparison.OrdinalIgnoreCase) == 0)
                te.PartitionKey = csv[i];
              else if (String.Compare(name, "RowKey", StringComparison.OrdinalIgnoreCase) == 0)
                te.RowKey = csv[i];
              else if (String.Compare(name, "Timestamp", StringComparison.OrdinalIgnoreCase) == 0)
              { }
              else
                te.Properties.Add(new TableService.TableEntityProperty() { Name = name, Value = csv[i] });
            }

            list.Add(te);
            // Uses the same throttling of progress and cancellation checks as the XML path.
            if (++count < 100 || (count < 1000 && count % 10 == 0) || count % 100 == 0)
            {
              if (worker.CancellationPending)
              {
                cancel = true;
                return -1;
              }
              worker.ReportProgress(0, String.Format(Resources.ImportingDataRows, count));
            }

            if (list.Count == BatchSize)
            {
              InsertBatch(list, Model.IgnoreErrors);
              list.Clear();
            }
          }
        }
      }

      // A cancel seen after the last row skips the final partial buffer, so up to 99 entities that
      // were read are never written.
      if (worker.CancellationPending)
      {
        cancel = true;
        return -1;
      }

      if (list.Count > 0)
        InsertBatch(list, Model.IgnoreErrors);

      return count;
    }

    /// <summary>
    /// Shows the settings form while the shell's modeless windows are disabled, and starts the
    /// import only when the form closes with OK.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    public void ShowDialog()
    {
      bool performImport = false;
      using (var form = new ImportForm(this))
      {
        VsUIShell.EnableModeless(false);
        try
        {
          DialogResult ret = form.ShowDialog();
          performImport = (ret == DialogResult.OK);
        }
        finally
        {
          // Re-enabled in finally, so a form that throws does not leave the shell's modeless
          // windows disabled.
          VsUIShell.EnableModeless(true);
        }
      }

      // The import starts after the settings form is disposed, so it runs under its own progress
      // window.
      if (performImport)
        PerformImport();
    }

    /// <summary>
    /// Reads the preview on a background worker under an HourGlassForm titled 'account:table'. It
    /// then shows the error in a message box on Abort or the entities in the preview dialog on OK;
    /// any other result shows nothing.
    /// </summary>
    public void PerformPreview()
    {
      VsUIShell.SetWaitCursor();

      var form = new HourGlassForm()
      {
        Text = String.Format(CultureInfo.InvariantCulture, "{0}:{1}", Model.Account.AccountName, Model.Table)
      };

      form.WorkCallback = delegate(BackgroundWorker worker, DoWorkEventArgs e)
      {
        worker.ReportProgress(0, Resources.GeneratingPreview);
        bool cancel;
        e.Result = ReadPreviewData(worker, out cancel);
        if (cancel)
          e.Cancel = true;
      };

      form.RunModal(false);
      form.Dispose();

      switch (form.DialogResult)
      {
        case DialogResult.Abort:
          VsMessageBox.Show(String.Format(Resources.PreviewFailed, form.Error.Message), null, MessageBoxButtons.OK, MessageBoxIcon.Error);
          break;

        case DialogResult.OK:
          {
            // The list is what ReadPreviewData returned through e.Result.
            List<TableService.TableEntity> list = (List<TableService.TableEntity>)form.Result;

            VsUIShell.SetWaitCursor();
            new ImportPreviewController(list).ShowDialog();
          }
          break;
      }
    }

    /// <summary>
    /// Follows the same flow as PerformPreview but runs ReadAndImportData; on OK the success
    /// message shows the returned entity count.
    /// </summary>
    public void PerformImport()
    {
      VsUIShell.SetWaitCursor();

      var form = new HourGlassForm()
      {
        Text = String.Format(CultureInfo.InvariantCulture, "{0}:{1}", Model.Account.AccountName, Model.Table)
      };

      form.WorkCallback = delegate(BackgroundWorker worker, DoWorkEventArgs e)
      {
        bool cancel;
        e.Result = ReadAndImportData(worker, out cancel);
        if (cancel)
          e.Cancel = true;
      };

      DialogResult result = form.RunModal(true);
      form.Dispose();

      switch (result)
      {
        case DialogResult.Abort:
          VsMessageBox.Show(String.Format(Resources.Aborted, form.Error.Message), null, MessageBoxButtons.OK, MessageBoxIcon.Error);
          break;

        case DialogResult.OK:
          VsMessageBox.Show(String.Format(Resources.Success, form.Result), null, MessageBoxButtons.OK, MessageBoxIcon.Information);
          break;
      }
    }

    /// <summary>
    /// Maximum number of XML entities collected for the preview; the CSV loop also stops on this
    /// value.
    /// </summary>
    const int PreviewCount = 100;

    /// <summary>
    /// Prefixes bound in ReadEntity; the XPath there writes 'm' literally, so
    /// DataServicesMetadataPrefix must stay 'm'.
    /// </summary>
    const string DataServicesPrefix = "d";
    const string DataServicesMetadataPrefix = "m";

    /// <summary>
    /// Entries are found by local name 'entry' in this namespace, and the property type and null
    /// attributes are read in the metadata namespace.
    /// </summary>
    const string AtomNamespace = "http://www.w3.org/2005/Atom";
    const string DataServicesNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices";
    const string DataServicesMetadataNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
    const string DataServicesSchemeNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme";
  }
}
