/*
 * Base UserControl for generator designers that holds GeneratorParameters. It suppresses change
 * notifications while a subclass fills itself in _Loading during OnLoad. The loading flag is kept
 * in Tag, so any non-null Tag counts as loading.
 */
using System;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.SimpleDB.Gen {

  internal class BaseDesigner : UserControl {

    /// <summary>
    /// This stays null when the parameterless constructor is used.
    /// </summary>
    public GeneratorParameters Parameters { get; private set; }

    public BaseDesigner() {
    }

    public BaseDesigner(GeneratorParameters @params) {
      if (@params == null) {
        throw new ArgumentNullException("@params");
      }

      this.Parameters = @params;
    }

    private void SetLoading(bool loading) {
      this.Tag = loading ? new object() : null;
    }

    private bool IsLoading() {
      return !(this.Tag == null);
    }

    public void NotifyChanged() {
      if (!IsLoading()) {
        this._NotifyChanged();
      }
    }

    protected virtual void _NotifyChanged() {
    }

    protected virtual void _Loading() {
    }

    protected override void OnLoad(EventArgs e) {
      base.OnLoad(e);

      // The finally block clears the flag even if _Loading throws, so later NotifyChanged calls
      // still reach _NotifyChanged.
      this.SetLoading(true);
      try {
        this._Loading();
      } finally {
        this.SetLoading(false);
      }
    }

    private void InitializeComponent() {
      this.SuspendLayout();
      this.Name = "BaseDesigner";
      this.ResumeLayout(false);
    }
  }
}
