using System.Collections.Generic;
using System.Linq;
using TalraRo.CloudXplorer.UI.Properties;

namespace TalraRo.CloudXplorer.UI
{
    /// <summary>
    /// Edits the Cache-Control presets: each rule gives the value set on uploads whose name ends
    /// with its extension.
    /// </summary>
    internal class CacheControlForm : KeyValueEditorForm
    {
        public CacheControlForm(Dictionary<string, string> cacheControl)
            : base("Cache Control", "Extension", "Cache-Control", Resources.CacheControlEntryAlreadyExists)
        {
            this.Controller = new CacheControlController(cacheControl);
            this.Grid.DataSource = this.Controller.Model.CacheControl;
        }

        public CacheControlController Controller { get; private set; }

        protected override void AddRow()
        {
            this.Controller.Model.CacheControl.Add(new CacheControlKeyValue { Key = ".", Value = "public, max-age=3600" });
        }

        protected override void RemoveRows(int[] indices)
        {
            this.Controller.Remove(indices);
        }

        protected override IEnumerable<string> GetKeys()
        {
            return this.Controller.Model.CacheControl.Select(x => x.Key);
        }
    }
}
