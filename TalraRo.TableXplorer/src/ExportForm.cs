/*
 * Shows a dialog where the user picks a table, an output path, an optional filter and either XML
 * or delimited text, then writes that table's entities to the file. The owner fills the table list
 * with AddTableNames and supplies the account with SetStorageAccount before showing the form.
 * Changes to the table, path, format and delimiter controls all go through UpdateExportButton,
 * which keeps export disabled until the choices are complete. Clicking export copies the choices
 * into an ExportSettings object and hands it to a ProgressDialog with ExportTable as the work
 * method. The click handler then reports the row count or the error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using TalraRo.TableXplorer.Common;

internal sealed class ExportForm : Form
{
    private IContainer components;

    private ComboBox _tableComboBox;

    private TextBox _filePathTextBox;

    private RadioButton _delimitedRadioButton;

    private RadioButton _xmlRadioButton;

    private ComboBox _delimiterComboBox;

    private Label _delimiterLabel;

    private Button _exportButton;

    private SaveFileDialog _saveFileDialog;

    private TextBox _filterTextBox;

    /// <summary>
    /// Set from outside through SetStorageAccount. The export click handler and ExportTable both
    /// dereference it, so it must be assigned before the user can export.
    /// </summary>
    private IStorageAccount _storageAccount;

    public ExportForm()
    {
        InitializeComponent();
    }

    private IStorageAccount GetStorageAccount()
    {
        return _storageAccount;
    }

    public void SetStorageAccount(IStorageAccount account)
    {
        _storageAccount = account;
    }

    /// <summary>
    /// Appends to any names already present. The Load handler selects index 0 when nothing was
    /// selected, so the first name added becomes the default table.
    /// </summary>
    public void AddTableNames(string[] items)
    {
        _tableComboBox.Items.AddRange(items);
    }

    /// <summary>
    /// Returns null when nothing is selected. UpdateExportButton keeps export disabled in that
    /// state, so the export path always sees a table name.
    /// </summary>
    public string GetSelectedTable()
    {
        if (_tableComboBox.SelectedItem != null)
        {
            return _tableComboBox.SelectedItem.ToString();
        }
        return null;
    }

    /// <summary>
    /// Null or empty values are ignored, so the current selection stays as it is.
    /// </summary>
    public void SelectTable(string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            _tableComboBox.SelectedItem = value;
        }
    }

    /// <summary>
    /// Trimmed, so a filter of only spaces becomes an empty string before it reaches GetEntities.
    /// </summary>
    public string GetFilter()
    {
        return _filterTextBox.Text.Trim();
    }

    public string GetFilePath()
    {
        return _filePathTextBox.Text.Trim();
    }

    public bool IsXmlSelected()
    {
        return _xmlRadioButton.Checked;
    }

    /// <summary>
    /// Maps the delimiter list position to a separator string. Index 0, and -1 when nothing is
    /// selected, fall to the default branch and give a comma. For example, index 1 gives a tab and
    /// index 5 gives a pipe.
    /// </summary>
    public string GetSeparator()
    {
        switch (_delimiterComboBox.SelectedIndex)
        {
            case 1:
                return "\t";

            case 2:
                return ",";

            case 3:
                return ";";

            case 4:
                return "\u200B";

            case 5:
                return "|";

            default:
                return ",";
        }
    }

    /// <summary>
    /// Always wraps the text in double quotes and doubles any embedded quote. For example, He said
    /// "hi" becomes "He said ""hi""", so separators and quotes inside keys and string values stay
    /// inside one field.
    /// </summary>
    private string AsCsvString(string text)
    {
        return "\"" + text.Replace("\"", "\"\"") + "\"";
    }

    /// <summary>
    /// Export needs three things: a selected table, a non-blank path, and either XML mode or a
    /// chosen delimiter. In delimited mode with no delimiter picked, the button stays disabled even
    /// though GetSeparator would fall back to a comma.
    /// </summary>
    private void UpdateExportButton()
    {
        _exportButton.Enabled = _tableComboBox.SelectedIndex >= 0 && _filePathTextBox.Text.Trim().Length > 0 && (_xmlRadioButton.Checked || _delimiterComboBox.SelectedIndex >= 0);
    }

    private void DelimitedRadioButton_CheckedChanged(object sender, EventArgs e)
    {
        // Both the label and the list follow the delimited radio button, so they are usable only
        // in delimited mode.
        _delimiterLabel.Enabled = (_delimiterComboBox.Enabled = _delimitedRadioButton.Checked);
        UpdateExportButton();
    }

    private void TableComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateExportButton();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(ExportForm));
        _delimitedRadioButton = new RadioButton();
        _xmlRadioButton = new RadioButton();
        _delimiterComboBox = new ComboBox();
        _delimiterLabel = new Label();
        _tableComboBox = new ComboBox();
        _filePathTextBox = new TextBox();
        _exportButton = new Button();
        _saveFileDialog = new SaveFileDialog();
        _filterTextBox = new TextBox();
        Label label3 = new Label();
        Label label2 = new Label();
        Button browseButton = new Button();
        GroupBox groupBox = new GroupBox();
        Button cancelButton = new Button();
        Label label4 = new Label();
        Label label5 = new Label();
        groupBox.SuspendLayout();
        SuspendLayout();
        resources.ApplyResources(label3, "Label3");
        label3.Name = "Label3";
        resources.ApplyResources(label2, "Label2");
        label2.Name = "Label2";
        resources.ApplyResources(browseButton, "Button2");
        browseButton.Name = "Button2";
        browseButton.UseVisualStyleBackColor = true;
        browseButton.Click += (sender, e) =>
        {
            if (_saveFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                _filePathTextBox.Text = _saveFileDialog.FileName;
            }
        };
        groupBox.Controls.Add(_delimitedRadioButton);
        groupBox.Controls.Add(_xmlRadioButton);
        groupBox.Controls.Add(_delimiterComboBox);
        groupBox.Controls.Add(_delimiterLabel);
        resources.ApplyResources(groupBox, "GroupBox1");
        groupBox.Name = "GroupBox1";
        groupBox.TabStop = false;
        resources.ApplyResources(_delimitedRadioButton, "RadioButton1");
        _delimitedRadioButton.Name = "RadioButton1";
        _delimitedRadioButton.UseVisualStyleBackColor = true;
        _delimitedRadioButton.CheckedChanged += new EventHandler(DelimitedRadioButton_CheckedChanged);
        resources.ApplyResources(_xmlRadioButton, "RadioButton2");
        _xmlRadioButton.Checked = true;
        _xmlRadioButton.Name = "RadioButton2";
        _xmlRadioButton.TabStop = true;
        _xmlRadioButton.UseVisualStyleBackColor = true;
        _xmlRadioButton.CheckedChanged += (sender, e) =>
        {
            UpdateExportButton();
        };
        _delimiterComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        resources.ApplyResources(_delimiterComboBox, "ComboBox2");
        _delimiterComboBox.Items.AddRange(new object[]
        {
            resources.GetString("ComboBox2.Items"),
            resources.GetString("ComboBox2.Items1"),
            resources.GetString("ComboBox2.Items2"),
            resources.GetString("ComboBox2.Items3"),
            resources.GetString("ComboBox2.Items4"),
            resources.GetString("ComboBox2.Items5")
        });
        _delimiterComboBox.Name = "ComboBox2";
        _delimiterComboBox.SelectedIndexChanged += (sender, e) =>
        {
            UpdateExportButton();
        };
        resources.ApplyResources(_delimiterLabel, "PictureBox1");
        _delimiterLabel.Name = "PictureBox1";
        cancelButton.DialogResult = DialogResult.Cancel;
        resources.ApplyResources(cancelButton, "Button3");
        cancelButton.Name = "Button3";
        cancelButton.UseVisualStyleBackColor = true;
        resources.ApplyResources(label4, "Label4");
        label4.Name = "Label4";
        resources.ApplyResources(label5, "Label5");
        label5.ForeColor = SystemColors.ControlDarkDark;
        label5.Name = "Label5";
        _tableComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        _tableComboBox.FormattingEnabled = true;
        resources.ApplyResources(_tableComboBox, "ComboBox1");
        _tableComboBox.Name = "ComboBox1";
        _tableComboBox.SelectedIndexChanged += new EventHandler(TableComboBox_SelectedIndexChanged);
        _filePathTextBox.AutoCompleteMode = AutoCompleteMode.Suggest;
        _filePathTextBox.AutoCompleteSource = AutoCompleteSource.FileSystem;
        resources.ApplyResources(_filePathTextBox, "TextBox1");
        _filePathTextBox.Name = "TextBox1";
        _filePathTextBox.TextChanged += (sender, e) =>
        {
            UpdateExportButton();
        };
        resources.ApplyResources(_exportButton, "Button1");
        _exportButton.Name = "Button1";
        _exportButton.UseVisualStyleBackColor = true;
        _exportButton.Click += (sender, e) =>
        {
            if (File.Exists(GetFilePath()) && MessageBox.Show(Messages.OverwriteMessage(), Messages.ExportCaption(), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) != DialogResult.Yes)
            {
                return;
            }
            Cursor = Cursors.WaitCursor;
            ProgressDialog progressDialog = new ProgressDialog();
            progressDialog.Text = string.Format(Messages.ExportTitleFormat(), GetStorageAccount().ToString(), GetSelectedTable());
            progressDialog.DoWork = new Action<BackgroundWorker, DoWorkEventArgs>(ExportTable);
            ExportSettings exportSettings = new ExportSettings();
            exportSettings.SetXmlFormat(IsXmlSelected());
            exportSettings.SetFilePath(GetFilePath());
            exportSettings.SetSeparator(GetSeparator());
            exportSettings.SetTableName(GetSelectedTable());
            exportSettings.SetFilter(GetFilter());
            progressDialog.Run(this, exportSettings);
            progressDialog.Dispose();
            Cursor = Cursors.Default;
            switch (progressDialog.DialogResult)
            {
                case DialogResult.Abort:
                    MessageBox.Show(string.Format(Messages.FatalErrorMessage(), progressDialog.GetError().Message), Messages.ExportCaption(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    break;
                case DialogResult.OK:
                    MessageBox.Show(string.Format(Messages.ExportCompletedMessage(), progressDialog.GetResult()), Messages.ExportCaption(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    break;
            }
        };
        _saveFileDialog.DefaultExt = ".csv";
        resources.ApplyResources(_saveFileDialog, "SaveFileDialog1");
        _saveFileDialog.OverwritePrompt = false;
        _saveFileDialog.SupportMultiDottedExtensions = true;
        _filterTextBox.AcceptsReturn = true;
        resources.ApplyResources(_filterTextBox, "TextBox3");
        _filterTextBox.Name = "TextBox3";
        AcceptButton = _exportButton;
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = cancelButton;
        Controls.Add(label5);
        Controls.Add(_filterTextBox);
        Controls.Add(label4);
        Controls.Add(cancelButton);
        Controls.Add(_exportButton);
        Controls.Add(groupBox);
        Controls.Add(browseButton);
        Controls.Add(_filePathTextBox);
        Controls.Add(label2);
        Controls.Add(_tableComboBox);
        Controls.Add(label3);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ExportSettingsForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        Load += (sender, e) =>
        {
            Font = SystemFonts.DialogFont;
            if (_tableComboBox.SelectedIndex < 0)
            {
                _tableComboBox.SelectedIndex = 0;
            }
        };
        groupBox.ResumeLayout(false);
        groupBox.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }

    /// <summary>
    /// Runs with the ExportSettings captured on the UI thread as e.Argument, so it reads the user's
    /// choices from that object rather than from the form's controls. It creates the output file,
    /// writes either an XML header or a CSV header line, then pages through the table. Each entity
    /// becomes one XML result element or one delimited line. The method stores the entity count in
    /// e.Result, or deletes the file and rethrows on any exception.
    /// </summary>
    private void ExportTable(BackgroundWorker worker, DoWorkEventArgs e)
    {
        ExportSettings exportSettings = (ExportSettings)e.Argument;
        // The factory is looked up by the account's Type, so the data context matches the kind of
        // storage account in use.
        IStorageFactory storageFactory = IoC.Resolve<IStorageFactory>(GetStorageAccount().Type);
        try
        {
            // FileMode.Create truncates an existing file. The export click handler has already
            // asked about overwriting by then, since the save dialog has OverwritePrompt turned
            // off.
            using (FileStream fileStream = new FileStream(exportSettings.GetFilePath(), FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                // Exactly one of the two writers is created. When IsXmlFormat is true, the XML
                // writer is used and the stream writer stays null. The same flag picks the branch
                // everywhere below.
                StreamWriter streamWriter = exportSettings.IsXmlFormat() ? null : new StreamWriter(fileStream, Encoding.UTF8);
                XmlWriter xmlWriter = exportSettings.IsXmlFormat() ? XmlWriter.Create(fileStream, new XmlWriterSettings
                {
                    Encoding = Encoding.UTF8,
                    Indent = true,
                    NewLineHandling = NewLineHandling.Entitize,
                    IndentChars = "\t"
                }) : null;
                worker.ReportProgress(0, Messages.PreparingExportMessage());
                if (exportSettings.IsXmlFormat())
                {
                    xmlWriter.WriteStartDocument(true);
                    // The root element stays open through the whole entity loop and is closed only
                    // after paging ends.
                    xmlWriter.WriteStartElement("TableExplorer", "export");
                    xmlWriter.WriteAttributeString("xmlns", "export-url", null, GetStorageAccount().AccountInfo.ServiceBaseUri.ToString());
                    xmlWriter.WriteAttributeString("xmlns", "export-format", null, "1.0");
                    xmlWriter.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                    xmlWriter.WriteAttributeString("xmlns", "d", null, "http://schemas.microsoft.com/ado/2007/08/dataservices");
                    xmlWriter.WriteAttributeString("xmlns", "m", null, "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata");
                    xmlWriter.WriteStartElement("query");
                    xmlWriter.WriteAttributeString("name", "filter");
                    xmlWriter.WriteValue(exportSettings.GetTableName());
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement("url");
                    xmlWriter.WriteValue(string.Join("?", new string[]
                    {
                        GetStorageAccount().AccountInfo.ServiceBaseUri.ToString().TrimEnd(new char[]
                        {
                            '/'
                        }),
                        exportSettings.GetTableName()
                    }));
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement("headers");
                    xmlWriter.WriteEndElement();
                    // This results element is closed at once. Each entity's result element below
                    // is written as a sibling after it, not nested inside it.
                    xmlWriter.WriteStartElement("results");
                    xmlWriter.WriteAttributeString("type", "collection");
                    xmlWriter.WriteAttributeString("name", exportSettings.GetTableName());
                    xmlWriter.WriteAttributeString("_filter", exportSettings.GetTableName());
                    xmlWriter.WriteEndElement();
                }
                ITableDataContext tableDataContext = storageFactory.CreateDataContext(GetStorageAccount().AccountInfo);
                long count = 0L;
                string[] columns = null;
                // These continuation keys are passed by ref to GetEntities. The loop below asks
                // for another page as long as the call leaves either key non-null.
                string nextPartitionKey = null;
                string nextRowKey = null;
                do
                {
                    foreach (ITableEntity entity in tableDataContext.GetEntities<ITableEntity>(exportSettings.GetTableName(), exportSettings.GetFilter(), ref nextPartitionKey, ref nextRowKey))
                    {
                        // The CSV column set comes from the first entity only. For example, if
                        // that entity has Name and Age, the header is PartitionKey, RowKey,
                        // Timestamp, Name, Age. Later entities write just those columns, so a
                        // property that first appears in a later entity is never exported.
                        if (columns == null && !exportSettings.IsXmlFormat())
                        {
                            columns = (from p in entity.Properties
                                       select p.Name).ToArray<string>();
                            streamWriter.Write(string.Join(exportSettings.GetSeparator(), new string[]
                            {
                                "PartitionKey",
                                "RowKey",
                                "Timestamp"
                            }.Concat(columns).ToArray<string>()));
                            streamWriter.WriteLine();
                        }
                        if (exportSettings.IsXmlFormat())
                        {
                            // Single quotes in the keys are doubled to fit the quoted key syntax.
                            // For example, a key a'b appears as 'a''b'.
                            string entityPath = string.Format("{0}(PartitionKey='{1}',RowKey='{2}')", exportSettings.GetTableName(), entity.PartitionKey.Replace("'", "''"), entity.RowKey.Replace("'", "''"));
                            xmlWriter.WriteStartElement("result");
                            xmlWriter.WriteStartElement("name");
                            xmlWriter.WriteAttributeString("type", "filter");
                            xmlWriter.WriteEndElement();
                            xmlWriter.WriteStartElement("headers");
                            xmlWriter.WriteEndElement();
                            xmlWriter.WriteStartElement("url");
                            xmlWriter.WriteValue(string.Join("?", new string[]
                            {
                                GetStorageAccount().AccountInfo.ServiceBaseUri.ToString().TrimEnd(new char[]
                                {
                                    '/'
                                }),
                                entityPath
                            }));
                            xmlWriter.WriteEndElement();
                            xmlWriter.WriteStartElement("content");
                            xmlWriter.WriteStartElement("text");
                            xmlWriter.WriteEndElement();
                            xmlWriter.WriteEndElement();
                            xmlWriter.WriteStartElement("result");
                            xmlWriter.WriteAttributeString("type", "element");
                            xmlWriter.WriteAttributeString("name", exportSettings.GetTableName());
                            xmlWriter.WriteAttributeString("_url", string.Format("{0}(PartitionKey='{1}',RowKey='{2}')", exportSettings.GetTableName(), entity.PartitionKey.Replace("'", "''"), entity.RowKey.Replace("'", "''")));
                            xmlWriter.WriteEndElement();
                            // Each property is written as an element in the m prefix. Only
                            // non-string properties get a d:type attribute. The Timestamp is
                            // always tagged Edm.DateTime.
                            xmlWriter.WriteStartElement("d", "properties", null);
                            xmlWriter.WriteAttributeString("type", "preserve");
                            xmlWriter.WriteElementString("d", "PartitionKey", null, entity.PartitionKey);
                            xmlWriter.WriteElementString("d", "RowKey", null, entity.RowKey);
                            xmlWriter.WriteStartElement("m", "Timestamp", null);
                            xmlWriter.WriteAttributeString("d", "type", null, "Edm.DateTime");
                            // The format always appends a literal Z and six fractional digits,
                            // whatever the Kind of the value.
                            xmlWriter.WriteValue(entity.Timestamp.ToString("yyyy-MM-dd'T'HH':'mm':'ss.ffffff'Z'", CultureInfo.InvariantCulture));
                            xmlWriter.WriteEndElement();
                            foreach (ITableEntityProperty property in entity.Properties)
                            {
                                xmlWriter.WriteStartElement("m", property.Name, null);
                                if (property.Type != EntityPropertyType.String)
                                {
                                    string typeName;
                                    switch (property.Type)
                                    {
                                        case EntityPropertyType.Binary:
                                            typeName = "Edm.Binary";
                                            break;
                                        case EntityPropertyType.Boolean:
                                            typeName = "Edm.Boolean";
                                            break;
                                        case EntityPropertyType.DateTime:
                                            typeName = "Edm.DateTime";
                                            break;
                                        case EntityPropertyType.Double:
                                            typeName = "Edm.Double";
                                            break;
                                        case EntityPropertyType.Guid:
                                            typeName = "Edm.Guid";
                                            break;
                                        case EntityPropertyType.Int32:
                                            typeName = "Edm.Int32";
                                            break;
                                        case EntityPropertyType.Int64:
                                            typeName = "Edm.Int64";
                                            break;
                                        default:
                                            typeName = "Object";
                                            break;
                                    }
                                    xmlWriter.WriteAttributeString("d", "type", null, typeName);
                                }
                                // A null value becomes an empty element marked d:null="true", with
                                // no text.
                                if (property.Value == null)
                                {
                                    xmlWriter.WriteAttributeString("d", "null", null, "true");
                                }
                                else
                                {
                                    string value;
                                    switch (property.Type)
                                    {
                                        case EntityPropertyType.Binary:
                                            // Binary values are Base64 here. The delimited branch
                                            // writes hex instead.
                                            value = Convert.ToBase64String((byte[])property.Value);
                                            break;
                                        case EntityPropertyType.Boolean:
                                            value = XmlConvert.ToString(Convert.ToBoolean(property.Value));
                                            break;
                                        case EntityPropertyType.DateTime:
                                            value = XmlConvert.ToString(Convert.ToDateTime(property.Value), XmlDateTimeSerializationMode.RoundtripKind);
                                            break;
                                        case EntityPropertyType.Double:
                                            value = XmlConvert.ToString(Convert.ToDouble(property.Value));
                                            break;
                                        case EntityPropertyType.Guid:
                                            value = XmlConvert.ToString((Guid)property.Value);
                                            break;
                                        case EntityPropertyType.Int32:
                                            value = XmlConvert.ToString(Convert.ToInt32(property.Value));
                                            break;
                                        case EntityPropertyType.Int64:
                                            value = XmlConvert.ToString(Convert.ToInt64(property.Value));
                                            break;
                                        default:
                                            value = property.Value.ToString();
                                            break;
                                    }
                                    xmlWriter.WriteValue(value);
                                }
                                xmlWriter.WriteEndElement();
                            }
                            xmlWriter.WriteEndElement();
                            xmlWriter.WriteEndElement();
                        }
                        else
                        {
                            streamWriter.Write(string.Join(exportSettings.GetSeparator(), new string[]
                            {
                                AsCsvString(entity.PartitionKey),
                                AsCsvString(entity.RowKey),
                                entity.Timestamp.ToString("yyyy-MM-dd'T'HH':'mm':'ss.ffffff'Z'", CultureInfo.InvariantCulture)
                            }));
                            // Properties are looked up by name so that each row's values line up
                            // with the header columns, whatever order the entity lists them in.
                            Dictionary<string, ITableEntityProperty> dictionary = entity.Properties.ToDictionary((ITableEntityProperty property) => property.Name, (ITableEntityProperty property) => property, StringComparer.CurrentCulture);
                            foreach (string key in columns)
                            {
                                // The separator is written before the lookup. A column the entity
                                // lacks, or one whose value is null, still produces an empty
                                // field. For example, an entity with only Name under a Name, Age
                                // header ends in "Bob", followed by a separator and nothing more.
                                streamWriter.Write(exportSettings.GetSeparator());
                                ITableEntityProperty property;
                                if (!dictionary.TryGetValue(key, out property) || property.Value == null)
                                {
                                    continue;
                                }
                                switch (property.Type)
                                {
                                    case EntityPropertyType.String:
                                        {
                                            string text = (string)property.Value;
                                            // An empty string gives an empty field, the same as a
                                            // missing or null value.
                                            if (!string.IsNullOrEmpty(text))
                                            {
                                                streamWriter.Write(AsCsvString(text));
                                            }
                                            break;
                                        }
                                    case EntityPropertyType.Binary:
                                        {
                                            byte[] bytes = (byte[])property.Value;
                                            // Bytes become 0x followed by two uppercase hex digits
                                            // each. For example, bytes 10 and 255 give 0x0AFF, and
                                            // an empty array gives just 0x.
                                            streamWriter.Write("0x");
                                            for (int j = 0; j < bytes.Length; j++)
                                            {
                                                streamWriter.Write(bytes[j].ToString("X2", CultureInfo.InvariantCulture));
                                            }
                                            break;
                                        }
                                    case EntityPropertyType.Boolean:
                                        {
                                            bool flag = Convert.ToBoolean(property.Value);
                                            streamWriter.Write(flag ? "true" : "false");
                                            break;
                                        }
                                    case EntityPropertyType.DateTime:
                                        {
                                            DateTime dateTime = Convert.ToDateTime(property.Value);
                                            streamWriter.Write(dateTime.ToString("yyyy-MM-dd'T'HH':'mm':'ss.ffffff'Z'", CultureInfo.InvariantCulture));
                                            break;
                                        }
                                    case EntityPropertyType.Double:
                                        {
                                            double number = Convert.ToDouble(property.Value);
                                            streamWriter.Write(number.ToString(CultureInfo.InvariantCulture));
                                            break;
                                        }
                                    case EntityPropertyType.Guid:
                                        streamWriter.Write(((Guid)property.Value).ToString("D"));
                                        break;
                                    // Both integer widths are widened to Int64 and written in
                                    // invariant culture, so no group separators appear.
                                    case EntityPropertyType.Int32:
                                    case EntityPropertyType.Int64:
                                        streamWriter.Write(Convert.ToInt64(property.Value).ToString(CultureInfo.InvariantCulture));
                                        // Property types not listed here write nothing after the
                                        // separator, which leaves the field empty.
                                        break;
                                }
                            }
                            streamWriter.WriteLine();
                        }
                        count += 1L;
                        // Cancellation and progress are checked on every row up to 99, then on
                        // every 10th row below 1000, then on every 100th. For example, row 150 is
                        // checked, row 1050 is not, and row 1100 is.
                        if (count < 100L || (count < 1000L && count % 10L == 0L) || count % 100L == 0L)
                        {
                            if (worker.CancellationPending)
                            {
                                // Returning here skips the closing XML elements, the writer Close
                                // calls and e.Result. The using block still disposes the file
                                // stream.
                                e.Cancel = true;
                                return;
                            }
                            worker.ReportProgress(0, string.Format(Messages.ExportProgressMessage(), count));
                        }
                    }
                }
                while (nextPartitionKey != null || nextRowKey != null);
                // WriteEndElement closes the root element opened before paging. WriteEndDocument
                // then ends the document.
                if (exportSettings.IsXmlFormat())
                {
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndDocument();
                }
                worker.ReportProgress(100, Messages.FinishingExportMessage());
                // Closing the writers pushes any buffered text into the file stream before the
                // using block disposes it. Without this, the tail of the export could be lost.
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
                if (xmlWriter != null)
                {
                    xmlWriter.Close();
                }
                // The row count becomes the dialog's result and is shown in the completion message.
                e.Result = count;
            }
        }
        catch (Exception)
        {
            try
            {
                // Removes the partly written file. Any error from the delete itself is swallowed,
                // so the original exception is the one that reaches the dialog.
                File.Delete(exportSettings.GetFilePath());
            }
            catch
            {
            }
            // Rethrowing lets the dialog see the failure. The click handler then shows the error
            // message for an Abort result.
            throw;
        }
    }
}
