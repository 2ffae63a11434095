/*
 * Wizard page that shows the product name and update version from the shared property bag. It
 * relabels Next with the Update resource, keeps Back and Next enabled, and hides Cancel.
 */
using TalraRo.Updater.Helpers;
using System;
using System.Windows.Forms;

namespace TalraRo.Updater.UI {
	internal partial class UpdateAvailableUI : UserControl, IUpdateUI {
		public UpdateWizardControl Wizard {
			get;
			private set;
		}

		public PropertyBag PropertyBag {
			get;
			private set;
		}

		public UpdateAvailableUI(UpdateWizardControl wizard, PropertyBag propertyBag) {
			InitializeComponent();
			Wizard = wizard;
			PropertyBag = propertyBag;
		}

		private void UpdateAvailableUI_Load(object sender, EventArgs e) {

		}

		public override string Text {
			get {
				return Properties.Resources.UpdateAvailable;
			}
			set {
			}
		}

		public void Initialize() {
			// Placeholder {0} gets the product name and {1} gets the update version.
			descLabel.Text = String.Format(descLabel.Text, PropertyBag.Get<string>(Property.Product), PropertyBag.Get<Version>(Property.UpdateVersion));
			// The shield icon appears on Next only when SecurityHelper.IsAdmin(true) returns
			// false.
			Wizard.NextButtonShieldEnabled = !SecurityHelper.IsAdmin(true);
			Wizard.NextButtonText = Properties.Resources.Update;
		}

		public void Cancel() {
		}

		public bool IsFinish {
			get {
				return false;
			}
		}

		public bool IsBackButtonEnabled {
			get {
				return true;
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
				return true;
			}
		}

		public bool IsNextButtonEnabled {
			get {
				return true;
			}
		}
	}
}
