/*
 * Gives table-storage commands a typed base: the object-typed overrides inherited from CommandBase
 * cast their state to TableStorageCommandState and forward it to typed overloads. A subclass must
 * implement IsEnabled and Execute, and may override IsChecked or IsVisible, which default to false
 * and true. The helpers cast the state's Context to Form, so a context that is not a Form throws
 * InvalidCastException.
 */
using TalraRo.TableXplorer.Common.Commands;
using TalraRo.TableXplorer.Common;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.Azure.Commands
{
    internal abstract class TableStorageCommandBase : CommandBase
    {
        public abstract bool IsEnabled(TableStorageCommandState state);
        public abstract void Execute(TableStorageCommandState state);

        /// <summary>
        /// An MDI child is never returned as owner; ApplicationHelper.Owner is used for it, and any
        /// other form is its own owner.
        /// </summary>
        protected IWin32Window GetOwner(TableStorageCommandState state)
        {
            var owner = (Form)state.Context;
            return owner.IsMdiChild ? ApplicationHelper.Owner : (IWin32Window)state.Context;
        }

        /// <summary>
        /// Makes the same choice as GetOwner, but wrapped as a HandleRef for native calls.
        /// </summary>
        protected HandleRef GetOwnerHandleRef(TableStorageCommandState state)
        {
            var owner = (Form)state.Context;
            return owner.IsMdiChild ? ApplicationHelper.HandleRef : new HandleRef(state.Context, ((IWin32Window)state.Context).Handle);
        }

        public virtual bool IsChecked(TableStorageCommandState state)
        {
            return false;
        }

        public virtual bool IsVisible(TableStorageCommandState state)
        {
            return true;
        }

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

    }
}
