namespace TalraRo.AzureXplorer.Hierarchy
{
    /// <summary>
    /// Hierarchy command ids the tree window sends to the managers.
    /// </summary>
    public enum CommandIds : uint
    {
        ContextMenuCommand = 1,
        DoubleClickCommand = 2,
        DirectoryDoubleClickCommand = 3
    }
}
