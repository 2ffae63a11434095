/*
 * Shows modal task dialogs that ask how to upload a VHD or how to handle a name clash with an
 * existing file or blob, and turns the user's choice into a DialogResult. Each method builds a
 * dialog, attaches command links whose Click handlers store a code in a captured local and close
 * the dialog with Ok, then shows it. A Cancel result from Show replaces whatever code was stored.
 * The two conflict methods also report the footer checkbox through applyToAll. Callers must read
 * the codes as reused meanings; for example, Retry means page blob in one dialog and
 * snapshot-then-overwrite in another, and Ignore always means skip.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using TalraRo.CloudXplorer.Common.Interop;

namespace TalraRo.CloudXplorer.AzureBlobs.UI {

	internal static class TaskDialogHelper {

		/// <summary>
		/// Returns OK for block blob, Retry for page blob, Ignore for skip, and Cancel when the
		/// dialog is cancelled.
		/// </summary>
		public static DialogResult RequestUploadVhd(IWin32Window owner, string name) {

			// Stays None if Show returns a result other than Cancel without any link having been
			// clicked.
			var result = DialogResult.None;

			using (var taskDialog = new TaskDialog {
				Cancelable = true,
				Icon = TaskDialogStandardIcon.Question,
				Caption = Resources.UploadVhdCaption,
				InstructionText = string.Format(
					Resources.UploadVhdInstruction,
					name
				),
				Text = Resources.UploadVhdText,
				StandardButtons = TaskDialogStandardButton.Cancel
			}) {

				var buttonBlockBlob = new TaskDialogCommandLink(
					"AsBlockBlob",
					Resources.UploadVhdAsBlockBlobText.Replace(@"\n", "\n"),
					string.Empty
				);

				buttonBlockBlob.Click += (sender, e) => {
					// The code is stored before Close so it is already set when Show returns
					// below.
					result = DialogResult.OK;
					taskDialog.Close(TaskDialogResult.Ok);
				};

				var buttonPageBlob = new TaskDialogCommandLink("AsPageBlob",
					Resources.UploadVhdAsPageBlobText.Replace(@"\n", "\n"),
					string.Empty
				);

				buttonPageBlob.Click += (sender, e) => {
					result = DialogResult.Retry;
					taskDialog.Close(TaskDialogResult.Ok);
				};

				var buttonSkip = new TaskDialogCommandLink(
					"Skip",
					Resources.UploadVhdSkipText.Replace(@"\n", "\n"),
					string.Empty
				);

				buttonSkip.Click += (sender, e) => {
					result = DialogResult.Ignore;
					taskDialog.Close(TaskDialogResult.Ok);
				};

				// The order of these calls does not affect the mapping: block blob still maps to
				// OK and page blob to Retry.
				taskDialog.Controls.Add(buttonPageBlob);
				taskDialog.Controls.Add(buttonBlockBlob);
				taskDialog.Controls.Add(buttonSkip);

				var taskDialogResult = taskDialog.Show(owner);

				// Every link closes with Ok, so a Cancel here comes only from the Cancel button or
				// from cancelling the dialog, and it overrides any stored code.
				if (taskDialogResult == TaskDialogResult.Cancel) {
					result = DialogResult.Cancel;
				}

				return result;
			}
		}

		/// <summary>
		/// Returns OK to overwrite, Ignore to skip, or Cancel.
		/// </summary>
		public static DialogResult RequestOverwriteFile(IWin32Window owner, object target, out bool applyToAll) {

			var result = DialogResult.None;

			using (var taskDialog = new TaskDialog {
				Cancelable = true,
				Icon = TaskDialogStandardIcon.Information,
				Caption = Resources.FileAlreadyExistsCaption,
				InstructionText = string.Format(
					Resources.FileAlreadyExistsInstruction,
					target
				),
				Text = Resources.FileAlreadyExistsText,
				FooterCheckBoxText = Resources.ApplyToAllConflicts,
				StandardButtons = TaskDialogStandardButton.Cancel,
				ExpansionMode = TaskDialogExpandedDetailsLocation.ExpandFooter
			}) {


				var buttonOverwrite = new TaskDialogCommandLink(
					"Overwrite",
					Resources.FileAlreadyExistsOverwriteText.Replace(@"\n", "\n"),
					string.Empty
				);

				buttonOverwrite.Click += (sender, e) => {
					result = DialogResult.OK;
					taskDialog.Close(TaskDialogResult.Ok);
				};

				var buttonSkip = new TaskDialogCommandLink(
					"Skip",
					Resources.FileAlreadyExistsSkipText.Replace(@"\n", "\n"),
					string.Empty
				);

				buttonSkip.Click += (sender, e) => {
					result = DialogResult.Ignore;
					taskDialog.Close(TaskDialogResult.Ok);
				};

				taskDialog.Controls.Add(buttonOverwrite);
				taskDialog.Controls.Add(buttonSkip);

				var taskDialogResult = taskDialog.Show(owner);

				if (taskDialogResult == TaskDialogResult.Cancel) {
					result = DialogResult.Cancel;
				}

				// The checkbox state is nullable, and null counts as unchecked. applyToAll is set
				// even when the dialog was cancelled.
				applyToAll = (taskDialog.FooterCheckBoxChecked.HasValue && taskDialog.FooterCheckBoxChecked.Value);

				return result;

			}

		}

		/// <summary>
		/// Returns No to resume, Retry to snapshot then overwrite, OK to overwrite, Ignore to skip,
		/// or Cancel. The target is formatted into both the instruction and the body text.
		/// </summary>
		public static DialogResult RequestOverwriteBlob(IWin32Window owner, object target, bool resume, out bool applyToAll) {

			var result = DialogResult.None;

			using (var taskDialog = new TaskDialog {
				Cancelable = true,
				Icon = TaskDialogStandardIcon.Information,
				Caption = Resources.BlobAlreadyExistsCaption,
				InstructionText = string.Format(
					Resources.BlobAlreadyExistsInstruction,
					target
				),
				Text = string.Format(Resources.BlobAlreadyExistsText, target),
				FooterCheckBoxText = Resources.ApplyToAllConflicts,
				StandardButtons = TaskDialogStandardButton.Cancel,
				ExpansionMode = TaskDialogExpandedDetailsLocation.ExpandFooter
			}) {

				var buttonResume = new TaskDialogCommandLink(
					"Resume",
					Resources.BlobAlreadyExistsResumeText.Replace(@"\n", "\n"),
					string.Empty
				);

				buttonResume.Click += (sender, e) => {
					result = DialogResult.No;
					taskDialog.Close(TaskDialogResult.Ok);
				};

				var buttonSnapshotOverwrite = new TaskDialogCommandLink(
					"SnapshotOverwrite",
					Resources.BlobAlreadyExistsSnapshotOverwriteText.Replace(@"\n", "\n"),
					string.Empty
				);

				buttonSnapshotOverwrite.Click += (sender, e) => {
					result = DialogResult.Retry;
					taskDialog.Close(TaskDialogResult.Ok);
				};

				var buttonOverwrite = new TaskDialogCommandLink(
					"Overwrite",
					Resources.BlobAlreadyExistsOverwriteText.Replace(@"\n", "\n"),
					string.Empty
				);

				buttonOverwrite.Click += (sender, e) => {
					result = DialogResult.OK;
					taskDialog.Close(TaskDialogResult.Ok);
				};

				var buttonSkip = new TaskDialogCommandLink(
					"Skip",
					Resources.BlobAlreadyExistsSkipText.Replace(@"\n", "\n"),
					string.Empty
				);

				buttonSkip.Click += (sender, e) => {
					result = DialogResult.Ignore;
					taskDialog.Close(TaskDialogResult.Ok);
				};

				// The Resume link is offered only when the caller passes resume as true, so No can
				// be returned only in that case.
				if (resume) {
					taskDialog.Controls.Add(buttonResume);
				}

				taskDialog.Controls.Add(buttonSnapshotOverwrite);
				taskDialog.Controls.Add(buttonOverwrite);
				taskDialog.Controls.Add(buttonSkip);

				var taskDialogResult = taskDialog.Show(owner);

				if (taskDialogResult == TaskDialogResult.Cancel) {
					result = DialogResult.Cancel;
				}

				// As in the file dialog, a null checkbox state gives false, and the value is
				// reported whatever button ended the dialog.
				applyToAll = (taskDialog.FooterCheckBoxChecked.HasValue && taskDialog.FooterCheckBoxChecked.Value);

				return result;

			}

		}

	}
}
