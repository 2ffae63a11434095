namespace TalraRo.AzureXplorer.Common
{
    /// <summary>
    /// A receiver of change notifications; it stops receiving once uninstalled.
    /// </summary>
    public interface IChangeNotifier
    {
        void Uninstall();
    }
}
