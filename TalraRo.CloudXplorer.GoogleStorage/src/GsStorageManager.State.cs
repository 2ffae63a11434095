using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.GoogleStorage.UI;

namespace TalraRo.CloudXplorer.GoogleStorage
{
    // The state one copy, move or rename run shares with CopyObjectsInternalAsyncCore (.9).
    public partial class GsStorageManager
    {
        private CopyDataContext DataContext;
        private List<ICloudItem> workItems;
        private CancellationTokenSource TokenSource;
        private volatile bool skipAll;
        private volatile bool overwriteAll;
        private int itemsSoFar;

        private class CopyDataContext
        {
            public OperationsProgressDialog Dialog;
            public StorageOperationType OperationType;
            public ICloudItem Source;
            public ICloudItem Target;
            public SynchronizationContext Context;
        }

        /// <summary>
        /// Asks on the UI context whether an existing object may be replaced; false for skip or cancel.
        /// </summary>
        private static bool PromptOverwrite(SynchronizationContext context, IWin32Window owner, string name)
        {
            var result = DialogResult.Cancel;
            context.Send(_ => result = TaskDialogHelper.RequestOverwriteObject(owner, name, out bool all), null);
            return result != DialogResult.Cancel && result != DialogResult.Ignore;
        }
    }
}
