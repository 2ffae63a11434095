/*
 * Shows and edits the properties of one or more Azure Files folders, with a
 * FolderPropertiesController owning the model that every handler reads and writes. On load the
 * form fills the General tab, works out the size in the background and, for a single folder,
 * fetches default attributes and fresh properties. The metadata tab loads lazily on first
 * selection. OK and Apply copy the controls into the model with CommitData and then call the
 * controller's SaveModel. m_savingInProgress keeps a save from overlapping another save or a
 * cancel.
 */
using TalraRo.CloudXplorer.AzureFiles.Helpers;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;
using AFUI = TalraRo.CloudXplorer.AzureFiles.UI;
using System.Security.Principal;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
  internal partial class FolderPropertiesForm : Form
  {
    FolderPropertiesController m_controller;
    /// <summary>
    /// Set while OK or Apply is saving; Cancel, Escape and a second OK or Apply do nothing until it
    /// is cleared.
    /// </summary>
    bool m_savingInProgress;

    public FolderPropertiesController Controller
    {
      get { return m_controller; }
    }

    public FolderPropertiesForm(ICloudItem[] items)
    {
      InitializeComponent();

      m_controller = new FolderPropertiesController(items);

      FormHelper.Init(this);
    }    

    /// <summary>
    /// Copies the editable controls into the model just before a save. Metadata is rebuilt only
    /// when metaDataGridView.Tag has been set by an edit or row deletion. Otherwise model.Metadata
    /// keeps whatever it already held.
    /// </summary>
    private void CommitData()
    {
      FolderPropertiesModel model = m_controller.Model;

      if (metaDataGridView.Tag != null)
      {                                               
        System.Collections.Specialized.NameValueCollection metadata = new System.Collections.Specialized.NameValueCollection();

        foreach (DataGridViewRow row in metaDataGridView.Rows)
        {
          string name = (string)row.Cells[0].Value;
          string value = (string)row.Cells[1].Value;

          // Rows missing either a name or a value are dropped, including the grid's empty new-row
          // line whose cells are null.
          if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(value))
          {
            // Spaces in names become underscores, so "my key" is stored as "my_key".
            // NameValueCollection.Add appends to an existing key, so two rows with the same name
            // end up in one entry.
            metadata.Add(name.Replace(' ', '_'), value);
          }
        }

        model.Metadata = metadata;
      }

      // These five are written on every commit, even when the default attributes tab was removed
      // for a multi-item selection.
      model.DefAttrContentType = defaultAttrContentTypeTextBox.Text.Trim();
      model.DefAttrContentEncoding = defaultAttrContentEncodingTextBox.Text.Trim();
      model.DefAttrContentLanguage = defaultAttrContentLanguageTextBox.Text.Trim();
      model.DefAttrCacheControl = defaultAttrCacheControlTextBox.Text.Trim();
      model.DefAttrContentDisposition = defaultAttrContentDispositionTextBox.Text.Trim();            
    }

    /// <summary>
    /// Disabling the grid also stops its change events from marking the model as modified, because
    /// both handlers check Enabled.
    /// </summary>
    private void EnableControls(bool enable)
    {
      metaDataGridView.Enabled = enable;
    }

    private async void PropertiesForm_Load(object sender, EventArgs e)
    {
      FolderPropertiesModel model = m_controller.Model;

      // Metadata and default attributes are edited per folder, so these tabs are removed when
      // several items are shown.
      if (model.Items.Length > 1)
      {
        tabControl.TabPages.Remove(metaDataTabPage);        
        tabControl.TabPages.Remove(defaultAttrsTabPage);        
      }

      nameTextBox.Text = model.Name;

      urlTextBox.Text = model.Url;

      typeTextBox.Text = model.Type;
      modifiedTextBox.Text = model.LastModified;
      etagTextBox.Text = model.ETag;

      // Only ever enables Apply. A successful Apply disables it again.
      model.PropertyChanged += delegate(object s, EventArgs ev)
      {
        if (model.IsModified)
        {
          applyButton.Enabled = true;
        }
      };
            
      this.Text += " - " + model.Name;

      // BeginInvoke runs the size calculation after Load returns. The first callback writes the
      // size only if the form is still alive. The second lets the controller ask whether the form
      // has been disposed.
      BeginInvoke(new MethodInvoker(async delegate()
      {
        await m_controller.CalcLength(delegate()
        {
          if (IsDisposed == false)
            sizeTextBox.Text = model.Length;
        }, delegate()
        {
          return IsDisposed;
        });
      }));

      DefaultAttributes attributes;

      if (model.Items.Length == 1)
      {
        AzureFiles.Infrastructure.Folder folder = (AzureFiles.Infrastructure.Folder)model.Items[0];

        try
        {
          // The attribute lookup runs on the thread pool. The checks for IsDisposed after each
          // await are needed because the user may close the form while the work is pending.
          attributes = await Task.Run(() =>
          {
            var item = IoC.Resolve<ICloudItemFactory>(StorageAccountType.AzureFiles).CreateItem(folder);
            return IoC.Resolve<DefaultAttributesManager>().Get(item);
          });

          if (IsDisposed)
            return;

          if (attributes != null)
          {
            model.SetDefAttrContentType(attributes.ContentType);
            model.SetDefAttrContentEncoding(attributes.ContentEncoding);
            model.SetDefAttrContentLanguage(attributes.ContentLanguage);
            model.SetDefAttrCacheControl(attributes.CacheControl);
            model.SetDefAttrContentDisposition(attributes.ContentDisposition);

            defaultAttrContentTypeTextBox.Text = model.DefAttrContentType;
            defaultAttrContentEncodingTextBox.Text = model.DefAttrContentEncoding;
            defaultAttrContentLanguageTextBox.Text = model.DefAttrContentLanguage;
            defaultAttrCacheControlTextBox.Text = model.DefAttrCacheControl;
            defaultAttrContentDispositionTextBox.Text = model.DefAttrContentDisposition;
          }
        }
        catch (Exception) { }

        try
        {
          // Refreshes LastModified and ETag, which were first shown from the data passed into the
          // controller. On failure the earlier values stay.
          await m_controller.GetPropertiesAsync(folder);

          if (IsDisposed)
            return;

          modifiedTextBox.Text = model.LastModified;
          etagTextBox.Text = model.ETag;
        }
        catch (Exception) { }
      }
    }

    private void cancelButton_Click(object sender, EventArgs e)
    {
      if (m_savingInProgress == false)
      {
        DialogResult = DialogResult.Cancel;
        Close();
      }
    }

    private async void okButton_Click(object sender, EventArgs e)
    {
      if (m_savingInProgress == false)
      {
        m_savingInProgress = true;

        EnableControls(false);

        // Saves target the model's Parent item, which also supplies the account and absolute path
        // shown in the progress dialog.
        ICloudItem item = m_controller.Model.Parent;

        using (OperationsProgressDialog dlg = new OperationsProgressDialog())
        {
          dlg.Action = OperationAction.ApplyingAttributes;
          dlg.Mode = OperationMode.Run;
          dlg.ShowsTimeRemaining = false;
          dlg.DisplaysTargetPath = false;
          dlg.SourcePath = String.Format("{0}:{1}", item.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(StorageAccountType.AzureFiles).GetAbsolutePath(item));

          dlg.ResetTimer();

          dlg.ShowDialog(this);

          // The model is filled from the controls only after the progress dialog has been shown
          // and before SaveModel runs.
          CommitData();

          try
          {
            try
            {
              this.Cursor = Cursors.WaitCursor;

              bool haveErrors = await m_controller.SaveModel(dlg, item);

              // When SaveModel reports errors, the method returns without setting DialogResult, so
              // the form stays open. The inner finally still re-enables the controls.
              if (haveErrors || IsDisposed)
                return;
            }
            finally
            {
              if (IsDisposed == false)
              {
                m_savingInProgress = false;

                EnableControls(true);

                this.Cursor = Cursors.Default;
              }
            }
          }
          catch (Exception ex)
          {
            if (IsDisposed)
              return;

            // Cancellation is treated as quiet; other exceptions get a message box owned by the
            // progress dialog, and the form stays open.
            if (ExceptionHelper.IsCanceled(ex) == false)
            {
              TaskDialogMessageBox.Show(dlg.Handle,
                String.Format(Properties.Error.CannotSaveProperties, ExceptionHelper.GetExceptionMessage(ex)),
                Properties.Resources.CloudXplorer,
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return;
          }
          finally
          {
            // Runs on every path out of the try, including the early returns, so the progress
            // dialog never lingers.
            dlg.CloseDialog();
          }
        }

        DialogResult = DialogResult.OK;
        Close();       
      }
    }

    private void PropertiesForm_KeyDown(object sender, KeyEventArgs e)
    {
      // Escape goes through the Cancel handler, so it is ignored while a save is running;
      // KeyPreview lets the form see the key first.
      if (e.KeyData == Keys.Escape)
      {
        cancelButton_Click(sender, e);
        e.Handled = true;
      }
    }

    /// <summary>
    /// Same save sequence as OK, but the form stays open.
    /// </summary>
    private async void applyButton_Click(object sender, EventArgs e)
    {
      if (m_savingInProgress == false)
      {
        m_savingInProgress = true;

        EnableControls(false);

        ICloudItem item = m_controller.Model.Parent;

        using (OperationsProgressDialog dlg = new OperationsProgressDialog())
        {
          dlg.Action = OperationAction.ApplyingAttributes;
          dlg.Mode = OperationMode.Run;
          dlg.ShowsTimeRemaining = false;
          dlg.DisplaysTargetPath = false;
          dlg.SourcePath = String.Format("{0}:{1}", item.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(StorageAccountType.AzureFiles).GetAbsolutePath(item));

          dlg.ResetTimer();

          dlg.ShowDialog(this);

          CommitData();

          try
          {
            try
            {
              this.Cursor = Cursors.WaitCursor;

              bool haveErrors = await m_controller.SaveModel(dlg, item);

              if (haveErrors == false && IsDisposed == false)
              {
                // After a successful save, clearing the grid's Tag means the next commit leaves
                // the metadata alone unless the grid is edited again. LastModified and ETag are
                // shown again from the updated model.
                applyButton.Enabled = false;

                metaDataGridView.Tag = null;
                modifiedTextBox.Text = m_controller.Model.LastModified;
                etagTextBox.Text = m_controller.Model.ETag;
              }
            }
            finally
            {
              if (IsDisposed == false)
              {
                m_savingInProgress = false;

                EnableControls(true);

                this.Cursor = Cursors.Default;
              }
            }
          }
          catch (Exception ex)
          {
            if (IsDisposed)
              return;

            if (ExceptionHelper.IsCanceled(ex) == false)
            {
              TaskDialogMessageBox.Show(dlg.Handle,
                String.Format(Properties.Error.CannotSaveProperties, ExceptionHelper.GetExceptionMessage(ex)),
                Properties.Resources.CloudXplorer,
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return;
          }
          finally
          {
            dlg.CloseDialog();
          }
        }
      }
    }

    private void urlTextBox_KeyDown(object sender, KeyEventArgs e)
    {
      // Only Ctrl+A is consumed, to select the whole URL; every other key keeps its default
      // handling.
      e.Handled = true;

      Keys keys = e.KeyData;

      if (keys == (Keys.Control | Keys.A))          // url text box, ctrl + A
      {
        urlTextBox.SelectAll();
        return;
      }

      e.Handled = false;
    }

    private void advancedButton_Click(object sender, EventArgs e)
    {
      FolderPropertiesModel model = m_controller.Model;

      // The advanced dialog starts from the model's current content values. After OK, only
      // non-null results are copied back, so a null from the dialog leaves that value unchanged.
      using (AdvancedFilePropertiesForm dlg = new AdvancedFilePropertiesForm(model.ContentType, model.ContentEncoding,
        model.ContentLanguage, model.CacheControl, model.ContentDisposition, model.IsReadOnly))
      {
        if (dlg.ShowDialog(this) == DialogResult.OK)
        {
          if (dlg.Controller.Model.ContentType != null)
            model.ContentType = dlg.Controller.Model.ContentType;

          if (dlg.Controller.Model.ContentEncoding != null)
            model.ContentEncoding = dlg.Controller.Model.ContentEncoding;

          if (dlg.Controller.Model.ContentLanguage != null)
            model.ContentLanguage = dlg.Controller.Model.ContentLanguage;

          if (dlg.Controller.Model.CacheControl != null)
            model.CacheControl = dlg.Controller.Model.CacheControl;

          if (dlg.Controller.Model.ContentDisposition != null)
            model.ContentDisposition = dlg.Controller.Model.ContentDisposition;
        }
      }
    }

    /// <summary>
    /// Loads metadata the first time its tab is selected for a single folder. TabPage.Tag marks the
    /// tab as already loaded, and selecting any other tab does nothing.
    /// </summary>
    private async void tabControl_Selected(object sender, TabControlEventArgs e)
    {ICloudItem item;
      FolderPropertiesModel model = m_controller.Model;

      if (model.Items.Length > 1 || e.TabPage.Tag != null)
        return;

      item = (ICloudItem)model.Items[0];

      if (e.TabPage == metaDataTabPage)
      {
        e.TabPage.Tag = new object();

        this.Cursor = Cursors.AppStarting;
        // Rows are added while the grid is disabled, so filling it does not raise a false
        // "modified" through CellValueChanged. It is re-enabled only after a successful load.
        metaDataGridView.Enabled = false;

        // For a read-only model the grid becomes read-only, and its rows cannot be deleted.
        if (m_controller.Model.IsReadOnly)
        {
          metaDataGridView.ReadOnly = true;
          metaDataGridView.AllowUserToDeleteRows = false;
        }

        try
        {
          try
          {
            await m_controller.LoadMetadataAsync((AzureFiles.Infrastructure.Folder)item);

            if (IsDisposed)
              return;

            var metadata = m_controller.Model.Metadata;
            if (metadata != null)
            {
              foreach (string key in metadata.Keys)
              {
                metaDataGridView.Rows.Add(new object[] { key, metadata[key] });
              }
            }

            metaDataGridView.Enabled = true;
          }
          finally
          {
            if (IsDisposed == false)
            {
              this.Cursor = Cursors.Default;
            }
          }
        }
        catch (Exception ex)
        {
          if (IsDisposed)
            return;

          // Clearing the marker lets the next selection of the tab retry the load. The grid stays
          // disabled until that succeeds.
          e.TabPage.Tag = null;

          TaskDialogMessageBox.Show(this,
            String.Format(Properties.Error.CannotRetrieveMetadata, ExceptionHelper.GetExceptionMessage(ex)),
            Properties.Resources.CloudXplorer,
            MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
    }

    private void metaDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
      // RowIndex below zero means a header cell, and a disabled grid means the change came from
      // code, so neither counts as a user edit.
      if (e.RowIndex >= 0 && metaDataGridView.Enabled)
      {
        metaDataGridView.Tag = new object();

        m_controller.Model.IsModified = true;
      }
    }

    private void metaDataGridView_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
    {
      if (metaDataGridView.Enabled)
      {
        // Setting Tag makes CommitData rebuild the metadata from the remaining rows.
        metaDataGridView.Tag = new object();
        m_controller.Model.IsModified = true;
      }
    }
  }
}
