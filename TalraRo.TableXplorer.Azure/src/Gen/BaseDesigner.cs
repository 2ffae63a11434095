/*
 * Base user control for generator parameter editors. It holds the GeneratorParameters and lets
 * subclasses fill their controls in _Loading during OnLoad. NotifyChanged calls are dropped while
 * that runs, so filling the controls does not report changes through _NotifyChanged.
 */
using System;
using System.Windows.Forms;


namespace TalraRo.TableXplorer.Azure.Gen {
    internal class BaseDesigner : UserControl {
        public GeneratorParameters Parameters { get; private set; }

        public BaseDesigner() {
        }

        public BaseDesigner(GeneratorParameters @params) {
            if (@params == null)
                throw new ArgumentNullException("@params");
            Parameters = @params;
        }

        /// <summary>
        /// Tag doubles as the loading flag, and any non-null Tag counts as loading.
        /// </summary>
        private void SetLoading(bool loading) {
            Tag = loading ? new object() : null;
        }

        private bool IsLoading() {
            return Tag != null;
        }

        public void NotifyChanged() {
            if (!IsLoading())
                _NotifyChanged();
        }

        protected virtual void _NotifyChanged() {
        }

        protected virtual void _Loading() {
        }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            SetLoading(true);
            try {
                _Loading();
            } finally {
                SetLoading(false);
            }
        }

        private void InitializeComponent() {
            SuspendLayout();
            Name = "BaseDesigner";
            ResumeLayout(false);
        }
    }
}
