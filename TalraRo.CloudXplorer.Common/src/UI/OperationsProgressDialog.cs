using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Common.UI
{
	/// <summary>
	/// The progress window of a long operation, shown modeless by ShowDialog while the work runs and
	/// closed by CloseDialog. Set its members on the UI thread.
	/// </summary>
	public class OperationsProgressDialog : IDisposable
	{
		private readonly Form form;
		private readonly Label actionLabel = new Label { AutoSize = true, MaximumSize = new Size(460, 0) };
		private readonly Label itemLabel = new Label { AutoSize = true, MaximumSize = new Size(460, 0) };
		private readonly Label countLabel = new Label { AutoSize = true };
		private readonly Label timeLabel = new Label { AutoSize = true };
		private readonly ProgressBar progressBar = new ProgressBar { Width = 460, Maximum = 100 };
		private readonly Timer timer = new Timer { Interval = 1000 };
		private readonly Stopwatch stopwatch = new Stopwatch();
		private OperationMode mode;
		private OperationAction action;
		private ulong value, totalValue, count, totalCount, size, totalSize;
		private string itemPath, sourcePath, targetPath;

		public OperationsProgressDialog()
		{
			form = new Form
			{
				FormBorderStyle = FormBorderStyle.FixedDialog,
				StartPosition = FormStartPosition.CenterParent,
				MinimizeBox = false,
				MaximizeBox = false,
				ShowInTaskbar = false,
				AutoSize = true,
				AutoSizeMode = AutoSizeMode.GrowAndShrink,
				Padding = new Padding(10),
			};
			var cancelButton = new Button { Text = "Cancel", Anchor = AnchorStyles.Right };
			cancelButton.Click += (sender, e) => IsCancelled = true;
			var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, WrapContents = false, Dock = DockStyle.Fill };
			panel.Controls.AddRange(new Control[] { actionLabel, itemLabel, progressBar, countLabel, timeLabel, cancelButton });
			form.Controls.Add(panel);
			form.CancelButton = cancelButton;
			// Closing the window by hand cancels the operation; the work closes it with CloseDialog.
			form.FormClosing += (sender, e) =>
			{
				if (e.CloseReason == CloseReason.UserClosing && !closing)
				{
					IsCancelled = true;
					e.Cancel = true;
				}
			};
			timer.Tick += (sender, e) => UpdateTexts();
			// Plug-ins find the dialog from its window handle.
			form.Tag = this;
			ShowsTimeRemaining = true;
			DisplaysTargetPath = true;
			stopwatch.Start();
		}

		private bool closing;

		/// <summary>The window, as owner of the prompts shown during the operation.</summary>
		public IWin32Window Handle => form;

		public HandleRef HandleRef => new HandleRef(form, form.Handle);

		public OperationMode Mode { get => mode; set { mode = value; UpdateTexts(); } }

		public OperationAction Action { get => action; set { action = value; UpdateTexts(); } }

		public bool IsCancelled { get; set; }

		public ulong Value { get => value; set { this.value = value; UpdateTexts(); } }

		public ulong TotalValue { get => totalValue; set { totalValue = value; UpdateTexts(); } }

		public ulong Count { get => count; set { count = value; UpdateTexts(); } }

		public ulong TotalCount { get => totalCount; set { totalCount = value; UpdateTexts(); } }

		public ulong Size { get => size; set { size = value; UpdateTexts(); } }

		public ulong TotalSize { get => totalSize; set { totalSize = value; UpdateTexts(); } }

		/// <summary>The item being worked on.</summary>
		public string ItemPath { get => itemPath; set { itemPath = value; UpdateTexts(); } }

		public string SourcePath { get => sourcePath; set { sourcePath = value; UpdateTexts(); } }

		public string TargetPath { get => targetPath; set { targetPath = value; UpdateTexts(); } }

		public bool ShowsTimeRemaining { get; set; }

		public bool DisplaysTargetPath { get; set; }

		public bool EstimatesTimeRemaining { get; set; }

		public object Source { get; set; }

		public object Item { get; set; }

		/// <summary>The time the timer has run since the last ResetTimer.</summary>
		public TimeSpan ElapsedTime => stopwatch.Elapsed;

		public void ShowDialog(IWin32Window owner)
		{
			timer.Start();
			UpdateTexts();
			if (owner == null || owner.Handle == IntPtr.Zero)
			{
				form.StartPosition = FormStartPosition.CenterScreen;
				form.Show();
			}
			else
			{
				form.Show(owner);
			}
		}

		public void CloseDialog()
		{
			timer.Stop();
			closing = true;
			form.Close();
		}

		public void SuspendTimer()
		{
			stopwatch.Stop();
		}

		public void ResumeTimer()
		{
			stopwatch.Start();
		}

		public void ResetTimer()
		{
			stopwatch.Restart();
		}

		public void Dispose()
		{
			timer.Dispose();
			form.Dispose();
		}

		private void UpdateTexts()
		{
			if (form.IsDisposed)
			{
				return;
			}
			// The title names the action in words, from the resource of the action's name.
			form.Text = action == OperationAction.None ? string.Empty : Properties.Resources.ResourceManager.GetString(action.ToString(), Properties.Resources.Culture);
			var where = DisplaysTargetPath && !string.IsNullOrEmpty(targetPath) ? sourcePath + " -> " + targetPath : sourcePath;
			actionLabel.Text = mode == OperationMode.Preflight ? "Preparing... " + where : where;
			itemLabel.Text = itemPath ?? string.Empty;
			progressBar.Style = mode == OperationMode.Run && totalValue > 0 ? ProgressBarStyle.Continuous : ProgressBarStyle.Marquee;
			progressBar.Value = totalValue > 0 ? (int)(Math.Min(value, totalValue) * 100 / totalValue) : 0;
			countLabel.Text = totalCount > 0 || totalSize > 0
				? string.Format("{0} / {1} ({2} / {3})", count, totalCount, FormatHelper.FormatSize((long)size, false), FormatHelper.FormatSize((long)totalSize, false))
				: string.Empty;
			timeLabel.Text = ShowsTimeRemaining && mode == OperationMode.Run && value > 0 && totalValue > value
				? "Time remaining: " + TimeSpan.FromSeconds((int)(stopwatch.Elapsed.TotalSeconds * (totalValue - value) / value))
				: (mode == OperationMode.ErrorsHalted ? "Halted" : string.Empty);
		}
	}
}
