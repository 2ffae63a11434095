using System;
using win = System.Windows.Forms;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Gen {
    /// <summary>
    /// Base for a generator's settings panel. Subclasses read the shared parameters object in
    /// _Loading and write back to it in _NotifyChanged.
    /// </summary>
    internal class BaseDesigner : 
        win.UserControl {

        public GeneratorParameters Parameters { get; private set; }

        public BaseDesigner() {
        }

        public BaseDesigner(GeneratorParameters @params) {
            if (@params == null) {
                throw new ArgumentNullException("@params");
            }
            Parameters = @params;
        }

        /// <summary>
        /// Tag serves as the loading flag: it is non-null only while _Loading runs.
        /// </summary>
        private void SetLoading(bool loading) {
            Tag = loading ? new object() : null;
        }

        private bool IsLoading() {
            return Tag != null;
        }

        /// <summary>
        /// Skipped while loading, so change events raised by filling the controls never write back
        /// into Parameters.
        /// </summary>
        public void NotifyChanged() {
            if (!IsLoading()) {
                _NotifyChanged();
            }
        }

        protected virtual void _NotifyChanged() { }

        protected virtual void _Loading() { }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            SetLoading(true);
            try {
                _Loading();
            } finally {
                SetLoading(false);
            }
        }
    }
}
