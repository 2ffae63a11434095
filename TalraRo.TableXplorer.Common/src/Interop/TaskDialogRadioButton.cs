/*
 * A radio-button variant of the task dialog button; its constructor only forwards name and text to
 * the base.
 */
namespace TalraRo.TableXplorer.Common.Interop
{
    class TaskDialogRadioButton : TaskDialogButtonBase
    {
        public TaskDialogRadioButton(string name, string text)
            : base(name, text)
        {
        }
    }
}
