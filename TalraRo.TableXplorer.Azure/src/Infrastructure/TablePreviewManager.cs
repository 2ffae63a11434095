/*
 * Shows the text of the selected table cell in a memo editor, delayed by a 500 ms timer. A
 * selection change only restarts the timer, and the tick reads the cell from TableManager and
 * writes the editor. Initialize must run before any of this, since it creates the timer and
 * subscribes to TableManager; when loading starts, the editor is cleared.
 */
using TalraRo.TableXplorer.Common.Infrastructure;
using DevExpress.XtraEditors;
using System.Windows.Forms;
using System;

namespace TalraRo.TableXplorer.Azure.Infrastructure
{
    internal class TablePreviewManager : ContextInstance
    {
        private bool m_isPreviewVisible;
        private Timer m_previewTimer;

        public MemoEdit Edit { get; private set; }

        public bool IsPreviewVisible
        {
            get
            {
                return m_isPreviewVisible;
            }
            set
            {
                if (m_isPreviewVisible != value)
                {
                    m_isPreviewVisible = value;
                }
            }
        }

        public void Initialize(MemoEdit edit)
        {
            Edit = edit;

            m_previewTimer = new Timer { Interval = 500 };
            m_previewTimer.Tick += PreviewTimer_Tick;

            GetInstance<TableManager>().IsLoadingChanged += TableManager_IsLoadingChanged;
            GetInstance<TableManager>().SelectedCellChanged += TableManager_SelectedCellChanged;
        }

        private void TableManager_SelectedCellChanged(object sender, EventArgs e)
        {
            // Stop followed by Start restarts the countdown, so a fast run through many cells
            // updates the preview once, 500 ms after the last move.
            m_previewTimer.Stop();
            m_previewTimer.Start();
        }

        private void TableManager_IsLoadingChanged(object sender, EventArgs e)
        {
            if (GetInstance<TableManager>().IsLoading)
            {
                Edit.Text = string.Empty;
            }
        }

        private void PreviewTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first means the timer fires once for each selection change rather than
            // every 500 ms.
            m_previewTimer.Stop();
            var table = GetInstance<TableManager>();
            // After the form closed its managers are released, and a pending tick finds none.
            if (table == null)
            {
                return;
            }
            var text = table.GetCellDisplayText(table.RowIndex, table.ColumnIndex, true, false);
            // The editor may be disposed before a late tick arrives; a null display text is shown
            // as empty.
            if (Edit != null && !Edit.IsDisposed)
            {
                Edit.Text = (text == null) ? string.Empty : text.ToString();
            }
        }

    }
}
