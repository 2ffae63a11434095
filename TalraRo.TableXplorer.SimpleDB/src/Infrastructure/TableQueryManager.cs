/*
 * Ties a query text editor to the table context. Initialize must be called first to attach the
 * MemoEdit and subscribe to its key and text events. Text changes are re-raised as QueryChanged,
 * and Ctrl+Enter runs the query by sending F5 through the keyboard command manager with this
 * instance's Context.
 */
using System;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common.Infrastructure;
using TalraRo.TableXplorer.SimpleDB.Commands;
using DevExpress.XtraEditors;

namespace TalraRo.TableXplorer.SimpleDB.Infrastructure
{
    /// <summary>
    /// Contains logic to help in the writing of queries.
    /// </summary>
    internal class TableQueryManager : ContextInstance
    {
        public MemoEdit Edit { get; private set; }

        public void Initialize(MemoEdit edit)
        {
            Edit = edit;

            Edit.KeyDown += Edit_KeyDown;
            Edit.TextChanged += Edit_TextChanged;
        }

        public string Query
        {
            get
            {
                string text = Edit.Text;

                if (text != null)
                {
                    text = text.Trim();
                }

                return text;
            }
            set
            {
                Edit.Text = value;
            }
        }

        public void InsertQuery(string query)
        {
            if (Edit != null && !Edit.IsDisposed && !string.IsNullOrEmpty(query))
            {
                string text = Edit.Text;
                int selStart = Edit.SelectionStart;
                int selLength = Edit.SelectionLength;

                // Selected text is replaced by the query. For text abc with selection start 1 and
                // length 1, inserting X gives aXc.
                if (selLength > 0)
                {
                    text = text.Remove(selStart, selLength);
                }

                Edit.Text = text.Insert(selStart, query);

                Edit.SelectionLength = 0;
            }
        }

        public void ExecuteQuery()
        {
            // Routing the call as an F5 key press makes Ctrl+Enter and the execute action use the
            // same handler as the F5 key.
            TableStorageKeyboardCommandManager.Process(Keys.F5, new TableStorageCommandState { Context = Context });
        }

        /// <summary>
        /// Starts with an empty handler so the event can be raised without a null check.
        /// </summary>
        public event EventHandler QueryChanged = delegate { };

        void Edit_TextChanged(object sender, EventArgs e)
        {
            QueryChanged(this, EventArgs.Empty);
        }

        void Edit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == (Keys.Control | Keys.Enter))
            {
                e.Handled = true;
                // Suppressing the key press keeps Enter from inserting a new line into the query.
                e.SuppressKeyPress = true;

                ExecuteQuery();
            }
        }
    }
}
