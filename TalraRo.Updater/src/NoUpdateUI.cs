/*
 * Finish page whose label names the product and whose title comes from the NoUpdates resource. It
 * offers Back and Next, and Cancel is hidden.
 */
using System;
using System.Windows.Forms;

namespace TalraRo.Updater.UI {
	internal partial class NoUpdateUI : UserControl, IUpdateUI {
		public UpdateWizardControl Wizard {
			get;
			private set;
		}

		public PropertyBag PropertyBag {
			get;
			private set;
		}

		public NoUpdateUI(UpdateWizardControl wizard, PropertyBag propertyBag) {
			InitializeComponent();
			Wizard = wizard;
			PropertyBag = propertyBag;
		}

		private void NoUpdateUI_Load(object sender, EventArgs e) {

		}

		public override string Text {
			get {
				return Properties.Resources.NoUpdates;
			}
			set {
			}
		}

		public void Initialize() {
			Wizard.NextButtonShieldEnabled = false;
			Wizard.NextButtonText = TalraRo.AeroWizard.Properties.Resources.WizardNextText;
			// The label text is a format string, and its first placeholder is filled with the
			// product name from the property bag each time the page is initialized.
			descLabel.Text = String.Format(descLabel.Text, PropertyBag.Get<string>(Property.Product));
		}

		public void Cancel() {
		}

		public bool IsFinish {
			get {
				return true;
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
