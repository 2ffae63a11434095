using System.Drawing;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Azure.DataLake.Properties;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.Azure.DataLake.UI
{
    /// <summary>
    /// The plain layout of the file and folder property forms: one read-only row a property and a
    /// Close button.
    /// </summary>
    internal class PropertiesFormBase : Form
    {
        private readonly TableLayoutPanel m_table;

        protected PropertiesFormBase()
        {
            this.Text = Resources.Properties;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(420, 200);
            this.KeyPreview = true;
            this.KeyDown += (s, e) => { if (e.KeyData == Keys.Escape) this.Close(); };

            m_table = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2, Padding = new Padding(8) };
            m_table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 90));
            m_table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

            var closeButton = new Button { Name = "closeButton", Text = Resources.Close, DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Size = new Size(90, 26) };
            closeButton.Location = new Point(this.ClientSize.Width - closeButton.Width - 12, this.ClientSize.Height - closeButton.Height - 12);
            closeButton.Click += (s, e) => this.Close();

            this.Controls.Add(m_table);
            this.Controls.Add(closeButton);
            this.CancelButton = closeButton;
            FormHelper.Init(this);
        }

        protected TextBox AddRow(string name, string label)
        {
            var textBox = new TextBox { Name = name, ReadOnly = true, Dock = DockStyle.Fill };
            m_table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            m_table.Controls.Add(textBox);
            return textBox;
        }
    }
}
