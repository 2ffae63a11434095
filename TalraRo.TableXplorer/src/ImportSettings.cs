using System.Collections.Generic;
using TalraRo.TableXplorer.Import;

/// <summary>
/// Represents the result of the import wizard.
/// </summary>
internal sealed class ImportSettings {
    private string tableOrQuery;
    private SourceKind sourceKind;
    private ConnectionProperties connection;
    private List<string> columns;
    private string partitionKeyColumn;
    private string rowKeyColumn;
    private bool deleteExisting;
    private bool insertInBatches;
    /// <summary>Initializes a new instance of the ImportSettings.</summary>
    public ImportSettings() {
        // Columns is never null; its setter is private, so callers can only add to this list.
        SetColumns(new List<string>());
    }
    public string GetTableOrQuery() {
        return tableOrQuery;
    }
    public void SetTableOrQuery(string value) {
        tableOrQuery = value;
    }
    /// <summary>
    /// The SourceKind of the page the wizard ended on.
    /// </summary>
    public SourceKind GetSourceKind() {
        return sourceKind;
    }
    public void SetSourceKind(SourceKind value) {
        sourceKind = value;
    }
    /// <summary>Gets the connection properties.</summary>
    public ConnectionProperties GetConnection() {
        return connection;
    }
    /// <summary>Sets the connection properties.</summary>
    public void SetConnection(ConnectionProperties value) {
        connection = value;
    }
    public List<string> GetColumns() {
        return columns;
    }
    private void SetColumns(List<string> value) {
        columns = value;
    }
    /// <summary>The source column that gives each entity its PartitionKey.</summary>
    public string GetPartitionKeyColumn() {
        return partitionKeyColumn;
    }
    /// <summary>The source column that gives each entity its PartitionKey.</summary>
    public void SetPartitionKeyColumn(string value) {
        partitionKeyColumn = value;
    }
    /// <summary>The source column that gives each entity its RowKey.</summary>
    public string GetRowKeyColumn() {
        return rowKeyColumn;
    }
    /// <summary>The source column that gives each entity its RowKey.</summary>
    public void SetRowKeyColumn(string value) {
        rowKeyColumn = value;
    }
    public bool GetDeleteExisting() {
        return deleteExisting;
    }
    public void SetDeleteExisting(bool value) {
        deleteExisting = value;
    }
    public bool GetInsertInBatches() {
        return insertInBatches;
    }
    public void SetInsertInBatches(bool value) {
        insertInBatches = value;
    }
}
