using System;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.Common.UI
{
	/// <summary>Picks a local folder; the Windows Forms dialog behind it cannot be derived from.</summary>
	public class FolderBrowserDialog : IDisposable
	{
		private readonly System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();

		public string Description { get => dialog.Description; set => dialog.Description = value; }

		public string SelectedPath { get => dialog.SelectedPath; set => dialog.SelectedPath = value; }

		public bool ShowNewFolderButton { get => dialog.ShowNewFolderButton; set => dialog.ShowNewFolderButton = value; }

		public Environment.SpecialFolder RootFolder { get => dialog.RootFolder; set => dialog.RootFolder = value; }

		/// <summary>The description is the only text the dialog shows, so it serves as its title too.</summary>
		public bool UseDescriptionForTitle { get; set; }

		public DialogResult ShowDialog()
		{
			return dialog.ShowDialog();
		}

		public DialogResult ShowDialog(IWin32Window owner)
		{
			return dialog.ShowDialog(owner);
		}

		public void Dispose()
		{
			dialog.Dispose();
		}
	}
}
