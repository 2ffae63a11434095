/*
 * Carries a tick count as event data, set once by the constructor and read-only afterwards.
 */
using System;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.Common.Interop
{
    public class TaskDialogTickEventArgs : EventArgs
    {
        public TaskDialogTickEventArgs(int ticks)
        {
            Ticks = ticks;
        }

        public int Ticks { get; private set; }
    }
}
