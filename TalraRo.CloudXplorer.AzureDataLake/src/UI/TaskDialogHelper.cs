using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Azure.DataLake.Properties;

namespace TalraRo.CloudXplorer.Azure.DataLake.UI
{
    /// <summary>
    /// Conflict prompts map choices to DialogResult: OK overwrite, Ignore skip, Cancel abort.
    /// </summary>
    internal static class TaskDialogHelper
    {
        public static DialogResult RequestOverwriteFile(IWin32Window owner, object target, out bool applyToAll)
        {
            return Request(owner, Resources.FileAlreadyExistsCaption, string.Format(Resources.FileAlreadyExistsInstruction, target),
                Resources.FileAlreadyExistsText, Resources.FileAlreadyExistsOverwriteText, Resources.FileAlreadyExistsSkipText, out applyToAll);
        }

        public static DialogResult RequestOverwriteItem(IWin32Window owner, object target, out bool applyToAll)
        {
            return Request(owner, Resources.ItemAlreadyExistsCaption, string.Format(Resources.ItemAlreadyExistsInstruction, target),
                Resources.ItemAlreadyExistsText, Resources.ItemAlreadyExistsOverwriteText, Resources.ItemAlreadyExistsSkipText, out applyToAll);
        }

        /// <summary>
        /// Returns OK for overwrite, Ignore for skip, Cancel when cancelled, and None if closed
        /// otherwise without a choice.
        /// </summary>
        private static DialogResult Request(IWin32Window owner, string caption, string instruction, string text,
            string overwriteText, string skipText, out bool applyToAll)
        {
            var result = DialogResult.None;

            using (var taskDialog = new TaskDialog
            {
                Cancelable = true,
                Icon = TaskDialogStandardIcon.Question,
                Caption = caption,
                InstructionText = instruction,
                Text = text,
                FooterCheckBoxText = Resources.ApplyToAllConflicts,
                StandardButtons = TaskDialogStandardButton.Cancel,
                ExpansionMode = TaskDialogExpandedDetailsLocation.ExpandFooter
            })
            {
                var overwriteButton = new TaskDialogCommandLink("Overwrite", overwriteText, string.Empty);
                overwriteButton.Click += (sender, e) =>
                {
                    result = DialogResult.OK;
                    taskDialog.Close(TaskDialogResult.Ok);
                };

                var skipButton = new TaskDialogCommandLink("Skip", skipText, string.Empty);
                skipButton.Click += (sender, e) =>
                {
                    result = DialogResult.Ignore;
                    taskDialog.Close(TaskDialogResult.Ok);
                };

                taskDialog.Controls.Add(overwriteButton);
                taskDialog.Controls.Add(skipButton);

                if (taskDialog.Show(owner) == TaskDialogResult.Cancel)
                {
                    result = DialogResult.Cancel;
                }

                applyToAll = taskDialog.FooterCheckBoxChecked.HasValue && taskDialog.FooterCheckBoxChecked.Value;
            }

            return result;
        }
    }
}
