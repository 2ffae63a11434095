using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace TalraRo.AzureXplorer.UI
{
    /// <summary>
    /// The user's extension to content type table as an editable list of (extension, type) pairs.
    /// </summary>
    [Obfuscation(Feature = "properties renaming")]
    internal class ContentTypesModel
    {
        public ContentTypesModel(Dictionary<string, string> contentTypes)
        {
            this.ContentTypes = new BindingList<Tuple<string, string>>(
                contentTypes.OrderBy(x => x.Key).Select(x => new Tuple<string, string>(x.Key, x.Value)).ToList());
        }

        public BindingList<Tuple<string, string>> ContentTypes { get; private set; }
    }
}
