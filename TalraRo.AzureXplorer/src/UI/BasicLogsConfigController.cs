namespace TalraRo.AzureXplorer.UI
{
    using Microsoft.WindowsAzure.Diagnostics;

    /// <summary>
    /// Wraps the basic logs buffer configuration in a model and holds no other state.
    /// </summary>
    class BasicLogsConfigController
    {
        /// <summary>
        /// Gets the configuration
        /// </summary>
        /// <value>The configuration.</value>
        public BasicLogsConfigModel Model { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicLogsConfigController"/> class.
        /// </summary>
        /// <param name="config">The configuration.</param>
        public BasicLogsConfigController(BasicLogsBufferConfiguration config)
        {
            this.Model = new BasicLogsConfigModel(config);
        }
    }
}
