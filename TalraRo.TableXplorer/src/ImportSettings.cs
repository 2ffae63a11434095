using System.Collections.Generic;
using TalraRo.TableXplorer.Import;

/// <summary>
/// Represents the result of the import wizard.
/// </summary>
internal sealed class ImportSettings {
    private string title;
    private SourceKind wizardPage;
    private ConnectionProperties connection;
    private List<string> warnings;
    private string server;
    private string database;
    private bool useIntegratedSecurity;
    private bool isReadOnly;
    /// <summary>Initializes a new instance of the ImportSettings.</summary>
    public ImportSettings() {
        // Warnings is never null; its setter is private, so callers can only add to this list.
        SetWarnings(new List<string>());
    }
    public string GetTitle() {
        return title;
    }
    public void SetTitle(string value) {
        title = value;
    }
    /// <summary>
    /// The SourceKind of the page the wizard ended on.
    /// </summary>
    public SourceKind GetWizardPage() {
        return wizardPage;
    }
    public void SetWizardPage(SourceKind value) {
        wizardPage = value;
    }
    /// <summary>Gets the connection properties.</summary>
    public ConnectionProperties GetConnection() {
        return connection;
    }
    /// <summary>Sets the connection properties.</summary>
    public void SetConnection(ConnectionProperties value) {
        connection = value;
    }
    public List<string> GetWarnings() {
        return warnings;
    }
    private void SetWarnings(List<string> value) {
        warnings = value;
    }
    /// <summary>The server name to import from.</summary>
    public string GetServer() {
        return server;
    }
    /// <summary>The server name to import from.</summary>
    public void SetServer(string value) {
        server = value;
    }
    /// <summary>The database name to import from.</summary>
    public string GetDatabase() {
        return database;
    }
    /// <summary>The database name to import from.</summary>
    public void SetDatabase(string value) {
        database = value;
    }
    public bool GetUseIntegratedSecurity() {
        return useIntegratedSecurity;
    }
    public void SetUseIntegratedSecurity(bool value) {
        useIntegratedSecurity = value;
    }
    public bool GetIsReadOnly() {
        return isReadOnly;
    }
    public void SetIsReadOnly(bool value) {
        isReadOnly = value;
    }
}
