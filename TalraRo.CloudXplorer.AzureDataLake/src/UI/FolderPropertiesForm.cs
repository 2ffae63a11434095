using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Azure.DataLake.Properties;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake.UI
{
    /// <summary>
    /// Shows the name, type and address of the selected folders (and files), and their total size,
    /// summed from a listing of everything below them once the form shows.
    /// </summary>
    internal class FolderPropertiesForm : PropertiesFormBase
    {
        private readonly CancellationTokenSource m_token = new CancellationTokenSource();
        private readonly TextBox m_sizeTextBox;

        public FolderPropertiesModel Model { get; private set; }

        public FolderPropertiesForm(ICloudItem[] items)
        {
            Model = new FolderPropertiesModel();
            Model.SetItems(items[0].GetParent(), items.Select(x => x is FolderItem ? (object)((FolderItem)x).Folder : ((FileItem)x).File).ToArray());

            this.Text = string.Join(" - ", this.Text, Model.Name);
            AddRow("nameTextBox", Resources.Name).Text = Model.Name;
            AddRow("typeTextBox", Resources.Type).Text = Model.Type;
            AddRow("urlTextBox", Resources.Location).Text = Model.Url;
            m_sizeTextBox = AddRow("sizeTextBox", Resources.Size);
            m_sizeTextBox.Text = Model.Length;

            this.Shown += async (s, e) => await this.CalcLength();
            this.FormClosed += (s, e) => m_token.Cancel();
        }

        public async Task CalcLength()
        {
            try
            {
                long length = 0;
                foreach (var item in Model.Items)
                {
                    if (item is Infrastructure.Folder)
                    {
                        var files = await ((Infrastructure.Folder)item).ListFilesHierarchyAsync(new HandleRef(), m_token.Token);
                        length += files.OfType<Infrastructure.File>().Sum(x => x.Properties.Length.GetValueOrDefault());
                    }
                    else
                    {
                        length += ((Infrastructure.File)item).Properties.Length.GetValueOrDefault();
                    }
                }

                Model.CalcLength = length;
            }
            catch (Exception)
            {
                // Ignore: the size stays "calculating" when the listing fails or the form closes.
            }

            if (!IsDisposed)
            {
                m_sizeTextBox.Text = Model.Length;
            }
        }
    }
}
