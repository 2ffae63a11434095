/*
 * Shows download progress for an update and moves the wizard on when the download ends. Initialize
 * clears earlier results from the shared property bag and passes three callbacks to the
 * controller. One opens ErrorUI, one updates the progress bar, and one opens InstallUpdateUI.
 * Cancel asks the controller to abort.
 */
using System;
using System.Windows.Forms;

namespace TalraRo.Updater.UI {
	internal partial class DownloadUpdateUI : UserControl, IUpdateUI {
		public UpdateWizardControl Wizard {
			get;
			private set;
		}

		public DownloadUpdateController Controller {
			get;
			private set;
		}

		public DownloadUpdateUI(UpdateWizardControl wizard, PropertyBag propertyBag) {
			InitializeComponent();
			Wizard = wizard;
			Controller = new DownloadUpdateController(propertyBag);
		}

		private void DownloadUpdateUI_Load(object sender, EventArgs e) {
			// The designer text of descLabel is used as a format string, and its first placeholder
			// gets the product name.
			descLabel.Text = string.Format(descLabel.Text, Controller.PropertyBag.Get<string>(Property.Product));
		}

		public override string Text {
			get {
				return Properties.Resources.DownloadUpdate;
			}
			set {
			}
		}

		public void Initialize() {
			// These are removed so later pages read only the exception and package path from this
			// attempt.
			Controller.PropertyBag.Remove(Property.Exception);
			Controller.PropertyBag.Remove(Property.PackagePath);

			Wizard.NextButtonShieldEnabled = false;
			Wizard.NextButtonText = TalraRo.AeroWizard.Properties.Resources.WizardNextText;

			Controller.DownloadUpdate(
				() => {
					// Each callback checks IsDisposed, so nothing acts on a page that is already
					// disposed.
					if (!IsDisposed) {
						Wizard.GoNextPage<ErrorUI>();
					}
				},
				percent => {
					if (!IsDisposed) {
						// BeginInvoke runs the update on the UI thread, and the first report
						// switches the bar from marquee to blocks.
						BeginInvoke(
							(MethodInvoker)(() => {
								progressBar.Style = ProgressBarStyle.Blocks;
								progressBar.Value = percent;
							})
						);
					}
				},
				() => {
					if (!IsDisposed) {
						Wizard.GoNextPage<InstallUpdateUI>();
					}
				}
			);
		}

		public void Cancel() {
			Controller.Abort();
		}

		public bool IsFinish {
			get {
				return false;
			}
		}

		public bool IsBackButtonEnabled {
			get {
				return false;
			}
		}

		public bool IsCancelButtonVisible {
			get {
				return true;
			}
		}

		public bool IsCancelButtonEnabled {
			get {
				return true;
			}
		}

		public bool IsNextButtonVisible {
			get {
				return false;
			}
		}

		public bool IsNextButtonEnabled {
			get {
				return false;
			}
		}

		private void DownloadUpdateUI_SizeChanged(object sender, EventArgs e) {
			progressBar.Width = Width - progressBar.Left;
		}
	}
}
