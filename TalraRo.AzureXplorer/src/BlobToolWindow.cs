/*
 * Hosts the blob browser for one storage container as a Visual Studio tool window and forwards
 * each menu and toolbar command to its BlobUIControl. Init must run first: it sets the caption
 * from the account and container names and hands the container to the control. Attributes on each
 * private method bind it to a command ID. Exec methods run the action, and status methods set
 * Enabled or Checked by asking the control. Escape key messages are taken before normal
 * processing, and the status bar is cleared when Visual Studio asks this window for status
 * information.
 */
namespace TalraRo.AzureXplorer {
  using System;
  using System.ComponentModel.Design;
  using System.Globalization;
  using System.Runtime.InteropServices;
  using System.Windows.Forms;
  using TalraRo.AzureXplorer.Common;
  using TalraRo.AzureXplorer.Helpers;
  using TalraRo.AzureXplorer.Services.BlobService;
  using Microsoft.VisualStudio.Shell;
  using Microsoft.VisualStudio.Shell.Interop;
  using VSStd97CmdID = Microsoft.VisualStudio.VSConstants.VSStd97CmdID;
  using VSXtra;
  using VSXtra.Commands;
  using VSXtra.Windows;

  /// <summary>
  /// The window's toolbar sits at the top, and its menu ID comes from
  /// BlobToolWindowToolbarProvider.
  /// </summary>
  [Guid("68BB1A37-D36D-47C8-88A5-222ABC7160EE")]
  [ToolbarLocation(ToolbarLocation.Top)]
  [Toolbar(typeof(BlobToolWindowToolbarProvider))]
  [BitmapResourceId(10001, 0)]
  public sealed class BlobToolWindow : ToolWindowPane<AzureXplorerPackage, BlobUIControl>, IVsStatusbarUser {

    /// <summary>
    /// Call this before the window is used. Account and container are dereferenced without a null
    /// check, so a null for either throws. The caption is formatted with the invariant culture so
    /// it does not vary with the user's locale; the account name fills placeholder {0} of the
    /// resource string and the container name fills {1}.
    /// </summary>
    public void Init(IStorageAccount account, Container container) {
      this.Caption = string.Format(
        CultureInfo.InvariantCulture,
        Resources.BlobToolWindowTitle,
        account.AccountName,
        container.Name);
      // The control is initialised only after the caption is set, and receives this pane together
      // with the container.
      this.UIControl.Init(this, container);
    }

    /// <summary>
    /// Escape is intercepted on both key-down and key-up, and the result of ProcessEscapeKey
    /// decides whether the message counts as handled. Every other key and message goes to the base
    /// pane unchanged.
    /// </summary>
    protected override bool PreProcessMessage(ref Message m) {
      if (m.Msg == NativeMethods.WM_KEYDOWN || m.Msg == NativeMethods.WM_KEYUP) {
        // WParam carries the virtual-key code, and the zero test skips the comparison when no code
        // is present.
        if (m.WParam != IntPtr.Zero) {
          if (m.WParam.ToInt32() == NativeMethods.VK_ESCAPE) {
            return this.UIControl.ProcessEscapeKey();
          }
        }
      }

      return base.PreProcessMessage(ref m);
    }

    /// <summary>
    /// IVsStatusbarUser callback, which Visual Studio calls when this window becomes active. It
    /// clears the status bar and always reports success.
    /// </summary>
    public int SetInfo() {
      StatusBarHelper.Clear();

      return NativeMethods.S_OK;
    }

    #region Commands

    /// <summary>
    /// Each exec method runs the command with the matching ID in the blob tool window command set.
    /// A status method bound to the same ID decides whether it is enabled. Commands with no status
    /// method, such as Search, Report and GoUp, get no enable check here.
    /// </summary>
    [CommandExecMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 601)]
    private void Search() {
      this.UIControl.Search();
    }

