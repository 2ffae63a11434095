using TalraRo.CloudXplorer.Azure.DataLake.Properties;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake.UI
{
    /// <summary>
    /// Shows the name, type, address, size and time of the selected files.
    /// </summary>
    internal class FilePropertiesForm : PropertiesFormBase
    {
        public FilePropertiesController Controller { get; private set; }

        public FilePropertiesForm(ICloudItem[] items)
        {
            Controller = new FilePropertiesController(items);

            var model = Controller.Model;
            this.Text = string.Join(" - ", this.Text, model.Name);
            AddRow("nameTextBox", Resources.Name).Text = model.Name;
            AddRow("typeTextBox", Resources.Type).Text = model.TypeName;
            AddRow("urlTextBox", Resources.Location).Text = model.Url;
            AddRow("sizeTextBox", Resources.Size).Text = model.Length;
            AddRow("modifiedTextBox", Resources.Modified).Text = model.LastModified;
        }
    }
}
