using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
	/// <summary>
	/// Edits the HTTP headers of objects; on OK the edited values stand in Controller.Model.
	/// </summary>
	internal class ObjectHeadersForm : Form
	{
		private readonly TextBox[] m_boxes = new TextBox[5];

		public ObjectHeadersController Controller { get; private set; }

		public ObjectHeadersForm(string contentType, string contentEncoding, string contentLanguage, string cacheControl, string contentDisposition, bool isReadOnly)
		{
			Controller = new ObjectHeadersController(contentType, contentEncoding, contentLanguage, cacheControl, contentDisposition, isReadOnly);

			Text = "HTTP Headers";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(420, 210);

			var labels = new[] { "Content-Type:", "Content-Encoding:", "Content-Language:", "Cache-Control:", "Content-Disposition:" };
			var values = new[] { contentType, contentEncoding, contentLanguage, cacheControl, contentDisposition };
			for (int i = 0; i < labels.Length; i++)
			{
				Controls.Add(new Label { Text = labels[i], Left = 10, Top = 14 + i * 30, Width = 130 });
				m_boxes[i] = new TextBox { Text = values[i], Left = 145, Top = 10 + i * 30, Width = 260, ReadOnly = isReadOnly };
				Controls.Add(m_boxes[i]);
			}

			var okButton = new Button { Text = "OK", Left = 245, Top = 172, DialogResult = DialogResult.OK, Enabled = !isReadOnly };
			var cancelButton = new Button { Text = "Cancel", Left = 330, Top = 172, DialogResult = DialogResult.Cancel };
			okButton.Click += okButton_Click;
			Controls.Add(okButton);
			Controls.Add(cancelButton);
			AcceptButton = okButton;
			CancelButton = cancelButton;
			FormHelper.Init(this);
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			var model = Controller.Model;
			model.ContentType = m_boxes[0].Text.Trim();
			model.ContentEncoding = m_boxes[1].Text.Trim();
			model.ContentLanguage = m_boxes[2].Text.Trim();
			model.CacheControl = m_boxes[3].Text.Trim();
			model.ContentDisposition = m_boxes[4].Text.Trim();
		}
	}
}
