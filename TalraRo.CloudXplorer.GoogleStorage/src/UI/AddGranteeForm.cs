/*
 * One-field dialog that asks for a grantee. OK stays disabled while the text is blank. On OK the
 * trimmed text is stored in Controller.Model.Grantee and the form closes with DialogResult.OK.
 */
using System;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
	using TalraRo.CloudXplorer.Common;

	partial class AddGranteeForm : Form
	{
		#region Public Properties

		public AddGranteeController Controller { get; private set; }

		#endregion
		#region Constructors

		public AddGranteeForm()
		{
			InitializeComponent();

			FormHelper.Init(this);

			Controller = new AddGranteeController();
		}

		#endregion
		#region Message Handlers

		private void textBox_TextChanged(object sender, EventArgs e)
		{
			// Whitespace alone does not enable OK.
			okButton.Enabled = textBox.Text.Trim().Length > 0;
		}

		#endregion
		#region Form Event Handlers

		private void AddGranteeForm_Load(object sender, EventArgs e)
		{
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			var model = Controller.Model;
			model.Grantee = textBox.Text.Trim();

			DialogResult = DialogResult.OK;
			Close();
		}
		#endregion
	}
}
