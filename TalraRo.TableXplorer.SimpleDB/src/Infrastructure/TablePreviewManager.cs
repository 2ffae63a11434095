/*
 * Shows the text of the selected table cell in a memo editor, debouncing selection changes with a
 * half-second timer so that rapid moves through the grid cause one preview update. Initialize must
 * be called first: it stores the editor, creates the timer and subscribes to the table manager's
 * selection and loading events. The editor is cleared when loading starts.
 */
namespace TalraRo.TableXplorer.SimpleDB.Infrastructure
{
    using System.Windows.Forms;

    using DevExpress.XtraEditors;

    using TalraRo.TableXplorer.Common.Infrastructure;

    internal class TablePreviewManager : ContextInstance
    {
        // ReSharper disable InheritdocConsiderUsage

        #region Private Fields

        private bool m_isPreviewVisible;
        private Timer m_previewTimer;

        #endregion

        #region Public Properties
        public MemoEdit Edit { get; private set; }

        public bool IsPreviewVisible
        {
            get
            {
                return m_isPreviewVisible;
            }

            set
            {
                if (m_isPreviewVisible == value)
                {
                    return;
                }

                m_isPreviewVisible = value;
            }
        }

        #endregion

        #region Public Methods

        public void Initialize(MemoEdit edit)
        {
            this.Edit = edit;
            this.m_previewTimer = new Timer { Interval = 500 };
            this.m_previewTimer.Tick += this.PreviewTimer_Tick;
            this.GetInstance<TableManager>().IsLoadingChanged += this.TableManager_IsLoadingChanged;
            this.GetInstance<TableManager>().SelectedCellChanged += this.TableManager_SelectedCellChanged;
        }

        #endregion

        #region Event Handling

        private void TableManager_SelectedCellChanged(object sender, System.EventArgs e)
        {
            // Restarting the timer on each selection change means the preview refreshes only 500
            // ms after the last change; three changes 100 ms apart produce a single update.
            this.m_previewTimer.Stop();
            this.m_previewTimer.Start();
        }

        private void TableManager_IsLoadingChanged(object sender, System.EventArgs e)
        {
            if (this.GetInstance<TableManager>().IsLoading)
            {
                this.Edit.Text = string.Empty;
            }
        }

        private void PreviewTimer_Tick(object sender, System.EventArgs e)
        {
            // Stopping makes each tick one-shot, so the cell is read once per quiet period.
            this.m_previewTimer.Stop();

            var context = this.GetInstance<TableManager>();
            if (context == null)
            {
                return;
            }

            var cellValue = context.GetCellDisplayText(context.RowIndex, context.ColumnIndex, false, false);

            // The timer can fire after the editor is gone, so text is written only to a live
            // editor.
            if (this.Edit != null && !this.Edit.IsDisposed)
            {
                this.Edit.Text = cellValue == null ? string.Empty : cellValue.ToString();
            }
        }

        #endregion

        // ReSharper restore InheritdocConsiderUsage
    }
}
