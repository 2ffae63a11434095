/*
 * Binds a memo editor holding the query text to the table context. It exposes the trimmed text,
 * inserts snippets at the caret, selects a token given by line and column, and runs the query.
 * Query and HighlightToken dereference Edit without a null check, so Initialize must come first.
 * Ctrl+Enter in the editor runs the query, and every text edit raises QueryChanged.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TalraRo.TableXplorer.Azure.Commands;
using TalraRo.TableXplorer.Common.Infrastructure;
using DevExpress.XtraEditors;
using Environment = System.Environment;

namespace TalraRo.TableXplorer.Azure.Infrastructure
{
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
                var query = Edit.Text;
                // The getter trims surrounding whitespace, but the setter writes the value as
                // given.
                return query == null ? null : query.Trim();
            }

            set
            {
                Edit.Text = value;
            }
        }

        public void InsertQuery(string query)
        {
            if (Edit != null && !Edit.IsDisposed && !String.IsNullOrEmpty(query))
            {
                var txt = Edit.Text;
                int start = Edit.SelectionStart;
                int len = Edit.SelectionLength;

                // Any selected text is removed first, so the query replaces the selection as
                // typing would.
                if (len > 0)
                    txt = txt.Remove(start, len);

                Edit.Text = txt.Insert(start, query);
                Edit.SelectionLength = 0;
            }
        }

        public void HighlightToken(int lineNum, int linePos, int length)
        {
            // Zero length puts the caret at the end of the text, with nothing selected.
            if (length == 0)
            {
                Edit.SelectionStart = Edit.Text == null ? 0 : Edit.Text.Length;
                Edit.SelectionLength = 0;
            }
            else
            {
                // compute selection start in characters
                Edit.SelectionStart = Edit.Lines.Take(Math.Max(0, lineNum - 1)).Sum(x => x.Length + Environment.NewLine.Length) + linePos - 1;

                Edit.SelectionLength = length;
            }
        }

        public void ExecuteQuery()
        {
            // Sends F5 through the keyboard command manager for this context, so the query runs
            // through whatever command is registered for F5.
            TableStorageKeyboardCommandManager.Process(Keys.F5, new TableStorageCommandState { Context = Context });
        }

        /// <summary>
        /// Starts with an empty delegate, so it can be raised without a null check.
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
                // Handled and SuppressKeyPress keep the editor from also taking the Enter key.
                e.Handled = true;
                e.SuppressKeyPress = true;
                ExecuteQuery();
            }
        }
    }
}
