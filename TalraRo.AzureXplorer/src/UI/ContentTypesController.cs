/*
 * Edits a bindable list of extension and content-type pairs. Adding and editing go through a modal
 * EditContentTypeForm, and removing deletes several rows in one batch. Extensions are stored with
 * exactly one leading dot, and duplicates are rejected on add by a culture-aware, case-insensitive
 * comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TalraRo.AzureXplorer.UI
{
	internal class ContentTypesController
	{
		public ContentTypesModel Model { get; private set; }

		public ContentTypesController(Dictionary<string, string> contentTypes)
		{
			Model = new ContentTypesModel(contentTypes);
		}

		public void AddNew()
		{
			using (EditContentTypeForm form = new EditContentTypeForm())
			{
				if (form.ShowDialog() == DialogResult.OK)
				{
					// The extension is normalised before the check, so "txt", ".txt" and "..txt"
					// all become ".txt".
					if (Model.ContentTypes.FirstOrDefault(x=>string.Equals(x.Item1, "." + form.Controller.Model.Extension.TrimStart('.'), StringComparison.CurrentCultureIgnoreCase)) != null)
					{
						MessageBox.Show("A content type with this extension already exists.", Resources.AzureXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}

					Model.ContentTypes.Add(new Tuple<string, string>("." + form.Controller.Model.Extension.TrimStart('.'), form.Controller.Model.ContentType));
				}
			}
		}

		public void Edit(int idx)
		{
			Tuple<string, string> info = Model.ContentTypes[idx];

			using (EditContentTypeForm form = new EditContentTypeForm(info.Item1, info.Item2))
			{
				if (form.ShowDialog() == DialogResult.OK)
				{
					// The extension is kept from the existing entry and only the content type
					// changes. ResetItem makes bound views redraw that row.
					Model.ContentTypes[idx] = new Tuple<string, string>(info.Item1, form.Controller.Model.ContentType);
					Model.ContentTypes.ResetItem(idx);
				}
			}
		}

		public void Remove(IEnumerable<int> idxs)
		{
			Model.ContentTypes.RaiseListChangedEvents = false;

			try
			{
				// Removing from the highest index down keeps the remaining indexes valid. For
				// indexes 1 and 3, removing 1 first would shift the old item 3 to position 2.
				foreach (int idx in idxs.OrderByDescending(x => x))
				{
					Model.ContentTypes.RemoveAt(idx);
				}
			}
			finally
			{
				// Runs in finally, so a failing RemoveAt still re-enables notifications and bound
				// views get one full refresh.
				Model.ContentTypes.RaiseListChangedEvents = true;
				Model.ContentTypes.ResetBindings();
			}
		}
	}
}
