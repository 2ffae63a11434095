/*
 * Base for the SimpleDB table commands. It overrides the object-typed CommandBase members by
 * casting the state to TableStorageCommandState and forwarding it to typed overloads, which
 * subclasses implement or override. Enabled and execute must be supplied, checked defaults to
 * false and visible defaults to true. The owner helpers assume Context is a Form.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Commands;
using TalraRo.TableXplorer.SimpleDB.Infrastructure;
using TalraRo.TableXplorer.Common.UI;

namespace TalraRo.TableXplorer.SimpleDB.Commands
{
    /// <summary>
    /// Provides a base class for command implementations.
    /// </summary>
    internal abstract class TableStorageCommandBase : CommandBase
    {
        public abstract bool IsEnabled(TableStorageCommandState state);

        public abstract void Execute(TableStorageCommandState state);

        protected IWin32Window GetOwner(TableStorageCommandState state)
        {
            var form = (Form)state.Context;

            // An MDI child is not used as a dialog owner; the application-wide owner takes its
            // place, and otherwise the form itself is the owner.
            return form.IsMdiChild ? ApplicationHelper.Owner : (IWin32Window)state.Context;
        }

        protected HandleRef GetOwnerHandleRef(TableStorageCommandState state)
        {
            var form = (Form)state.Context;

            // Makes the same choice as GetOwner, but returns a HandleRef, which keeps the form
            // referenced alongside its window handle for native calls.
            return form.IsMdiChild ? ApplicationHelper.HandleRef : new HandleRef(state.Context, ((IWin32Window)state.Context).Handle);
        }

        public virtual bool IsChecked(TableStorageCommandState state)
        {
            return false;
        }

        public virtual bool IsVisible(TableStorageCommandState state)
        {
            return true;
        }

        #region Interface implementation

        public override bool IsVisible(object state)
        {
            return IsVisible((TableStorageCommandState)state);
        }

        public override bool IsChecked(object state)
        {
            return IsChecked((TableStorageCommandState)state);
        }

        public override bool IsEnabled(object state)
        {
            return IsEnabled((TableStorageCommandState)state);
        }

        public override void Execute(object state)
        {
            Execute((TableStorageCommandState)state);
        }

        #endregion
    }
}
