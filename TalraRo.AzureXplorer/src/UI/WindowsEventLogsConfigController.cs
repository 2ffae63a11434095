/*
 * Wraps the given Windows event log buffer configuration in a model for the event log settings
 * editor.
 */
using Microsoft.WindowsAzure.Diagnostics;

namespace TalraRo.AzureXplorer.UI
{
    internal class WindowsEventLogsConfigController
    {
        public WindowsEventLogsConfigModel Model { get; private set; }

        public WindowsEventLogsConfigController(WindowsEventLogsBufferConfiguration config)
        {
            Model = new WindowsEventLogsConfigModel(config);
        }
    }
}
