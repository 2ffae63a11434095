namespace TalraRo.AzureXplorer.UI
{
    internal class WindowsEventLogConfigController
    {
        public WindowsEventLogConfigModel Model { get; private set; }

        public WindowsEventLogConfigController()
        {
            this.Model = new WindowsEventLogConfigModel();
        }
    }
}
