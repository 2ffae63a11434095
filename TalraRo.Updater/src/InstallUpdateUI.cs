using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalraRo.Updater.UI {
	/// <summary>
	/// Runs the downloaded setup package and tells when it has finished.
	/// </summary>
	internal class InstallUpdateUI : UserControl, IUpdateUI {
		private readonly Label descLabel = new Label { AutoSize = true, Location = new Point(0, 0) };
		private readonly ProgressBar progressBar = new ProgressBar { Location = new Point(0, 30), Size = new Size(400, 23), Style = ProgressBarStyle.Marquee };
		private bool installed;

		public UpdateWizardControl Wizard {
			get;
			private set;
		}

		public InstallUpdateController Controller {
			get;
			private set;
		}

		public InstallUpdateUI(UpdateWizardControl wizard, PropertyBag propertyBag) {
			Controls.Add(progressBar);
			Controls.Add(descLabel);
			Wizard = wizard;
			Controller = new InstallUpdateController(propertyBag);
		}

		public override string Text {
			get {
				return Properties.Resources.InstallUpdate;
			}
			set {
			}
		}

		public void Initialize() {
			installed = false;
			Wizard.NextButtonShieldEnabled = false;
			Wizard.NextButtonText = TalraRo.AeroWizard.Properties.Resources.WizardNextText;
			string product = Controller.PropertyBag.Get<string>(Property.Product);
			descLabel.Text = String.Format(Properties.Resources.InstallingUpdate, product);
			progressBar.Visible = true;

			Controller.InstallUpdate(
				Handle,
				() => {
					if (!IsDisposed) {
						Wizard.GoNextPage<ErrorUI>();
					}
				},
				() => {
					if (!IsDisposed) {
						installed = true;
						progressBar.Visible = false;
						descLabel.Text = String.Format(Properties.Resources.UpdateInstalled, product);
						Wizard.UpdateButtons();
					}
				}
			);
		}

		public void Cancel() {
			Controller.Abort();
		}

		/// <summary>
		/// Once the setup package has run this is the final page.
		/// </summary>
		public bool IsFinish {
			get {
				return installed;
			}
		}

		public bool IsBackButtonEnabled {
			get {
				return false;
			}
		}

		public bool IsCancelButtonVisible {
			get {
				return false;
			}
		}

		public bool IsCancelButtonEnabled {
			get {
				return false;
			}
		}

		public bool IsNextButtonVisible {
			get {
				return installed;
			}
		}

		public bool IsNextButtonEnabled {
			get {
				return installed;
			}
		}
	}
}
