using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.Common.Interop
{
	/// <summary>A command button of a TaskDialog: a main text and an optional note below it.</summary>
	public class TaskDialogCommandLink
	{
		public TaskDialogCommandLink(string name, string text, string instruction)
		{
			Name = name;
			Text = text;
			Instruction = instruction;
		}

		public string Name { get; }

		public string Text { get; set; }

		public string Instruction { get; set; }

		public event EventHandler Click;

		internal void OnClick()
		{
			Click?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// The task dialog built on a Windows Forms form (the comctl32 TaskDialogIndirect is not
	/// everywhere): instruction, text, command links, standard buttons and a footer check box.
	/// </summary>
	public class TaskDialog : IDisposable
	{
		private Form form;
		private CheckBox footerCheckBox;
		private TaskDialogResult result;

		public TaskDialog()
		{
			Controls = new Collection<TaskDialogCommandLink>();
		}

		public string Caption { get; set; }

		public string InstructionText { get; set; }

		public string Text { get; set; }

		public TaskDialogStandardIcon Icon { get; set; }

		public TaskDialogStandardButton StandardButtons { get; set; }

		/// <summary>Allows Escape and the close box, which give Cancel.</summary>
		public bool Cancelable { get; set; }

		public TaskDialogExpandedDetailsLocation ExpansionMode { get; set; }

		public string FooterCheckBoxText { get; set; }

		public bool? FooterCheckBoxChecked { get; set; }

		public Collection<TaskDialogCommandLink> Controls { get; }

		public TaskDialogResult Show(IWin32Window owner)
		{
			result = Cancelable ? TaskDialogResult.Cancel : TaskDialogResult.None;
			using (form = BuildForm())
			{
				if (owner == null || owner.Handle == IntPtr.Zero)
				{
					form.StartPosition = FormStartPosition.CenterScreen;
					form.ShowDialog();
				}
				else
				{
					form.ShowDialog(owner);
				}
				if (footerCheckBox != null)
				{
					FooterCheckBoxChecked = footerCheckBox.Checked;
				}
			}
			form = null;
			return result;
		}

		/// <summary>Closes the shown dialog, making Show return result.</summary>
		public void Close(TaskDialogResult result)
		{
			this.result = result;
			form?.Close();
		}

		public void Dispose()
		{
			form?.Dispose();
		}

		private Form BuildForm()
		{
			var dialog = new Form
			{
				Text = Caption ?? string.Empty,
				FormBorderStyle = FormBorderStyle.FixedDialog,
				StartPosition = FormStartPosition.CenterParent,
				MinimizeBox = false,
				MaximizeBox = false,
				ShowInTaskbar = false,
				ControlBox = Cancelable,
				AutoSize = true,
				AutoSizeMode = AutoSizeMode.GrowAndShrink,
				Padding = new Padding(10),
			};
			var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, WrapContents = false, Dock = DockStyle.Fill };
			var header = new FlowLayoutPanel { FlowDirection = FlowDirection.LeftToRight, AutoSize = true, WrapContents = false };
			var icon = GetIcon(Icon);
			if (icon != null)
			{
				header.Controls.Add(new PictureBox { Image = icon.ToBitmap(), SizeMode = PictureBoxSizeMode.AutoSize });
			}
			var texts = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, WrapContents = false };
			if (!string.IsNullOrEmpty(InstructionText))
			{
				texts.Controls.Add(new Label { Text = InstructionText, AutoSize = true, MaximumSize = new Size(420, 0), Font = new Font(dialog.Font.FontFamily, dialog.Font.Size * 1.2f, FontStyle.Bold) });
			}
			if (!string.IsNullOrEmpty(Text))
			{
				texts.Controls.Add(new Label { Text = Text, AutoSize = true, MaximumSize = new Size(420, 0) });
			}
			header.Controls.Add(texts);
			panel.Controls.Add(header);

			foreach (var link in Controls)
			{
				var current = link;
				var button = new Button
				{
					Text = string.IsNullOrEmpty(link.Instruction) ? link.Text : link.Text + "\n" + link.Instruction,
					TextAlign = ContentAlignment.MiddleLeft,
					AutoSize = true,
					MinimumSize = new Size(420, 0),
					Margin = new Padding(40, 3, 3, 3),
				};
				button.Click += (sender, e) => current.OnClick();
				panel.Controls.Add(button);
			}

			var footer = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, WrapContents = false, MinimumSize = new Size(460, 0) };
			foreach (var pair in new[]
			{
				Tuple.Create(TaskDialogStandardButton.Cancel, TaskDialogResult.Cancel, "Cancel"),
				Tuple.Create(TaskDialogStandardButton.Close, TaskDialogResult.Close, "Close"),
				Tuple.Create(TaskDialogStandardButton.Retry, TaskDialogResult.Retry, "Retry"),
				Tuple.Create(TaskDialogStandardButton.No, TaskDialogResult.No, "No"),
				Tuple.Create(TaskDialogStandardButton.Yes, TaskDialogResult.Yes, "Yes"),
				Tuple.Create(TaskDialogStandardButton.Ok, TaskDialogResult.Ok, "OK"),
			})
			{
				if ((StandardButtons & pair.Item1) != 0)
				{
					var value = pair.Item2;
					var button = new Button { Text = pair.Item3, AutoSize = true };
					button.Click += (sender, e) => Close(value);
					footer.Controls.Add(button);
					if (value == TaskDialogResult.Cancel)
					{
						dialog.CancelButton = button;
					}
				}
			}
			if (!string.IsNullOrEmpty(FooterCheckBoxText) && ExpansionMode != TaskDialogExpandedDetailsLocation.Hide)
			{
				footerCheckBox = new CheckBox { Text = FooterCheckBoxText, AutoSize = true, Checked = FooterCheckBoxChecked == true };
				footer.Controls.Add(footerCheckBox);
			}
			panel.Controls.Add(footer);
			dialog.Controls.Add(panel);

			// Escape closes a cancelable dialog even when it has no Cancel button.
			dialog.KeyPreview = true;
			dialog.KeyDown += (sender, e) =>
			{
				if (e.KeyCode == Keys.Escape && Cancelable)
				{
					Close(TaskDialogResult.Cancel);
				}
			};
			dialog.FormClosing += (sender, e) =>
			{
				if (!Cancelable && result == TaskDialogResult.None && e.CloseReason == CloseReason.UserClosing)
				{
					e.Cancel = true;
				}
			};
			return dialog;
		}

		private static Icon GetIcon(TaskDialogStandardIcon icon)
		{
			switch (icon)
			{
				case TaskDialogStandardIcon.Information:
					return SystemIcons.Information;
				case TaskDialogStandardIcon.Question:
					return SystemIcons.Question;
				case TaskDialogStandardIcon.Warning:
					return SystemIcons.Warning;
				case TaskDialogStandardIcon.Error:
					return SystemIcons.Error;
				case TaskDialogStandardIcon.Shield:
					return SystemIcons.Shield;
				default:
					return null;
			}
		}
	}
}
