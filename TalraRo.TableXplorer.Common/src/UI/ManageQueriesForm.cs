using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common.Infrastructure;

namespace TalraRo.TableXplorer.Common.UI
{
    public class ManageQueriesModel
    {
        public BindingList<Query> Queries { get; private set; }

        public ManageQueriesModel(IEnumerable<Query> queries)
        {
            // Copies, so a cancelled dialog leaves the saved queries as they were.
            Queries = new BindingList<Query>((queries ?? Enumerable.Empty<Query>()).Select(q => new Query(q.Name) { Content = q.Content }).ToList());
        }
    }

    public class ManageQueriesController
    {
        public ManageQueriesController(IEnumerable<Query> queries)
        {
            Model = new ManageQueriesModel(queries);
        }

        public ManageQueriesModel Model { get; private set; }

        /// <summary>
        /// Adds a new query with a name not used yet ("Query 1", "Query 2", ...).
        /// </summary>
        public Query AddQuery(string content)
        {
            var n = 1;
            while (Model.Queries.Any(q => q.Name == "Query " + n))
            {
                n++;
            }
            var query = new Query("Query " + n) { Content = content };
            Model.Queries.Add(query);
            return query;
        }

        public void RemoveQuery(Query query)
        {
            Model.Queries.Remove(query);
        }
    }

    /// <summary>
    /// Lists the saved queries of a provider: rename, edit, add and remove them; OK keeps the
    /// changes in Controller.Model.Queries.
    /// </summary>
    public class ManageQueriesForm : DpiAwareForm
    {
        private readonly ListBox m_list = new ListBox { Dock = DockStyle.Left, Width = 180, Name = "queriesListBox" };
        private readonly TextBox m_name = new TextBox { Dock = DockStyle.Top, Name = "nameTextBox" };
        private readonly TextBox m_content = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Both, Name = "contentTextBox" };

        public ManageQueriesForm(IList<Query> queries)
        {
            Controller = new ManageQueriesController(queries);
            Text = "Manage Queries";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(560, 320);
            MinimizeBox = false;
            ShowInTaskbar = false;

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Name = "cancelButton" };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Name = "okButton" };
            var remove = new Button { Text = "Remove", Name = "removeButton" };
            var add = new Button { Text = "Add", Name = "addButton" };
            buttons.Controls.AddRange(new Control[] { cancel, ok, remove, add });
            var editor = new Panel { Dock = DockStyle.Fill, Padding = new Padding(6, 0, 0, 0) };
            editor.Controls.Add(m_content);
            editor.Controls.Add(m_name);
            Controls.Add(editor);
            Controls.Add(m_list);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            m_list.DataSource = Controller.Model.Queries;
            m_list.DisplayMember = "Name";
            m_name.DataBindings.Add("Text", Controller.Model.Queries, "Name", false, DataSourceUpdateMode.OnPropertyChanged);
            m_content.DataBindings.Add("Text", Controller.Model.Queries, "Content", false, DataSourceUpdateMode.OnPropertyChanged);
            m_name.TextChanged += (sender, e) =>
            {
                // Shows the new name in the list.
                if (m_list.SelectedIndex >= 0)
                {
                    Controller.Model.Queries.ResetItem(m_list.SelectedIndex);
                }
            };
            add.Click += (sender, e) => m_list.SelectedItem = Controller.AddQuery(string.Empty);
            remove.Click += (sender, e) =>
            {
                var query = m_list.SelectedItem as Query;
                if (query != null)
                {
                    Controller.RemoveQuery(query);
                }
            };
        }

        public ManageQueriesController Controller { get; private set; }
    }
}
