/*
 * Bridges the untyped command interface to TableStorageCommandState. The object overloads cast the
 * state and forward it to the typed abstract or virtual members, so passing any other type throws
 * InvalidCastException. The protected helpers take the account and a dialog owner from the state's
 * Context form.
 */
using System.Windows.Forms;

using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Commands;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.SimpleDB.UI;

namespace TalraRo.TableXplorer.SimpleDB.Commands {

  internal abstract class RibbonTableStorageContextCommand : RibbonContextCommand {

    public abstract bool IsEnabled(TableStorageCommandState state);

    public abstract void Execute(TableStorageCommandState state);

    /// <summary>
    /// Requires Context to be a DomainUIForm.
    /// </summary>
    protected IStorageAccount GetAccount(TableStorageCommandState state) {
      var form = (DomainUIForm) state.Context;
      return form.UIControl.Account;
    }

    /// <summary>
    /// An MDI child is not used as a dialog owner; the application-wide owner is used instead.
    /// Otherwise the context form itself owns the dialog.
    /// </summary>
    protected IWin32Window GetOwner(TableStorageCommandState state) {
      var form = (Form) state.Context;
      return form.IsMdiChild ? ApplicationHelper.Owner : (IWin32Window) state.Context;
    }

    /// <summary>
    /// Makes the same owner choice as GetOwner, but returns a HandleRef, which keeps the context
    /// object alive during native calls.
    /// </summary>
    protected System.Runtime.InteropServices.HandleRef GetOwnerHandleRef(TableStorageCommandState state) {
      var form = (Form) state.Context;
      return form.IsMdiChild ? ApplicationHelper.HandleRef :
             new System.Runtime.InteropServices.HandleRef(state.Context, ((IWin32Window) state.Context).Handle);
    }

    /// <summary>
    /// Defaults to unchecked; subclasses may override it.
    /// </summary>
    public virtual bool IsChecked(TableStorageCommandState state) {
      return false;
    }

    public override bool IsChecked(object state) {
      return IsChecked((TableStorageCommandState) state);
    }

    public override bool IsEnabled(object state) {
      return IsEnabled((TableStorageCommandState) state);
    }

    public override void Execute(object state) {
      Execute((TableStorageCommandState) state);
    }
  }
}
