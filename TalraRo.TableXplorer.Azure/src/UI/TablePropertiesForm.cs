/*
 * Shows a table's name and shared access policies through the controller's model. Loading binds
 * the model and fetches the access list asynchronously, the policies button swaps in the list
 * edited in a child dialog, and Apply or OK push the model back through SaveModel. A shared flag
 * keeps Apply and OK from starting a second save while one is running. Apply keeps the dialog open
 * and refreshes the bindings, while OK closes the dialog on success.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;

namespace TalraRo.TableXplorer.Azure.UI
{
    partial class TablePropertiesForm : DpiAwareForm
    {
        public TablePropertiesController Controller { get; private set; }

        /// <summary>
        /// Set when Apply or OK starts SaveModel and cleared in its callback; clicks in between are
        /// ignored.
        /// </summary>
        bool m_savingInProgress;

        public TablePropertiesForm(IStorageAccount account, string tableName)
        {
            InitializeComponent();

            Controller = new TablePropertiesController(account, tableName);

            Font = SystemFonts.DialogFont;
        }

        private void EnableControls(bool enable)
        {
        }

        private void TablePropertiesForm_Load(object sender, EventArgs e)
        {
            bindingSource.DataSource = Controller.Model;

            // This handler only ever enables Apply, once the model reports Modified; a successful
            // Apply disables it again.
            Controller.Model.PropertyChanged += (s, args) =>
                {
                    if (Controller.Model.Modified)
                    {
                        applyButton.Enabled = true;
                    }
                };

            Controller.LoadAcl(exc =>
                {
                    if (IsDisposed) { return; }

                    if (exc != null)
                    {
                        // Errors loading the access list are not shown for shared access accounts.
                        if (!AccountHelper.IsSharedAccess(Controller.Model.Account))
                        {
                            TaskDialogMessageBox.Show(this, ExceptionHelper.GetExceptionMessage(exc), Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                });
        }

        private void applyButton_Click(object sender, EventArgs e)
        {
            if (!m_savingInProgress)
            {
                m_savingInProgress = true;

                EnableControls(false);
                Cursor = Cursors.AppStarting;

                Controller.SaveModel(exc =>
                    {
                        if (IsDisposed) { return; }

                        m_savingInProgress = false;

                        Cursor = Cursors.Default;
                        EnableControls(true);

                        if (exc != null)
                        {
                            TaskDialogMessageBox.Show(this, string.Format(Error.CannotSaveProperties, ExceptionHelper.GetExceptionMessage(exc)), Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            applyButton.Enabled = false;

                            // ResetBindings(false) rereads the model's values into the bound
                            // controls without signalling a schema change.
                            bindingSource.ResetBindings(false);
                        }
                    });
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            if (!m_savingInProgress)
            {
                m_savingInProgress = true;

                EnableControls(false);
                Cursor = Cursors.AppStarting;

                Controller.SaveModel(exc =>
                    {
                        if (IsDisposed) { return; }

                        m_savingInProgress = false;

                        Cursor = Cursors.Default;

                        if (exc != null)
                        {
                            EnableControls(true);

                            TaskDialogMessageBox.Show(this, string.Format(Error.CannotSaveProperties, ExceptionHelper.GetExceptionMessage(exc)), Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            // Success closes the dialog through the cancel handler; a failure
                            // keeps it open and shows the message.
                            cancelButton_Click(sender, e);
                        }
                    });
            }
        }

        private void policiesButton_Click(object sender, EventArgs e)
        {
            using (var frm = new SharedAccessPolicyForm(Controller.Model.Policies))
            {
                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    // Only an OK result replaces the policies, and ToList stores a new list copied
                    // from the child dialog's policies.
                    Controller.Model.Policies = frm.Controller.Model.Policies.ToList();
                }
            }
        }
    }
}
