/*
 * Shows conflict prompts when a file or item already exists at a target, offering overwrite, skip
 * and, for items, resume. Each command link's click handler stores a DialogResult in a captured
 * local and closes the dialog with Ok. A Cancel result from the dialog overrides that choice. The
 * footer check box tells the caller to apply the same answer to all remaining conflicts.
 */
using System;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
	using Common.Interop;
	using GoogleDrive.Properties;

	internal static class TaskDialogHelper
	{
		/// <summary>
		/// Maps the choices to results: Overwrite gives OK, Skip gives Ignore, Cancel gives Cancel.
		/// </summary>
		public static DialogResult RequestOverwriteFile(IWin32Window owner, object target, out bool applyToAll)
		{
			// This stays None if the dialog closes with a result other than Cancel and no link was
			// clicked.
			var result = DialogResult.None;

			using (var td = new TaskDialog
							{
								Cancelable = true,
								Icon = TaskDialogStandardIcon.Information,
								Caption = Resources.FileAlreadyExistsCaption,
								InstructionText = string.Format(Resources.FileAlreadyExistsInstruction, target),
								Text = Resources.FileAlreadyExistsText,
								FooterCheckBoxText = Resources.ApplyToAllConflicts,
								StandardButtons = TaskDialogStandardButton.Cancel,
								ExpansionMode = TaskDialogExpandedDetailsLocation.ExpandFooter
							})
			{
				// Replace turns literal backslash-n sequences in the resource text into real line
				// breaks.
				var overwrite = new TaskDialogCommandLink("Overwrite", Resources.FileAlreadyExistsOverwriteText.Replace(@"\n", "\n"), string.Empty);
				overwrite.Click += (sender, e) =>
								   {
									   result = DialogResult.OK;
									   td.Close(TaskDialogResult.Ok);
								   };

				var skip = new TaskDialogCommandLink("Skip", Resources.FileAlreadyExistsSkipText.Replace(@"\n", "\n"), string.Empty);
				skip.Click += (sender, e) =>
							  {
								  result = DialogResult.Ignore;
								  td.Close(TaskDialogResult.Ok);
							  };

				td.Controls.Add(overwrite);
				td.Controls.Add(skip);

				var buttonResult = td.Show(owner);
				// The links close with Ok, so this branch is reached only by a Cancel result from
				// the dialog itself.
				if (buttonResult == TaskDialogResult.Cancel)
				{
					result = DialogResult.Cancel;
				}

				// A check box state without a value counts as unchecked.
				applyToAll = td.FooterCheckBoxChecked.HasValue && td.FooterCheckBoxChecked.Value;
				return result;
			}
		}

		/// <summary>
		/// Works like RequestOverwriteFile but adds a Resume link that gives No. That link is added
		/// only when resume is true, so otherwise No is never returned.
		/// </summary>
		public static DialogResult RequestOverwriteItem(IWin32Window owner, object target, bool resume, out bool applyToAll)
		{
			var result = DialogResult.None;

			using (var td = new TaskDialog
			{
				Cancelable = true,
				Icon = TaskDialogStandardIcon.Information,
				Caption = Resources.ItemAlreadyExistsCaption,
				InstructionText = string.Format(Resources.ItemAlreadyExistsInstruction, target),
				Text = Resources.ItemAlreadyExistsText,
				FooterCheckBoxText = Resources.ApplyToAllConflicts,
				StandardButtons = TaskDialogStandardButton.Cancel,
				ExpansionMode = TaskDialogExpandedDetailsLocation.ExpandFooter
			})
			{
				var resumeLink = new TaskDialogCommandLink("Resume", Resources.ItemAlreadyExistsResumeText.Replace(@"\n", "\n"), string.Empty);
				resumeLink.Click += (sender, e) =>
								   {
									   result = DialogResult.No;
									   td.Close(TaskDialogResult.Ok);
								   };

				var overwrite = new TaskDialogCommandLink("Overwrite", Resources.ItemAlreadyExistsOverwriteText.Replace(@"\n", "\n"), string.Empty);
				overwrite.Click += (sender, e) =>
				{
					result = DialogResult.OK;
					td.Close(TaskDialogResult.Ok);
				};

				var skip = new TaskDialogCommandLink("Skip", Resources.ItemAlreadyExistsSkipText.Replace(@"\n", "\n"), string.Empty);
				skip.Click += (sender, e) =>
				{
					result = DialogResult.Ignore;
					td.Close(TaskDialogResult.Ok);
				};

				if (resume)
					td.Controls.Add(resumeLink);
				td.Controls.Add(overwrite);
				td.Controls.Add(skip);

				var buttonResult = td.Show(owner);
				if (buttonResult == TaskDialogResult.Cancel)
				{
					result = DialogResult.Cancel;
				}

				applyToAll = td.FooterCheckBoxChecked.HasValue && td.FooterCheckBoxChecked.Value;
				return result;
			}
		}

	}
}
