/*
 * A plain settable holder for a single exception object.
 */
using System;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.UI
{
    internal class FatalExceptionModel
    {
        public Exception Exception { get; set; }
    }
}
