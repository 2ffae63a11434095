using System.Collections.Generic;
using System.Linq;

namespace TalraRo.CloudXplorer.UI
{
    /// <summary>
    /// Edits the file extension to content type map used on uploads.
    /// </summary>
    internal class ContentTypesForm : KeyValueEditorForm
    {
        public ContentTypesForm(Dictionary<string, string> contentTypes)
            : base("Content Types", "Extension", "Content type", "Content type for extension \"{0}\" has already been added.")
        {
            this.Controller = new ContentTypesController(contentTypes);
            this.Grid.DataSource = this.Controller.Model.Items;
        }

        public ContentTypesController Controller { get; private set; }

        protected override void AddRow()
        {
            this.Controller.Model.Items.Add(new CacheControlKeyValue { Key = ".", Value = "application/octet-stream" });
        }

        protected override void RemoveRows(int[] indices)
        {
            this.Controller.Remove(indices);
        }

        protected override IEnumerable<string> GetKeys()
        {
            return this.Controller.Model.Items.Select(x => x.Key);
        }
    }
}
