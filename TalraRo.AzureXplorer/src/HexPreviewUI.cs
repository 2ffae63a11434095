/*
 * Shows a file read-only in a hex box as an IPreviewUI. LoadAsync opens the file on a
 * BackgroundWorker and hands the resulting byte provider to the hex box when the worker completes.
 * Reset detaches that provider.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Be.Windows.Forms;
using System.ComponentModel;

namespace TalraRo.AzureXplorer
{
    internal partial class HexPreviewUI : UserControl, IPreviewUI
    {
        public HexPreviewUI()
        {
            InitializeComponent();

            // Set after InitializeComponent, so it replaces whatever font the designer code
            // applied.
            hexBox.Font = new Font("Consolas", 10.25f);
        }

        private void HexPreviewUI_Load(object sender, EventArgs e)
        {
        }

        #region IPreviewUI Members

        public string FilePath { get; private set; }

        void IPreviewUI.LoadAsync(string filePath, Action<Exception> errorCallback, Action successCallback)
        {
            // Recorded before loading starts, so it holds the path even when the load later fails.
            this.FilePath = filePath;

            var backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += (sender, e) => e.Result = new DynamicFileByteProvider(filePath, true);
            backgroundWorker.RunWorkerCompleted += (sender, e) =>
            {
                // On failure the hex box keeps its previous provider and only errorCallback runs.
                if (e.Error != null)
                {
                    errorCallback(e.Error);
                    return;
                }
                hexBox.ByteProvider = (DynamicFileByteProvider)e.Result;
                successCallback();
            };
            backgroundWorker.RunWorkerAsync();
        }

        void IPreviewUI.Reset()
        {
            hexBox.ByteProvider = null;
        }
        #endregion
    }
}
