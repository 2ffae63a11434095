using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.UI
{
    /// <summary>
    /// Options dialog: deletion guard, mount point expansion and transfer parallelism. OK saves
    /// the settings file.
    /// </summary>
    internal class PreferencesForm : Form
    {
        public PreferencesForm()
        {
            this.Controller = new PreferencesController();
            var model = this.Controller.Model;

            this.Text = "Options";
            this.ClientSize = new Size(384, 236);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.MinimizeBox = false;
            this.MaximizeBox = false;

            var deleteCheckBox = AddCheckBox("&Prevent deletion of objects", model.DisableObjectDelete, 12);
            var mountCheckBox = AddCheckBox("&Expand archives and disk images in the tree", model.ExpandMountPoints, 40);
            var uploadCheckBox = AddCheckBox("Use multiple threads for &uploads", model.UseMultipleThreadsForUploads, 76);
            var uploadDop = AddDegree(model.DegreeOfParallelismUploads, 100);
            var downloadCheckBox = AddCheckBox("Use multiple threads for &downloads", model.UseMultipleThreadsForDownloads, 136);
            var downloadDop = AddDegree(model.DegreeOfParallelismDownloads, 160);

            var okButton = new Button { Text = "OK", Location = new Point(190, 198), Size = new Size(88, 26), DialogResult = DialogResult.OK };
            var cancelButton = new Button { Text = "Cancel", Location = new Point(284, 198), Size = new Size(88, 26), DialogResult = DialogResult.Cancel };
            this.Controls.Add(okButton);
            this.Controls.Add(cancelButton);
            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;

            okButton.Click += (sender, e) =>
            {
                model.DisableObjectDelete = deleteCheckBox.Checked;
                model.ExpandMountPoints = mountCheckBox.Checked;
                model.UseMultipleThreadsForUploads = uploadCheckBox.Checked;
                model.DegreeOfParallelismUploads = (int)uploadDop.Value;
                model.UseMultipleThreadsForDownloads = downloadCheckBox.Checked;
                model.DegreeOfParallelismDownloads = (int)downloadDop.Value;
                model.Save();
            };
        }

        public PreferencesController Controller { get; private set; }

        private CheckBox AddCheckBox(string text, bool value, int top)
        {
            var checkBox = new CheckBox { Text = text, Checked = value, Location = new Point(12, top), Size = new Size(360, 22) };
            this.Controls.Add(checkBox);
            return checkBox;
        }

        private NumericUpDown AddDegree(int value, int top)
        {
            this.Controls.Add(new Label { Text = "Threads:", Location = new Point(32, top + 3), Size = new Size(80, 20) });
            var upDown = new NumericUpDown { Minimum = 1, Maximum = 64, Location = new Point(116, top), Size = new Size(60, 23) };
            upDown.Value = Math.Max(upDown.Minimum, Math.Min(upDown.Maximum, value));
            this.Controls.Add(upDown);
            return upDown;
        }
    }
}
