/*
 * Shows diagnostic log entries for a hosted deployment in a virtual-mode grid, with a collapsible
 * pane of details for the current row. Init builds the controller and sets the log type, which
 * starts the first RefreshData. RefreshData clears the model and hands two callbacks to
 * Controller.LoadData: one ends loading, and the other resizes the grid to the filtered rows. The
 * grid never stores values; it pulls each cell through GetCellValue, which maps a row number onto
 * the model's collections, newest first. Level, source and search changes re-filter the loaded
 * data in the model, reset RowCount and repaint, and IsLoading gates which commands are enabled.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using VSXtra.Shell;

using Microsoft.WindowsAzure.Diagnostics;

using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.LogViewer;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Services.ManagementService;
using TalraRo.AzureXplorer.UI;

using Resources = TalraRo.AzureXplorer.Resources;
using TalraRo.AzureXplorer.Helpers;

using StatusBarHelper = TalraRo.AzureXplorer.Helpers.StatusBarHelper;

#endregion

namespace TalraRo.AzureXplorer
{
  /// <summary>
  /// Most setters dereference Controller without checking it, so Init must run before them. The
  /// getters, the Is*Enabled queries and ToggleIsSearchFiltered return fallback values or do
  /// nothing while Controller is null.
  /// </summary>
  public class LogViewerUIControl : UserControl
  {
    #region Fields

    /// <summary>
    /// Number of characters kept for display in unselected cells; for example, a 300-character
    /// message shows its first 250.
    /// </summary>
    private const int MAX_LINE_LENGTH = 250;
    /// <summary>
    /// Row whose details the pane currently shows; it is reset to null when RefreshData clears the
    /// details.
    /// </summary>
    private DataGridViewRow LastSelectedRow;

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.DataGridView mainDataGridView;
    private System.Windows.Forms.DataGridViewTextBoxColumn Source;
    private System.Windows.Forms.DataGridViewTextBoxColumn Time;
    private System.Windows.Forms.DataGridViewImageColumn Level;
    private System.Windows.Forms.DataGridViewTextBoxColumn EventID;
    private System.Windows.Forms.DataGridViewTextBoxColumn Provider;
    private System.Windows.Forms.DataGridViewTextBoxColumn Message;
    private System.Windows.Forms.SplitContainer splitContainer;
    private System.Windows.Forms.TextBox dateTextBox;
    private System.Windows.Forms.TextBox levelTextBox;
    private System.Windows.Forms.TextBox logTextBox;
    private System.Windows.Forms.TextBox sourceTextBox;
    private System.Windows.Forms.TextBox messageTextBox;
    private System.Windows.Forms.Label dateDescLabel;
    private System.Windows.Forms.Label levelDescLabel;
    private System.Windows.Forms.Label logDescLabel;
    private System.Windows.Forms.Label sourceDescLabel;

    #endregion Fields 

    #region Constructors (1) 
    public LogViewerUIControl()
    {
      // This must run first, because the font and header setup below reads the labels and grid
      // columns that it creates.
      InitializeComponent();

      // Use the shell font so the window matches the IDE, with the system font as fallback. The
      // detail labels get a bold copy of it.
      Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
      sourceDescLabel.Font = (logDescLabel.Font
        = (dateDescLabel.Font
          = (levelDescLabel.Font = new Font(Font, FontStyle.Bold))));

      // The headers of these two columns are right-aligned to match their right-aligned cells.
      var eventIdDataGridViewCellStyle = mainDataGridView.Columns["EventID"].HeaderCell.Style;
      var providerDataGridViewCellStyle = mainDataGridView.Columns["Provider"].HeaderCell.Style;
      DataGridViewContentAlignment dataGridViewContentAlignment = DataGridViewContentAlignment.MiddleRight;
      providerDataGridViewCellStyle.Alignment = dataGridViewContentAlignment;
      eventIdDataGridViewCellStyle.Alignment = dataGridViewContentAlignment;

    }

    #endregion Constructors 

    #region Properties (2) 

    /// <summary>
    /// Set only by Init, so it stays null until one of the Init overloads has run.
    /// </summary>
    internal LogViewerToolWindowController Controller { get; private set; }
    /// <summary>
    /// True from the start of RefreshData until its completion callback runs. CanAbort,
    /// CanRefreshData and every Is*Enabled query read it.
    /// </summary>
    private bool IsLoading { get; set; }

    #endregion Properties 

    #region Methods

    // Internal Methods

    internal bool CanAbort()
    {
      return (IsLoading && (Controller != null));
    }
    internal bool CanRefreshData()
    {
      return (!IsLoading && (Controller != null));
    }
    internal void Abort()
    {
      // This only sets the cancellation flag. Loading ends later through the completion callback,
      // which is called with aborted set.
      if (CanAbort())
      {
        VsUIShell.SetWaitCursor();
        Controller.CancellationPending = true;
      }
    }

    /// <summary>
    /// Returns the first item of the selected from-date entry, the same text GetFromDateList shows
    /// at that position.
    /// </summary>
    internal string GetCurrentFromDate()
    {
      if (Controller == null)
      {
        return string.Empty;
      }
      // Precondition: both current date indexes lie within their lists once a controller exists.
      return Controller.Model.FromDateList[Controller.Model.FromDateCurrentIndex].Item1;
    }
    internal string GetCurrentToDate()
    {
      if (Controller == null)
      {
        return string.Empty;
      }
      return Controller.Model.ToDateList[Controller.Model.ToDateCurrentIndex].Item1;
    }
    /// <summary>
    /// LogLevel.Undefined and LogType.None below stand for "no controller yet".
    /// </summary>
    internal LogLevel GetCurrentLogLevel()
    {
      if (Controller != null)
      {
        return Controller.Model.LogLevel;
      }
      return LogLevel.Undefined;
    }
    internal LogType GetCurrentLogType()
    {
      if (Controller != null)
      {
        return Controller.Model.LogType;
      }
      return LogType.None;
    }


    /// <summary>
    /// The array keeps the model's list order, so a position in it is the index that
    /// SetCurrentFromDate expects.
    /// </summary>
    internal string[] GetFromDateList()
    {
      if (Controller == null)
      {
        return new string[] { };
      }
      return (from x in Controller.Model.FromDateList
              select x.Item1).ToArray();
    }

    internal string[] GetLogLevelList()
    {
      return new string[] { Resources.All, Resources.CriticalLevel, Resources.ErrorLevel, Resources.WarningLevel, Resources.InformationLevel, Resources.VerboseLevel };
    }
    internal string[] GetLogTypeList()
    {
      return new string[] { Resources.AzureLog, Resources.DiagnosticInfrastructureLog, Resources.WindowsEventLog };
    }
    internal string[] GetToDateList()
    {
      if (Controller == null)
      {
        return new string[] { };
      }
      return (from x in Controller.Model.ToDateList
              select x.Item1).ToArray();
    }


    /// <summary>
    /// All the Is*Enabled checks share one condition: a controller exists and no load is running.
    /// IsSearchFiltered also needs the model's flag to be set.
    /// </summary>
    internal bool IsFromDateEnabled()
    {
      return (!IsLoading && (Controller != null));
    }
    internal bool IsLogLevelEnabled()
    {
      return (!IsLoading && (Controller != null));
    }
    internal bool IsLogTypeEnabled()
    {
      return (!IsLoading && (Controller != null));
    }
    internal bool IsSearchEnabled()
    {
      return (!IsLoading && (Controller != null));
    }
    internal bool IsSearchFiltered()
    {
      return !IsLoading && Controller != null && Controller.Model.IsSearchFiltered;
    }

    internal bool IsSourceEnabled()
    {
      return (!IsLoading && (Controller != null));
    }

    internal bool IsToDateEnabled()
    {
      return (!IsLoading && (Controller != null));
    }

    /// <summary>
    /// Replaces any earlier controller and resets the log type to AzureLog. The two overloads
    /// differ only in how the controller locates the deployment.
    /// </summary>
    internal void Init(ISubscriptionProperties subscription, Deployment deployment)
    {
      Controller = new LogViewerToolWindowController(subscription, deployment);
      SetCurrentLogType(LogType.AzureLog);
    }

    internal void Init(ISubscriptionProperties subscription, HostedService service, DeploymentSlot slot)
    {
      Controller = new LogViewerToolWindowController(subscription, service, slot);
      SetCurrentLogType(LogType.AzureLog);
    }

    /// <summary>
    /// Always returns false, so this control never claims the Escape key.
    /// </summary>
    internal bool ProcessEscapeKey()
    {
      return false;
    }

    /// <summary>
    /// Requires a controller. The first callback passed to LoadData finishes the load, whether it
    /// ended normally, failed or was aborted. The second sizes the grid to the filtered data and
    /// reports progress in the status bar.
    /// </summary>
    internal void RefreshData()
    {
      VsUIShell.SetWaitCursor();

      // The flag is set before ForceUpdateUI, so the refreshed command state already shows the
      // window as loading.
      IsLoading = true;
      // Details, command state and status bar are reset before the old data is dropped, so nothing
      // still points at rows that are about to vanish.
      ShowDetails(null);
      ForceUpdateUI();
      SetStatusBar();
      Controller.Model.ClearData();
      // The row count goes to zero before loading so the virtual grid stops asking for cells of
      // the cleared data.
      mainDataGridView.RowCount = 0;
      mainDataGridView.Cursor = Cursor = Cursors.AppStarting;
      Controller.LoadData(
        (exc, aborted) =>
        {
          // The window can be closed while a load is still running, so the completion callback
          // must not touch disposed controls.
          if (IsDisposed)
          {
            return;
          }
          mainDataGridView.Cursor = Cursor = Cursors.Default;
          IsLoading = false;
          VsUIShell.SetWaitCursor();
          // Runs after IsLoading is cleared, so commands that were disabled during the load are
          // enabled again.
          VsUIShell.UpdateCommandUI();
          SetStatusBar();

          // A cancelled load just stops; it shows no error.
          if (aborted)
          {
            return;
          }

          if (exc != null)
          {
            // The inner exception usually carries the more useful message.
            VsMessageBox.Show((exc.InnerException ?? exc).Message, null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
          }

        },
        () =>
        {
          if (IsDisposed)
          {
            return;
          }
          VsUIShell.SetWaitCursor();
          // The row count is the total over every collection in Data; for example, collections of
          // 3 and 2 entries give 5 rows.
          mainDataGridView.RowCount = Controller.Model.Data.Sum(x => x.Count);
          mainDataGridView.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.DisplayedCells);
          // The status text pairs the filtered row count with the raw entry count; for example, 5
          // shown rows out of 8 loaded entries.
          StatusBarHelper.SetText(string.Format(Resources.LoadingRows, mainDataGridView.RowCount, Controller.Model.RawData.Sum(x => x.Count)));
          mainDataGridView.Invalidate();
        });
    }

    /// <summary>
    /// Requires a controller. Choosing the index that is already current does nothing, so no reload
    /// happens.
    /// </summary>
    internal void SetCurrentFromDate(int index)
    {
      VsUIShell.SetWaitCursor();
      var model = Controller.Model;
      // Index 5 opens the custom time frame dialog. Each date the user picks is appended to its
      // list and selected. Nothing reloads if the dialog is cancelled or returns no dates.
      if (index == 5)
      {
        using (SelectTimeFrameForm form = new SelectTimeFrameForm())
        {
          if (DialogHelper.ShowDialog(form) == DialogResult.OK)
          {
            // The dialog can set both ends of the range, so picking from the from-date list may
            // also add and select a new to-date.
            var fromtime = form.FromTime;
            if (fromtime != null)
            {
              model.FromDateList.Add(fromtime);
              model.FromDateCurrentIndex = model.FromDateList.Count - 1;
            }
            var totime = form.ToTime;
            if (totime != null)
            {
              model.ToDateList.Add(totime);
              model.ToDateCurrentIndex = model.ToDateList.Count - 1;
            }
            if (fromtime != null || totime != null)
            {
              RefreshData();
            }
          }
        }
      }
      else if (model.FromDateCurrentIndex != index)
      {
        model.FromDateCurrentIndex = index;
        RefreshData();
      }
    }
    /// <summary>
    /// Requires a controller. The level is stored before ReloadFiltered, so the re-filter uses the
    /// new value.
    /// </summary>
    internal void SetCurrentLogLevel(LogLevel logLevel)
    {
      Controller.Model.LogLevel = logLevel;
      VsUIShell.SetWaitCursor();
      // Level, source and search changes only re-filter the loaded data and do not fetch it again.
      Controller.Model.ReloadFiltered();
      // RowCount must follow the filtered data, or GetCellValue would be asked for rows beyond it
      // and return empty cells.
      mainDataGridView.RowCount = Controller.Model.Data.Sum(x => x.Count);
      mainDataGridView.Invalidate();
    }

    /// <summary>
    /// Requires a controller. A log type outside the three cases leaves the column visibility as it
    /// was but still reloads.
    /// </summary>
    internal void SetCurrentLogType(LogType logType)
    {
      Controller.Model.LogType = logType;
      // Event ID applies to Azure and Windows event logs, and Provider only to Windows event logs.
      switch (Controller.Model.LogType)
      {
        case LogType.AzureLog:
          mainDataGridView.Columns["EventID"].Visible = true;
          mainDataGridView.Columns["Provider"].Visible = false;
          break;
        case LogType.DiagnosticInfrastructureLog:
          mainDataGridView.Columns["EventID"].Visible = mainDataGridView.Columns["Provider"].Visible = false;
          break;
        case LogType.WindowsEventsLog:
          mainDataGridView.Columns["EventID"].Visible = mainDataGridView.Columns["Provider"].Visible = true;
          break;
      }
      // Switching the log type always fetches the data again. Init relies on this to trigger the
      // first load.
      RefreshData();
    }

    /// <summary>
    /// Requires a controller. Invalidate also repaints the search highlight that CellPainting draws
    /// for the new term.
    /// </summary>
    internal void SetCurrentSearch(string value)
    {
      VsUIShell.SetWaitCursor();
      Controller.Model.SetCurrentSearch(value);
      mainDataGridView.RowCount = Controller.Model.Data.Sum(x => x.Count);
      mainDataGridView.Invalidate();
    }

    internal void SetCurrentSource(string value)
    {
      VsUIShell.SetWaitCursor();
      // The "(All)" entry is stored as null, meaning no source filter. GetCurrentSource turns null
      // back into "(All)".
      Controller.Model.Source = string.Equals(value, "(" + Resources.All + ")", StringComparison.Ordinal) ? null : value;
      Controller.Model.ReloadFiltered();
      mainDataGridView.RowCount = Controller.Model.Data.Sum(x => x.Count);
      mainDataGridView.Invalidate();
    }

    /// <summary>
    /// Requires a controller. It uses the same dialog flow as SetCurrentFromDate, adding both
    /// picked dates to their lists.
    /// </summary>
    internal void SetCurrentToDate(int index)
    {
      VsUIShell.SetWaitCursor();
      var model = Controller.Model;
      // Here index 1 plays the same role as index 5 does for the from-date list.
      if (index == 1)
      {
        using (SelectTimeFrameForm form = new SelectTimeFrameForm())
        {
          if (DialogHelper.ShowDialog(form) == DialogResult.OK)
          {
            var fromtime = form.FromTime;
            if (fromtime != null)
            {
              model.FromDateList.Add(fromtime);
              model.FromDateCurrentIndex = model.FromDateList.Count - 1;
            }
            var totime = form.ToTime;
            if (totime != null)
            {
              model.ToDateList.Add(totime);
              model.ToDateCurrentIndex = model.ToDateList.Count - 1;
            }
            if (fromtime != null || totime != null)
            {
              RefreshData();
            }
          }
        }
      }
      else if (model.ToDateCurrentIndex != index)
      {
        model.ToDateCurrentIndex = index;
        RefreshData();
      }
    }
    /// <summary>
    /// Shows the loading text while IsLoading is true and clears the status bar otherwise.
    /// RefreshData calls it at both ends of a load.
    /// </summary>
    internal void SetStatusBar()
    {
      if (!IsLoading)
      {
        StatusBarHelper.Clear();
        return;
      }
      StatusBarHelper.SetText(Resources.Loading);
    }

    /// <summary>
    /// Flips the model's search filter and resizes the grid to the result. It does nothing when no
    /// controller exists.
    /// </summary>
    internal void ToggleIsSearchFiltered()
    {
      if (Controller != null)
      {
        Controller.Model.SetIsSearchFiltered(!Controller.Model.IsSearchFiltered);
        mainDataGridView.RowCount = Controller.Model.Data.Sum(x => x.Count);
        mainDataGridView.Invalidate();
      }
    }
    /// <summary>
    /// The details pane starts collapsed, as set in InitializeComponent.
    /// </summary>
    internal void ToggleProperties()
    {
      splitContainer.Panel2Collapsed = !splitContainer.Panel2Collapsed;
    }

    /// <summary>
    /// Unlike the other getters, this one dereferences Controller without a null check.
    /// </summary>
    internal string GetCurrentSearch()
    {
      return Controller.Model.SearchTerm;
    }

    internal string[] GetSearchList()
    {
      if (Controller != null)
      {
        return Controller.Model.SearchList.ToArray();
      }
      return new string[] { };
    }

    /// <summary>
    /// Both null and an empty source are shown as "(All)", matching how SetCurrentSource stores
    /// that choice.
    /// </summary>
    internal string GetCurrentSource()
    {
      string value = Controller != null ? Controller.Model.Source : null;
      return string.IsNullOrEmpty(value) ? ("(" + Resources.All + ")") : value;
    }

    /// <summary>
    /// Requires a controller. For example, a role "Web" with instances a and b adds "Web (All)", a
    /// and b before the sort. Without a deployment, only "(All)" is returned.
    /// </summary>
    internal string[] GetSourceList()
    {
      var list = new List<string>();
      list.Add("(" + Resources.All+ ")");
      if (Controller.Model.Deployment != null)
      {
        // Role names are grouped case-insensitively. Each role gets a "Role (All)" entry followed
        // by its instances, and the whole list is then sorted, so the entries need not stay next
        // to each other.
        var data = Controller.Model.Deployment.RoleInstances.ToLookup(x => x.RoleName, x => x, StringComparer.CurrentCultureIgnoreCase);
        foreach (var role in data)
        {
          list.Add(role.Key + " " + "(" + Resources.All + ")");
          // The lookup is case-insensitive, so data[role.Key] returns every instance whose role
          // name differs only in case.
          list.AddRange(from x in data[role.Key] select x.Name);
        }
      }

      return list.OrderBy(x => x, StringComparer.CurrentCultureIgnoreCase).ToArray();
    }

    // Protected Methods

    protected override void Dispose(bool disposing)
    {
      // Only components is disposed here; the controls themselves are released by base.Dispose.
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    // Private Methods

    private object GetCellValue(int rowIndex, int columnIndex, bool needTooltip)
    {
      // The grid can ask for cells beyond the loaded data while RowCount and Data are briefly out
      // of step, so those cells stay empty instead of throwing.
      if (rowIndex < 0 || columnIndex < 0 || rowIndex >= Controller.Model.Data.Sum(x => x.Count))
      {
        return null;
      }
      // needTooltip is true for tooltips and the edit box. It selects the level name instead of
      // the icon and skips truncation.
      object value = null;

      LogEntry entry = null;
      int searchIndex = rowIndex;
      // Grid rows run newest first: the last collection in Data is read first, and each collection
      // is read from its end. With Data holding A (3 entries) then B (2 entries), row 0 is B[1],
      // row 1 is B[0] and row 2 is A[2].
      for (int i = Controller.Model.Data.Count - 1; i >= 0; i--)
      {
        var collection = Controller.Model.Data[i];

        if (searchIndex < collection.Count)
        {
          entry = collection[collection.Count - 1 - searchIndex];
          break;
        }
        else
        {
          searchIndex -= collection.Count;
        }
      }
      if (entry == null)
      {
        return null;
      }


      // The cases follow the column order added in InitializeComponent: Source, Time, Level,
      // EventID, Provider, Message. Reordering those columns means changing these numbers.
      switch (columnIndex)
      {
        case 0:
          value = entry.Source;
          break;
        case 1:
          // Entries carry UTC ticks, shown in local time.
          value = new DateTime(entry.EventTickCount, DateTimeKind.Utc).ToLocalTime().ToString();
          break;
        // The image column needs a bitmap, but its tooltip shows the level name. Critical and
        // Error share one icon, and any level not listed gets the ok icon.
        case 2:
          if (needTooltip)
          {
            // Enum ToString gives the member name, or the plain number for a level value that
            // LogLevel does not define.
            value = ((LogLevel)entry.Level).ToString();
          }
          else
          {
            switch ((LogLevel)entry.Level)
            {
              case LogLevel.Critical:
              case LogLevel.Error:
                value = Resources.error;
                break;
              case LogLevel.Information:
                value = Resources.information;
                break;
              case LogLevel.Warning:
                value = Resources.warning;
                break;
              default:
                value = Resources.ok;
                break;
            }
          }
          break;
        case 3:
          // An entry without an event ID leaves the cell empty.
          value = entry.EventId != null ? entry.EventId.Value.ToString() : null;
          break;
        case 4:
          value = entry.ProviderName;
          break;
        case 5:
          value = entry.Message;
          break;
      }

      // Long text is cut to MAX_LINE_LENGTH only for display in unselected cells. Tooltips, the
      // edit box and selected cells keep the full text.
      if (value is string)
      {
        if (!needTooltip &&
            !mainDataGridView.Rows[rowIndex].Selected &&
            !mainDataGridView.Rows[rowIndex].Cells[columnIndex].Selected &&
            value.ToString().Length > MAX_LINE_LENGTH)
        {
          // For example, a 300-character message in an unselected row is cut to its first 250
          // characters.
          value = value.ToString().Substring(0, MAX_LINE_LENGTH);
        }
      }
      return value;
    }

    /// <summary>
    /// Asks the shell to query every command's state again, so enabled flags follow IsLoading.
    /// </summary>
    private static void ForceUpdateUI()
    {
      VsUIShell.UpdateCommandUI();
    }

    /// <summary>
    /// Builds the layout: the grid goes in Panel1 and the read-only detail boxes and bold labels in
    /// Panel2. VirtualMode makes the grid pull every value through CellValueNeeded instead of
    /// storing rows.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogViewerUIControl));
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
      this.splitContainer = new System.Windows.Forms.SplitContainer();
      this.mainDataGridView = new System.Windows.Forms.DataGridView();
      this.Source = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Time = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Level = new System.Windows.Forms.DataGridViewImageColumn();
      this.EventID = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Provider = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Message = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.dateTextBox = new System.Windows.Forms.TextBox();
      this.levelTextBox = new System.Windows.Forms.TextBox();
      this.logTextBox = new System.Windows.Forms.TextBox();
      this.sourceTextBox = new System.Windows.Forms.TextBox();
      this.dateDescLabel = new System.Windows.Forms.Label();
      this.levelDescLabel = new System.Windows.Forms.Label();
      this.logDescLabel = new System.Windows.Forms.Label();
      this.messageTextBox = new System.Windows.Forms.TextBox();
      this.sourceDescLabel = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
      this.splitContainer.Panel1.SuspendLayout();
      this.splitContainer.Panel2.SuspendLayout();
      this.splitContainer.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.mainDataGridView)).BeginInit();
      this.SuspendLayout();
      // 
      // splitContainer
      // 
      resources.ApplyResources(this.splitContainer, "splitContainer");
      this.splitContainer.Name = "splitContainer";
      // 
      // splitContainer.Panel1
      // 
      this.splitContainer.Panel1.Controls.Add(this.mainDataGridView);
      // 
      // splitContainer.Panel2
      // 
      resources.ApplyResources(this.splitContainer.Panel2, "splitContainer.Panel2");
      this.splitContainer.Panel2.Controls.Add(this.dateTextBox);
      this.splitContainer.Panel2.Controls.Add(this.levelTextBox);
      this.splitContainer.Panel2.Controls.Add(this.logTextBox);
      this.splitContainer.Panel2.Controls.Add(this.sourceTextBox);
      this.splitContainer.Panel2.Controls.Add(this.dateDescLabel);
      this.splitContainer.Panel2.Controls.Add(this.levelDescLabel);
      this.splitContainer.Panel2.Controls.Add(this.logDescLabel);
      this.splitContainer.Panel2.Controls.Add(this.messageTextBox);
      this.splitContainer.Panel2.Controls.Add(this.sourceDescLabel);
      this.splitContainer.Panel2Collapsed = true;
      // 
      // mainDataGridView
      // 
      this.mainDataGridView.AllowUserToAddRows = false;
      this.mainDataGridView.AllowUserToDeleteRows = false;
      this.mainDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
      this.mainDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.mainDataGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
      dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
      dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
      dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
      dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
      dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
      dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
      this.mainDataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
      this.mainDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
      this.mainDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Source,
            this.Time,
            this.Level,
            this.EventID,
            this.Provider,
            this.Message});
      resources.ApplyResources(this.mainDataGridView, "mainDataGridView");
      this.mainDataGridView.GridColor = System.Drawing.SystemColors.Control;
      this.mainDataGridView.Name = "mainDataGridView";
      this.mainDataGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
      dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
      dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
      dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
      dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
      dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
      dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
      this.mainDataGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
      this.mainDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
      dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
      this.mainDataGridView.RowsDefaultCellStyle = dataGridViewCellStyle3;
      this.mainDataGridView.RowTemplate.Height = 24;
      this.mainDataGridView.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.True;
      this.mainDataGridView.VirtualMode = true;
      this.mainDataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.mainDataGridView_CellPainting);
      this.mainDataGridView.CellToolTipTextNeeded += new System.Windows.Forms.DataGridViewCellToolTipTextNeededEventHandler(this.mainDataGridView_CellToolTipTextNeeded);
      this.mainDataGridView.CellValueNeeded += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.mainDataGridView_CellValueNeeded);
      this.mainDataGridView.CurrentCellChanged += new System.EventHandler(this.mainDataGridView_CurrentCellChanged);
      this.mainDataGridView.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.mainDataGridView_EditingControlShowing);
      // 
      // Source
      // 
      resources.ApplyResources(this.Source, "Source");
      this.Source.Name = "Source";
      // 
      // Time
      // 
      resources.ApplyResources(this.Time, "Time");
      this.Time.Name = "Time";
      // 
      // Level
      // 
      resources.ApplyResources(this.Level, "Level");
      this.Level.Name = "Level";
      this.Level.ReadOnly = true;
      // 
      // EventID
      // 
      dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
      this.EventID.DefaultCellStyle = dataGridViewCellStyle4;
      resources.ApplyResources(this.EventID, "EventID");
      this.EventID.Name = "EventID";
      // 
      // Provider
      // 
      dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
      this.Provider.DefaultCellStyle = dataGridViewCellStyle5;
      resources.ApplyResources(this.Provider, "Provider");
      this.Provider.Name = "Provider";
      // 
      // Message
      // 
      this.Message.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      resources.ApplyResources(this.Message, "Message");
      this.Message.Name = "Message";
      // 
      // dateTextBox
      // 
      this.dateTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
      resources.ApplyResources(this.dateTextBox, "dateTextBox");
      this.dateTextBox.Name = "dateTextBox";
      this.dateTextBox.ReadOnly = true;
      // 
      // levelTextBox
      // 
      this.levelTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
      resources.ApplyResources(this.levelTextBox, "levelTextBox");
      this.levelTextBox.Name = "levelTextBox";
      this.levelTextBox.ReadOnly = true;
      // 
      // logTextBox
      // 
      this.logTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
      resources.ApplyResources(this.logTextBox, "logTextBox");
      this.logTextBox.Name = "logTextBox";
      this.logTextBox.ReadOnly = true;
      // 
      // sourceTextBox
      // 
      this.sourceTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
      resources.ApplyResources(this.sourceTextBox, "sourceTextBox");
      this.sourceTextBox.Name = "sourceTextBox";
      this.sourceTextBox.ReadOnly = true;
      // 
      // dateDescLabel
      // 
      resources.ApplyResources(this.dateDescLabel, "dateDescLabel");
      this.dateDescLabel.Name = "dateDescLabel";
      // 
      // levelDescLabel
      // 
      resources.ApplyResources(this.levelDescLabel, "levelDescLabel");
      this.levelDescLabel.Name = "levelDescLabel";
      // 
      // logDescLabel
      // 
      resources.ApplyResources(this.logDescLabel, "logDescLabel");
      this.logDescLabel.Name = "logDescLabel";
      // 
      // messageTextBox
      // 
      resources.ApplyResources(this.messageTextBox, "messageTextBox");
      this.messageTextBox.Name = "messageTextBox";
      this.messageTextBox.ReadOnly = true;
      // 
      // sourceDescLabel
      // 
      resources.ApplyResources(this.sourceDescLabel, "sourceDescLabel");
      this.sourceDescLabel.Name = "sourceDescLabel";
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.splitContainer);
      this.Name = "LogViewerUIControl";
      this.splitContainer.Panel1.ResumeLayout(false);
      this.splitContainer.Panel2.ResumeLayout(false);
      this.splitContainer.Panel2.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
      this.splitContainer.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.mainDataGridView)).EndInit();
      this.ResumeLayout(false);

    }

    private void mainDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
    {
      if (e.RowIndex < 0 || e.ColumnIndex < 0)
      {
        return;
      }

      // Every data cell is painted here; header cells (index below zero) keep the default
      // painting.
      e.Handled = true;

      // When a search term is set, only its first match in the cell is highlighted, drawn between
      // the background and the text. Cells without a term use the default painting.
      string searchTerm = Controller.Model.SearchTerm;
      if (!string.IsNullOrEmpty(searchTerm) && e.FormattedValue != null)
      {
        e.PaintBackground(e.CellBounds, true);

        string text = e.FormattedValue.ToString();
        int index = text.IndexOf(searchTerm, StringComparison.CurrentCultureIgnoreCase);
        if (index >= 0)
        {
          // The highlight sits 2 pixels below the cell top and 3 above its bottom; for example, a
          // 24-pixel cell gives a 19-pixel band.
          Rectangle rr = new Rectangle()
          {
            Y = e.CellBounds.Y + 2,
            Height = e.CellBounds.Height - 5,
          };
          // For the text "Error in Role" and the search term "role", index is 9, p1 is "Error in "
          // and p2 is "Role", keeping the cell's own casing.
          string p1 = text.Substring(0, index);
          string p2 = text.Substring(index, searchTerm.Length);

          Size size1 = TextRenderer.MeasureText(e.Graphics, p1, e.CellStyle.Font, e.CellBounds.Size, TextFormatFlags.NoPrefix);
          Size size2 = TextRenderer.MeasureText(e.Graphics, p2, e.CellStyle.Font, e.CellBounds.Size, TextFormatFlags.NoPrefix);

          // The offsets pull the highlight a few pixels left to make up for TextRenderer padding.
          // A match at the very start is anchored 2 pixels inside the cell.
          if (size1.Width > 5)
          {
            rr.X = e.CellBounds.X + size1.Width - 5;
          }
          else
          {
            rr.X = e.CellBounds.X + 2;
          }
          // The width is trimmed by 6 pixels so the band hugs the matched text instead of its
          // measured padding.
          rr.Width = size2.Width - 6;
          SolidBrush b;
          if ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected)
          {
            // A darker colour keeps the match visible against the selection highlight.
            b = new SolidBrush(Color.DarkGoldenrod);
          }
          else
          {
            b = new SolidBrush(Color.Orange);
          }

          e.Graphics.FillRectangle(b, rr);
          b.Dispose();
        }
        // The content is drawn last so the text stays on top of the highlight.
        e.PaintContent(e.CellBounds);
      }
      else
      {
        // Without a search term, every part is drawn by the grid's default painting.
        e.Paint(e.ClipBounds, e.PaintParts);
      }
    }

    private void mainDataGridView_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
    {
      // Tooltips get the untruncated text, and the level name for the icon column.
      object value = GetCellValue(e.RowIndex, e.ColumnIndex, true);
      if (value != null)
      {
        e.ToolTipText = value.ToString();
      }
    }

    private void mainDataGridView_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
    {
      // Every value the virtual grid shows comes through here, truncated unless its row or cell is
      // selected.
      e.Value = GetCellValue(e.RowIndex, e.ColumnIndex, false);
    }

    private void mainDataGridView_CurrentCellChanged(object sender, EventArgs e)
    {
      // Moving between cells of the same row does not reload the details pane.
      if (!object.Equals(LastSelectedRow, mainDataGridView.CurrentRow))
      {
        ShowDetails(mainDataGridView.CurrentRow);
      }
    }

    private void mainDataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
    {
      TextBox tb = e.Control as TextBox;
      if (tb != null)
      {
        // The editor belongs to the current cell, so its position picks the value shown.
        int row = mainDataGridView.CurrentCell.RowIndex;
        int col = mainDataGridView.CurrentCell.ColumnIndex;
        tb.Multiline = false;
        tb.ReadOnly = true;
        tb.BackColor = SystemColors.Window;
        // The editor becomes a read-only single-line box holding the untruncated value, so the
        // full text can be selected and copied.
        tb.Text = (string)GetCellValue(row, col, true);
      }
    }

    /// <summary>
    /// Passing null clears every details box; RefreshData does this before dropping the data.
    /// </summary>
    private void ShowDetails(DataGridViewRow row)
    {
      // Remembering the row lets CurrentCellChanged skip rebuilding the details when only the
      // column changes.
      LastSelectedRow = row;

      sourceTextBox.Text = row != null ? row.Cells["Source"].Value as string : null;
      // GetLogTypeList must keep the same order as the LogType values, starting at 1, because the
      // current type minus one indexes it.
      logTextBox.Text = row != null ? GetLogTypeList()[(int)GetCurrentLogType() - 1] : null;
      // Reading the Level cell's tooltip raises CellToolTipTextNeeded in virtual mode, so the box
      // gets the level name, not the icon.
      levelTextBox.Text = row != null ? row.Cells["Level"].ToolTipText : null;
      dateTextBox.Text = row != null ? row.Cells["Time"].Value as string : null;
      messageTextBox.Text = row != null ? row.Cells["Message"].Value as string : null;
    }
    #endregion Methods 
  }
}
