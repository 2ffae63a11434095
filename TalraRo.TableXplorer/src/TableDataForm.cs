/*
 * Collects a target table, a source file (Atom XML or delimiter-separated text) and import
 * options, then previews or imports that file's rows as table entities. The host fills the table
 * list with AddTableNames, can preselect one with SelectTable, and must call SetStorageAccount
 * before either button is used. Sample and Import each build an ImportOptions from the current
 * controls and run a delegate inside a ProgressDialog. That delegate reads the options back from
 * its argument, so all file and table choices reach the worker through that object and not through
 * the controls. XML entries are parsed by CreateTableEntityFromString, while delimited rows are
 * mapped column by column from the header names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using TalraRo.TableXplorer.Common;

internal sealed partial class TableDataForm : Form {
    /// <summary>
    /// Account that both workers read: its Type selects the storage factory through IoC, and it is
    /// passed to every TableStorageHelper call.
    /// </summary>
    private IStorageAccount _sourceAccount;

    public TableDataForm() {
        InitializeComponent();
    }

    private IStorageAccount SourceAccount {
        get { return _sourceAccount; }
    }

    public void SetStorageAccount( IStorageAccount account ) {
        _sourceAccount = account;
    }

    public bool IsDeleteExistingChecked() {
        return chkDeleteExisting.Checked;
    }

    public void AddTableNames( string[] tables ) {
        this.cboTable.Items.AddRange( tables );
    }

    /// <summary>
    /// Returns null while nothing is selected, which is also the state that keeps Import and Sample
    /// disabled.
    /// </summary>
    public string GetSelectedTable() {
        return this.cboTable.SelectedItem == null ? null : this.cboTable.SelectedItem.ToString();
    }

    /// <summary>
    /// Null or empty names are ignored, so the current selection stays as it is.
    /// </summary>
    public void SelectTable( string tableName ) {
        if(tableName != null && tableName.Length > 0) {
            this.cboTable.SelectedItem = tableName;
        }
    }

    /// <summary>
    /// Trimmed so that a path typed with spaces around it matches the same check in
    /// SetImportButtonEnabled.
    /// </summary>
    public string GetFilePath() {
        return this.txtFile.Text.Trim();
    }

    public bool IsXmlSelected() {
        return this.radioXml.Checked;
    }

    /// <summary>
    /// Maps the delimiter list index to the text handed to the CSV reader, whose first character
    /// alone is used. With nothing selected (index -1), or with index 0, the result is a comma.
    /// </summary>
    public string GetDelimiter() {
        switch(this.cboDelimiter.SelectedIndex) {
            case 1:
                return ";";
            case 2:
                return "\t";
            case 3:
                return "|";
            case 4:
                return ":";
            case 5:
                return "UserDefined";
            default:
                return ",";
        }
    }

    /// <summary>
    /// Import and Sample share one rule: a table is chosen, the path is not blank, and either XML
    /// is selected or a delimiter has been picked. Every input event below calls this, so the
    /// buttons follow each change.
    /// </summary>
    private void SetImportButtonEnabled() {
        this.btnImport.Enabled = this.btnSample.Enabled = this.cboTable.SelectedIndex >= 0 && this.txtFile.Text.Trim().Length > 0 && (this.radioXml.Checked || this.cboDelimiter.SelectedIndex >= 0);
    }

    /// <summary>
    /// Uses the system dialog font, then falls back to the first table when the host has not
    /// selected one.
    /// </summary>
    private void TableDataForm_Load( object sender, EventArgs e ) {
        this.Font = SystemFonts.DialogFont;
        if(this.cboTable.SelectedIndex < 0) {
            this.cboTable.SelectedIndex = 0;
        }
    }
    /// <summary>
    /// The delimiter list and its label are only usable for the delimited format, and switching
    /// formats can change whether Import and Sample qualify.
    /// </summary>
    void radioDSV_CheckedChanged( object sender, EventArgs e ) {
        this.label3.Enabled = this.cboDelimiter.Enabled = this.radioDSV.Checked;
        SetImportButtonEnabled();
    }
    void radioXml_CheckedChanged( object sender, EventArgs e ) {
        SetImportButtonEnabled();
    }
    void TxtFile_TextChanged( object sender, EventArgs e ) {
        SetImportButtonEnabled();
    }
    void CboTable_SelectedIndexChanged( object sender, EventArgs e ) {
        SetImportButtonEnabled();
    }

    void CboDelimiter_SelectedIndexChanged( object sender, EventArgs e ) {
        SetImportButtonEnabled();
    }

    /// <summary>
    /// Only a confirmed choice replaces the path, and the assignment raises TextChanged, which
    /// updates the buttons.
    /// </summary>
    void btnOpenFile_Click( object sender, EventArgs e ) {
        if(openFile.ShowDialog( this ) == DialogResult.OK) {
            txtFile.Text = openFile.FileName;
        }
    }

    /// <summary>
    /// Turns one Atom entry's outer XML into an entity, or returns null for empty input or an entry
    /// without a PartitionKey. Callers treat null as "skip this entry".
    /// </summary>
    private ITableEntity CreateTableEntityFromString( string xmlResult, IStorageFactory factory ) {
        if(string.IsNullOrEmpty( xmlResult )) {
            return null;
        }
        XPathNavigator navigator = new XPathDocument( new StringReader( xmlResult ) ).CreateNavigator();
        // Prefixes d and m are needed to reach the metadata properties and their data-service
        // children in the XPath below.
        XmlNamespaceManager namespaces = new XmlNamespaceManager( navigator.NameTable );
        namespaces.AddNamespace( "d", "http://schemas.microsoft.com/ado/2007/08/dataservices" );
        namespaces.AddNamespace( "m", "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata" );
        namespaces.AddNamespace( "", "http://www.w3.org/2005/Atom" );

        ITableEntity entity = factory.CreateTableEntity();

        // Each child of m:properties becomes one property; its local name is the property name and
        // its text is the raw value.
        foreach(XPathNavigator property in navigator.Select( "/entry/content/m:properties/d:*", namespaces )) {
            string name = property.LocalName;
            string value = property.Value;
            EntityPropertyType type = EntityPropertyType.String;
            // With no attributes the type stays String. For example, an element holding "42" with
            // an Edm.Int32 type attribute becomes an Int32 property of 42.
            if(property.HasAttributes) {
                // Properties whose metadata null attribute matches the compared text, ignoring
                // case, are left out of the entity.
                if(StringComparer.OrdinalIgnoreCase.Compare( "null", property.GetAttribute( "null", "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata" ) ) == 0) {
                    continue;
                }
                // Type names are matched ignoring case. Any type not listed here keeps the String
                // default.
                string vTypeName = property.GetAttribute( "type", "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata" );
                if(StringComparer.OrdinalIgnoreCase.Compare( "Edm.Binary", vTypeName ) == 0) {
                    type = EntityPropertyType.Binary;
                } else if(StringComparer.OrdinalIgnoreCase.Compare( "Edm.Boolean", vTypeName ) == 0) {
                    type = EntityPropertyType.Boolean;
                } else if(StringComparer.OrdinalIgnoreCase.Compare( "Edm.DateTime", vTypeName ) == 0) {
                    type = EntityPropertyType.DateTime;
                } else if(StringComparer.OrdinalIgnoreCase.Compare( "Edm.Double", vTypeName ) == 0) {
                    type = EntityPropertyType.Double;
                } else if(StringComparer.OrdinalIgnoreCase.Compare( "Edm.Guid", vTypeName ) == 0) {
                    type = EntityPropertyType.Guid;
                } else if(StringComparer.OrdinalIgnoreCase.Compare( "Edm.Int32", vTypeName ) == 0) {
                    type = EntityPropertyType.Int32;
                } else if(StringComparer.OrdinalIgnoreCase.Compare( "Edm.Int64", vTypeName ) == 0) {
                    type = EntityPropertyType.Int64;
                }
                // A typed property with an empty value is dropped rather than converted, since the
                // converters below would reject empty text.
                if(type != EntityPropertyType.String && string.IsNullOrEmpty( value )) {
                    continue;
                }
            }
            // The two key names go to the entity's own key fields and not into Properties.
            // Timestamp is discarded.
            if(StringComparer.OrdinalIgnoreCase.Compare( "PartitionKey", name ) == 0) {
                entity.PartitionKey = value;
            } else if(StringComparer.OrdinalIgnoreCase.Compare( "RowKey", name ) == 0) {
                entity.RowKey = value;
            } else if(StringComparer.OrdinalIgnoreCase.Compare( "Timestamp", name ) == 0) {
                continue;
            } else {
                ITableEntityProperty entityProperty = factory.CreateTableEntityProperty();
                entityProperty.Name = name;
                entityProperty.Type = type;
                // Each converter throws on malformed text, for example a Guid that isn't a valid
                // GUID, and the exception leaves the worker.
                switch(entityProperty.Type) {
                    case EntityPropertyType.Binary:
                        entityProperty.Value = Convert.FromBase64String( value );
                        break;
                    case EntityPropertyType.Boolean:
                        entityProperty.Value = XmlConvert.ToBoolean( value );
                        break;
                    case EntityPropertyType.DateTime:
                        entityProperty.Value = XmlConvert.ToDateTime( value, XmlDateTimeSerializationMode.RoundtripKind );
                        break;
                    case EntityPropertyType.Double:
                        entityProperty.Value = XmlConvert.ToDouble( value );
                        break;
                    case EntityPropertyType.Guid:
                        entityProperty.Value = new Guid( value );
                        break;
                    case EntityPropertyType.Int32:
                        entityProperty.Value = XmlConvert.ToInt32( value );
                        break;
                    case EntityPropertyType.Int64:
                        entityProperty.Value = XmlConvert.ToInt64( value );
                        break;
                    default:
                        entityProperty.Value = value;
                        break;
                }

                entity.Properties.Add( entityProperty );
            }
        }
        // An entity built without a PartitionKey is discarded as a whole, even if it had
        // properties.
        return string.IsNullOrEmpty( entity.PartitionKey ) ? null : entity;
    }
    /// <summary>
    /// Reads a limited number of entities from the chosen file, without touching storage, and shows
    /// them in ResultsForm.
    /// </summary>
    private void btnSample_Click( object sender, EventArgs e ) {
        this.Cursor = Cursors.WaitCursor;
        ProgressDialog progressDialog = new ProgressDialog();
        progressDialog.Text = MessageTexts.RetrievingSampleData();
        progressDialog.DoWork = delegate(BackgroundWorker worker, DoWorkEventArgs evtArgs) {
            ImportOptions settings = (ImportOptions)evtArgs.Argument;
            IStorageFactory factory = IoC.Resolve<IStorageFactory>( this.SourceAccount.Type );
            worker.ReportProgress( 0, MessageTexts.ReadingSource() );
            List<ITableEntity> result = new List<ITableEntity>();
            // XML and delimited files take separate paths, and both fill the same result list.
            if(settings.IsXmlFormat()) {
                using(FileStream stream = new FileStream( settings.GetFilePath(), FileMode.Open, FileAccess.Read, FileShare.Read ))
                using(XmlReader reader = XmlReader.Create( stream, new XmlReaderSettings() { IgnoreComments = true, IgnoreProcessingInstructions = true, IgnoreWhitespace = true, ValidationType = ValidationType.None} )) {
                    int i = 0;
                    // ReadOuterXml leaves the reader on the node after the entry, so a directly
                    // following entry is already current. Calling ReadToFollowing there would move
                    // past it and lose it, so the current node is checked first.
                    while((reader.NodeType == XmlNodeType.Element && StringComparer.Ordinal.Compare( "entry", reader.LocalName ) == 0 && StringComparer.Ordinal.Compare( "http://www.w3.org/2005/Atom", reader.NamespaceURI ) == 0) || reader.ReadToFollowing( "entry", "http://www.w3.org/2005/Atom" )) {
                        ITableEntity entity = this.CreateTableEntityFromString( reader.ReadOuterXml(), factory );
                        if(entity != null) {
                            result.Add( entity );
                            // Only entities that were actually built count toward the limit of
                            // 100; entries that return null don't.
                            if(++i >= 100) {
                                break;
                            }
                        }
                    }
                    reader.Close();
                }
            } else {
                // The second argument is passed as true and the first header row supplies field
                // names. Only the first character of the delimiter text is used.
                using(CsvDataReader readerWrapper = new CsvDataReader( new StreamReader( settings.GetFilePath(), true ), true, settings.GetDelimiter()[0] )) {
                    readerWrapper.SetEmptyFieldMode( EmptyFieldMode.ReplaceByNull );
                    int fieldCount = readerWrapper.FieldCount;
                    string[] names = readerWrapper.GetFieldHeaders();
                    // Clamping to the header count keeps names[ii] in range when a row reports
                    // more fields than there are headers.
                    if(names.Length < fieldCount) {
                        fieldCount = names.Length;
                    }
                    int i = 0;
                    // The counter is pre-incremented before the read, so it stops the loop before
                    // a hundredth record is read.
                    while((++i < 100) && readerWrapper.ReadNextRecord()) {
                        ITableEntity entity = factory.CreateTableEntity();
                        for(int ii = 0; ii < fieldCount; ii++) {
                            string name = names[ii];
                            // Same key handling as the XML path, but every other column is stored
                            // as an untyped string. Entities are kept here even without a
                            // PartitionKey.
                            if(StringComparer.OrdinalIgnoreCase.Compare( "PartitionKey", name ) == 0) {
                                entity.PartitionKey = readerWrapper[ii];
                            } else if(StringComparer.OrdinalIgnoreCase.Compare( "RowKey", name ) == 0) {
                                entity.RowKey = readerWrapper[ii];
                            } else if(StringComparer.OrdinalIgnoreCase.Compare( "Timestamp", name ) == 0) {
                                continue;
                            } else {
                                ITableEntityProperty entityProperty = factory.CreateTableEntityProperty();
                                entityProperty.Name = name;
                                entityProperty.Value = readerWrapper[ii];
                                entity.Properties.Add( entityProperty );
                            }
                        }
                        result.Add( entity );
                    }
                }
            }
            evtArgs.Result = result;
        };
        // These options are the worker's only input. They are built after DoWork is assigned and
        // passed to ShowDialog.
        ImportOptions options = new ImportOptions();
        options.SetXmlFormat( IsXmlSelected() );
        options.SetFilePath( GetFilePath() );
        options.SetDelimiter( GetDelimiter() );
        progressDialog.ShowDialog( this, options );
        progressDialog.Dispose();
        this.Cursor = Cursors.Default;
        // Abort is reported with the worker's error, OK shows the collected entities, and Cancel
        // does nothing.
        switch(progressDialog.DialogResult) {
            case DialogResult.Abort:
                MessageBox.Show( String.Format( MessageTexts.FailedReadingEntitiesFormat(), progressDialog.GetError().Message ), MessageTexts.ImportCaption(), MessageBoxButtons.OK, MessageBoxIcon.Error );
                break;
            case DialogResult.OK:
                List<ITableEntity> data = (List<ITableEntity>)progressDialog.GetResult();
                using(ResultsForm dialog = new ResultsForm()) {
                    dialog.SetData( data );
                    dialog.ShowDialog( this );
                }
                break;
            case DialogResult.Cancel:
                break;
        }
    }

    /// <summary>
    /// Imports the whole file into the selected table in batches of 100. Before that it can delete
    /// the existing entities or collect their keys so that those rows are skipped.
    /// </summary>
    private void btnImport_Click( object sender, EventArgs e ) {
        this.Cursor = Cursors.WaitCursor;
        ProgressDialog progressDialog = null;
        progressDialog = new ProgressDialog();
        progressDialog.Text = String.Format( MessageTexts.ImportingEntitiesToTableFormat(), this.SourceAccount.ToString(), this.GetSelectedTable() );
        // Runs under the progress dialog; all settings come from the ImportOptions argument.
        progressDialog.DoWork = delegate(BackgroundWorker worker, DoWorkEventArgs evtArgs) {
            ImportOptions settings = (ImportOptions)evtArgs.Argument;
            IStorageFactory factory = IoC.Resolve<IStorageFactory>( this.SourceAccount.Type );
            Dictionary<string, string> entities = null;
            // Delete takes precedence. When it runs, entities stays null, so the skip checks below
            // let every row through.
            if(settings.DeleteExisting()) {
                worker.ReportProgress( 0, MessageTexts.DeletingExistingEntities() );
                // The callback lets the helper stop once cancellation is requested. A false result
                // ends the worker at once.
                if(!TableStorageHelper.DeleteExistingData( settings.GetTableName(), factory, this.SourceAccount, delegate { return !worker.CancellationPending; } )) {
                    return;
                }
            } else if(settings.SkipExisting()) {
                worker.ReportProgress( 0, MessageTexts.GettingExistingEntities() );
                // Fills entities with the keys already in the table, which are then looked up as
                // "PartitionKey/RowKey", for example "p1/r1".
                if(!TableStorageHelper.RetrieveExistingData( settings.GetTableName(), factory, this.SourceAccount, ref entities, delegate { return !worker.CancellationPending; } )) {
                    return;
                }
            }
            // Checked again so that a cancel during deletion or key retrieval stops before any
            // insert.
            if(worker.CancellationPending) {
                evtArgs.Cancel = true;
                return;
            }
            worker.ReportProgress( 0, MessageTexts.ImportingEntities() );
            long i = 0;
            List<ITableEntity> entityBatch = new List<ITableEntity>();
            if(settings.IsXmlFormat()) {
                using(FileStream stream = new FileStream( settings.GetFilePath(), FileMode.Open, FileAccess.Read, FileShare.Read ))
                using(XmlReader reader = XmlReader.Create( stream, new XmlReaderSettings() { IgnoreComments = true, IgnoreProcessingInstructions = true, IgnoreWhitespace = true, ValidationType = ValidationType.None } )) {
                    // Same entry loop as in Sample: the current node is tested first so that
                    // adjacent entries aren't skipped.
                    while((reader.NodeType == XmlNodeType.Element && StringComparer.Ordinal.Compare( "entry", reader.LocalName ) == 0 && StringComparer.Ordinal.Compare( "http://www.w3.org/2005/Atom", reader.NamespaceURI ) == 0) || reader.ReadToFollowing( "entry", "http://www.w3.org/2005/Atom" )) {
                        ITableEntity entity = this.CreateTableEntityFromString( reader.ReadOuterXml(), factory );
                        if(entity != null) {
                            if(settings.SkipExisting() && entities != null) {
                                // An entity whose key already exists is left out entirely and
                                // doesn't count toward i.
                                if(entities.ContainsKey( string.Format( "{0}/{1}", entity.PartitionKey, entity.RowKey ) )) {
                                    continue;
                                }
                            }
                            entityBatch.Add( entity );
                            i++;
                            // By operator precedence this reads i < 100, or (i < 1000 and i
                            // divisible by 10), or i divisible by 100. So progress and
                            // cancellation are checked on each of entities 1 to 99, then 100, 110
                            // and so on up to 990, then 1000, 1100, and every hundredth after
                            // that.
                            if(i < 100 || (i < 1000 && (i % 10) == 0 || (i % 100) == 0)) {
                                if(worker.CancellationPending) {
                                    evtArgs.Cancel = true;
                                    // Returning here leaves any batches already sent in the table;
                                    // the partial batch is not sent.
                                    return;
                                } else {
                                    worker.ReportProgress( 0, string.Format( MessageTexts.InsertedCountFormat(), i ) );
                                }
                            }
                            // A full batch of 100 is sent and cleared, so each call receives
                            // exactly 100 entities and only the final flush can be smaller.
                            if(entityBatch.Count == 100) {
                                TableStorageHelper.InsertBatch( entityBatch, settings.GetTableName(), factory, this.SourceAccount );
                                entityBatch.Clear();
                            }
                        }
                    }
                    reader.Close();
                }
            } else {
                // Delimited rows use the same header mapping as in Sample, with no record limit.
                using(CsvDataReader readerWrapper = new CsvDataReader( new StreamReader( settings.GetFilePath(), true ), true, settings.GetDelimiter()[0] )) {
                    readerWrapper.SetEmptyFieldMode( EmptyFieldMode.ReplaceByNull );
                    int fieldCount = readerWrapper.FieldCount;
                    string[] names = readerWrapper.GetFieldHeaders();
                    if(names.Length < fieldCount) {
                        fieldCount = names.Length;
                    }
                    while(readerWrapper.ReadNextRecord()) {
                        ITableEntity entity = factory.CreateTableEntity();
                        for(int ii = 0; ii < fieldCount; ii++) {
                            string name = names[ii];
                            if(StringComparer.OrdinalIgnoreCase.Compare( "PartitionKey", name ) == 0) {
                                entity.PartitionKey = readerWrapper[ii];
                            } else if(StringComparer.OrdinalIgnoreCase.Compare( "RowKey", name ) == 0) {
                                entity.RowKey = readerWrapper[ii];
                            } else if(StringComparer.OrdinalIgnoreCase.Compare( "Timestamp", name ) == 0) {
                                continue;
                            } else {
                                ITableEntityProperty entityProperty = factory.CreateTableEntityProperty();
                                entityProperty.Name = name;
                                entityProperty.Value = readerWrapper[ii];
                                entity.Properties.Add( entityProperty );
                            }
                        }
                        // One condition covers all three cases: skipping is off, no key set was
                        // collected (after a delete), or the key is new.
                        if(!settings.SkipExisting() || entities == null || !entities.ContainsKey( string.Format( "{0}/{1}", entity.PartitionKey, entity.RowKey ) )) {
                            entityBatch.Add( entity );
                            i++;
                            // Same reporting and cancellation schedule as in the XML branch.
                            if(i < 100 || (i < 1000 && (i % 10) == 0 || (i % 100) == 0)) {
                                if(worker.CancellationPending) {
                                    evtArgs.Cancel = true;
                                    return;
                                } else {
                                    worker.ReportProgress( 0, string.Format( MessageTexts.InsertedCountFormat(), i ) );
                                }
                            }
                            if(entityBatch.Count == 100) {
                                TableStorageHelper.InsertBatch( entityBatch, settings.GetTableName(), factory, this.SourceAccount );
                                entityBatch.Clear();
                            }
                        }
                    }
                }
            }
            // Rows left over from the last partial batch, between 1 and 99, are sent here unless
            // the user cancelled.
            if(worker.CancellationPending) {
                evtArgs.Cancel = true;
                return;
            } else if(entityBatch.Count > 0) {
                TableStorageHelper.InsertBatch( entityBatch, settings.GetTableName(), factory, this.SourceAccount );
            }
            // The result counts entities queued for insert; skipped rows are not included.
            evtArgs.Result = i;
        };
        ImportOptions options = new ImportOptions();
        options.SetXmlFormat( IsXmlSelected() );
        options.SetFilePath( GetFilePath() );
        options.SetDelimiter( GetDelimiter() );
        options.SetTableName( GetSelectedTable() );
        options.SetDeleteExisting( IsDeleteExistingChecked() );
        // Skipping is always requested, so without the delete option existing keys are always
        // fetched and those rows skipped.
        options.SetSkipExisting( true );
        progressDialog.ShowDialog( this, options );
        progressDialog.Dispose();
        this.Cursor = Cursors.Default;
        // Success reports the worker's count of entities, and a failure shows the worker's error
        // message.
        switch(progressDialog.DialogResult) {
            case DialogResult.Abort:
                MessageBox.Show( String.Format( MessageTexts.FailedImportingEntitiesFormat(), progressDialog.GetError().Message ), MessageTexts.ImportCaption(), MessageBoxButtons.OK, MessageBoxIcon.Error );
                return;
            case DialogResult.OK:
                MessageBox.Show( String.Format( MessageTexts.SuccessImportingEntitiesFormat(), progressDialog.GetResult() ), MessageTexts.ImportCaption(), MessageBoxButtons.OK, MessageBoxIcon.Information );
                return;
            case DialogResult.Cancel:
                return;
        }
    }
}