    [CommandExecMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 600)]
    private void Report() {
      this.UIControl.Report();
    }

    [CommandExecMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 595)]
    private void ContentTypes() {
      this.UIControl.ContentTypes();
    }

    [CommandExecMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 514)]
    private void GoUp() {
      this.UIControl.GoUp();
    }

    [CommandExecMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 512)]
    private void GoBack() {
      this.UIControl.GoBack();
    }

    [CommandStatusMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 512)]
    private void CanGoBack(OleMenuCommand command) {
      command.Enabled = this.UIControl.CanGoBack();
    }

    [CommandExecMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 513)]
    private void GoForward() {
      this.UIControl.GoForward();
    }

    [CommandStatusMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 513)]
    private void CanGoForward(OleMenuCommand command) {
      command.Enabled = this.UIControl.CanGoForward();
    }

    [CommandExecMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 628)]
    private void NewFolder() {
      this.UIControl.CreateDirectory();
    }

    /// <summary>
    /// IDs 629 and 515 both run the same refresh, and CanRefreshData below covers both.
    /// </summary>
    [CommandExecMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 629)]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 515)]
    private void RefreshData() {
      this.UIControl.RefreshData();
    }

    [CommandStatusMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 515)]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 629)]
    private void CanRefreshData(OleMenuCommand command) {
      command.Enabled = this.UIControl.CanRefreshData();
    }

    /// <summary>
    /// The attribute binding, not the order in the source, pairs this status check with
    /// ShowProperties for IDs 516 and 624.
    /// </summary>
    [CommandStatusMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 516)]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 624)]
    private void CanShowProperties(OleMenuCommand command) {
      command.Enabled = this.UIControl.CanShowProperties();
    }

    [CommandExecMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 516)]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 624)]
    private void ShowProperties() {
      this.UIControl.ShowProperties();
    }

    [CommandStatusMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 625)]
    private void CanRename(OleMenuCommand command) {
      command.Enabled = this.UIControl.CanRename();
    }

    [CommandExecMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 625)]
    private void Rename() {
      this.UIControl.Rename();
    }

    /// <summary>
    /// Delete, Cut, Copy and Paste are bound to the standard Visual Studio command IDs rather than
    /// this window's set, so the shell's own edit commands reach these handlers.
    /// </summary>
    [CommandStatusMethod]
    [VsCommandId(VSStd97CmdID.Delete)]
    private void CanDelete(OleMenuCommand command) {
      command.Enabled = this.UIControl.CanDelete();
    }

    [CommandExecMethod]
    [VsCommandId(VSStd97CmdID.Delete)]
    private void Delete() {
      this.UIControl.Delete();
    }

    [CommandExecMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 592)]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 627)]
    private void UploadBlockBlob() {
      this.UIControl.UploadBlockBlob();
    }

    [CommandStatusMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 592)]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 627)]
    private void CanUploadBlockBlob(OleMenuCommand command) {
      command.Enabled = this.UIControl.CanUploadBlockBlob();
    }

    [CommandExecMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 593)]
    private void UploadPageBlob() {
      this.UIControl.UploadPageBlob();
    }

    [CommandStatusMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 593)]
    private void CanUploadPageBlob(OleMenuCommand command) {
      command.Enabled = this.UIControl.CanUploadPageBlob();
    }

    [CommandExecMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 596)]
    private void TogglePreview() {
      this.UIControl.TogglePreview();
    }

    /// <summary>
    /// One status handler covers the three preview-format commands (597 text, 598 image, 599 hex).
    /// All three are enabled together exactly when the control reports that preview is enabled.
    /// </summary>
    [CommandStatusMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 597)]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 599)]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 598)]
    private void PreviewAs(OleMenuCommand command) {
      command.Enabled = this.UIControl.IsPreviewEnabled();
    }

    [CommandExecMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 597)]
    private void PreviewAsText() {
      this.UIControl.PreviewAsText();
    }

    [CommandExecMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 598)]
    private void PreviewAsImage() {
      this.UIControl.PreviewAsImage();
    }

    [CommandExecMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 599)]
    private void PreviewAsHex() {
      this.UIControl.PreviewAsHex();
    }

    [CommandExecMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 608)]
    private void BlobCopy() {
      this.UIControl.BlobCopy();
    }

    [CommandStatusMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 608)]
    private void CanBlobCopy(OleMenuCommand command) {
      command.Enabled = this.UIControl.CanBlobCopy();
    }

    [CommandExecMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 609)]
    private void BlobMove() {
      this.UIControl.BlobMove();
    }

    [CommandStatusMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 609)]
    private void CanBlobMove(OleMenuCommand command) {
      command.Enabled = this.UIControl.CanBlobMove();
    }

    [CommandExecMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 594)]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 626)]
    private void Download() {
      this.UIControl.Download();
    }

    [CommandStatusMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 594)]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 626)]
    private void CanDownload(OleMenuCommand command) {
      command.Enabled = this.UIControl.CanDownload();
    }

    /// <summary>
    /// Cut and Copy share one enable check; Paste has its own below.
    /// </summary>
    [CommandStatusMethod]
    [VsCommandId(VSStd97CmdID.Cut)]
    [VsCommandId(VSStd97CmdID.Copy)]
    private void CanCopyOrCut(OleMenuCommand command) {
      command.Enabled = this.UIControl.CanCopyOrCut();
    }

    [CommandExecMethod]
    [VsCommandId(VSStd97CmdID.Copy)]
    private void Copy() {
      this.UIControl.Copy();
    }

    [CommandExecMethod]
    [VsCommandId(VSStd97CmdID.Cut)]
    private void Cut() {
      this.UIControl.Cut();
    }

    [CommandExecMethod]
    [VsCommandId(VSStd97CmdID.Paste)]
    private void Paste() {
      this.UIControl.Paste();
    }

    [CommandStatusMethod]
    [VsCommandId(VSStd97CmdID.Paste)]
    private void CanPaste(OleMenuCommand command) {
      command.Enabled = this.UIControl.CanPaste();
    }

    /// <summary>
    /// Sets Checked rather than Enabled, so the four view commands act like radio items and only
    /// the ID matching the control's current view is checked. For example, with the Details view
    /// current, 769 is checked and 770, 771 and 772 are unchecked.
    /// </summary>
    [CommandStatusMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 769)]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 770)]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 772)]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 771)]
    private void CanSwitchView(OleMenuCommand command) {
      // Stays false for any ID outside the four cases, which leaves that item unchecked.
      bool enabled = false;
      View currentView = this.UIControl.CanSwitchView();

      switch (command.CommandID.ID) {
        case 770:
          enabled = (currentView == View.List);
          break;

        case 771:
          enabled = (currentView == View.LargeIcon);
          break;

        case 772:
          enabled = (currentView == View.SmallIcon);
          break;

        case 769:
          enabled = (currentView == View.Details);
          break;
      }

      command.Checked = enabled;
    }

    /// <summary>
    /// Maps the invoked command ID to a View and applies it: 770 gives List, 771 LargeIcon and 772
    /// SmallIcon. ID 769, and any other ID, falls to Details through the default branch.
    /// </summary>
    [CommandExecMethod]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 770)]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 772)]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 771)]
    [CommandId(GuidList.guidBlobToolWindowCmdSetString, 769)]
    private void SwitchView(OleMenuCommand command) {
      View view;
      switch (command.CommandID.ID) {
        case 770:
          view = View.List;
          break;

        case 771:
          view = View.LargeIcon;
          break;

        case 772:
          view = View.SmallIcon;
          break;

        default:
          view = View.Details;
          break;
      }

      this.UIControl.SwitchView(view);
    }
    #endregion
  }

  /// <summary>
  /// Supplies the command ID of the toolbar that the Toolbar attribute on BlobToolWindow names,
  /// which is ID 257 in the blob command set. A new CommandID is built on each read.
  /// </summary>
  class BlobToolWindowToolbarProvider : IToolbarProvider {
    public CommandID CommandId {
      get { return new CommandID(GuidList.guidBlobToolWindowCmdSet, 257); }
    }
  }
}
