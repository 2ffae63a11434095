/*
 * Shows modal task dialogs that ask the user how to handle a missing or changed table entity, and
 * turns the chosen command link into a WinForms DialogResult. Each method keeps a local result
 * that the link click handlers set before closing the dialog with Ok, so only a Cancel outcome
 * from Show has to overwrite it. The missing-entity dialog maps Insert to Retry and Ignore to
 * Ignore. The changed-entity dialog maps Overwrite to Ignore, Merge to Retry and Refresh to Abort,
 * so callers must test for these values rather than the link names.
 */
using System;
using System.Windows.Forms;

using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Common.Interop;

namespace TalraRo.TableXplorer.Azure.Helpers
{
    internal class TaskDialogHelper
    {
        public static DialogResult RequestMissingEntity(IWin32Window owner, TableEntity entity)
        {
            // Stays None unless a link handler or the Cancel check below sets it.
            var result = DialogResult.None;

            using (var dialog = new TaskDialog())
            {
                dialog.Cancelable = true;

                dialog.Icon = TaskDialogStandardIcon.Question;
                dialog.Caption = Resources.EntityMissingCaption;
                // The entity is inserted into the resource's format placeholder through its
                // ToString.
                dialog.InstructionText = string.Format(Resources.EntityMissingInstruction, entity);
                dialog.Text = Resources.EntityMissingText;
                dialog.StandardButtons = TaskDialogStandardButton.Cancel;

                dialog.ExpansionMode = TaskDialogExpandedDetailsLocation.ExpandFooter;

                // The resource text holds a literal backslash-n pair, which Replace turns into a
                // real newline in the link's text.
                var commandLink1 = new TaskDialogCommandLink("Insert", Resources.EntityMissingInsertText.Replace("\\n", "\n"), string.Empty);
                commandLink1.Click += (sender, e) =>
                    {
                        result = DialogResult.Retry;
                        dialog.Close(TaskDialogResult.Ok);
                    };

                var commandLink2 = new TaskDialogCommandLink("Ignore", Resources.EntityMissingIgnoreText.Replace("\\n", "\n"), string.Empty);
                commandLink2.Click += (sender, e) =>
                {
                    result = DialogResult.Ignore;
                    dialog.Close(TaskDialogResult.Ok);
                };

                dialog.Controls.Add(commandLink1);
                dialog.Controls.Add(commandLink2);

                var dialogResult = dialog.Show(owner);
                // A link click closes with Ok and keeps its handler's result, while the standard
                // Cancel button yields Cancel here.
                if (dialogResult == TaskDialogResult.Cancel)
                {
                    result = DialogResult.Cancel;
                }

                return result;
            }
        }

        /// <summary>
        /// Follows the same pattern with three links. For example, choosing Merge sets Retry,
        /// closes the dialog with Ok, and Retry is returned.
        /// </summary>
        public static DialogResult RequestOverwriteEntity(IWin32Window owner, TableEntity entity)
        {
            var result = DialogResult.None;

            using (var dialog = new TaskDialog())
            {
                dialog.Cancelable = true;

                dialog.Icon = TaskDialogStandardIcon.Question;
                dialog.Caption = Resources.EntityChangedCaption;
                dialog.InstructionText = string.Format(Resources.EntityChangedInstruction, entity);
                dialog.Text = Resources.EntityChangedText;
                dialog.StandardButtons = TaskDialogStandardButton.Cancel;

                dialog.ExpansionMode = TaskDialogExpandedDetailsLocation.ExpandFooter;

                var commandLink1 = new TaskDialogCommandLink("Overwrite", Resources.EntityChangedOverwriteText.Replace("\\n", "\n"), string.Empty);
                commandLink1.Click += (sender, e) =>
                {
                    result = DialogResult.Ignore;
                    dialog.Close(TaskDialogResult.Ok);
                };

                var commandLink2 = new TaskDialogCommandLink("Merge", Resources.EntityChangedMergeText.Replace("\\n", "\n"), string.Empty);
                commandLink2.Click += (sender, e) =>
                {
                    result = DialogResult.Retry;
                    dialog.Close(TaskDialogResult.Ok);
                };

                var commandLink3 = new TaskDialogCommandLink("Refresh", Resources.EntityChangedRefreshText.Replace("\\n", "\n"), string.Empty);
                commandLink3.Click += (sender, e) =>
                {
                    result = DialogResult.Abort;
                    dialog.Close(TaskDialogResult.Ok);
                };

                dialog.Controls.Add(commandLink1);
                dialog.Controls.Add(commandLink2);
                dialog.Controls.Add(commandLink3);

                var dialogResult = dialog.Show(owner);
                if (dialogResult == TaskDialogResult.Cancel)
                {
                    result = DialogResult.Cancel;
                }

                return result;
            }
        }
    }
}
