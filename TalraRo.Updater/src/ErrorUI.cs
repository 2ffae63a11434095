/*
 * Final wizard page that shows the message of the exception stored in the shared property bag. The
 * message appears in a read-only text box that supports Ctrl+A, with Back and Next enabled and
 * Cancel hidden.
 */
using System;
using System.Windows.Forms;

namespace TalraRo.Updater.UI {
	internal partial class ErrorUI : UserControl, IUpdateUI {
		public UpdateWizardControl Wizard {
			get;
			private set;
		}

		public PropertyBag PropertyBag {
			get;
			private set;
		}

		public ErrorUI(UpdateWizardControl wizard, PropertyBag propertyBag) {
			InitializeComponent();
			Wizard = wizard;
			PropertyBag = propertyBag;
		}

		public override string Text {
			get {
				return Properties.Resources.Error;
			}
			set {
			}
		}

		public void Initialize() {
			Wizard.NextButtonShieldEnabled = false;
			Wizard.NextButtonText = TalraRo.AeroWizard.Properties.Resources.WizardNextText;
			var ex = PropertyBag.Get<Exception>(Property.Exception);
			// Uses the inner exception's message when there is one, otherwise the exception's own
			// message, and leaves the box empty when no exception is stored.
			textBox.Text = ex == null ? null : (ex.InnerException ?? ex).Message;
			// Clears the selection so the message does not appear highlighted.
			textBox.SelectionStart = textBox.SelectionLength = 0;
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

		private void ErrorUI_SizeChanged(object sender, EventArgs e) {
			textBox.Width = Width - textBox.Left;
		}

		private void textBox_KeyDown(object sender, KeyEventArgs e) {
			// Only an exact Ctrl+A is consumed, and any other key, including Ctrl+Shift+A, is
			// passed on.
			e.Handled = true;
			switch (e.KeyData) {
				case Keys.Control | Keys.A:
					textBox.SelectAll();
					break;
				default:
					e.Handled = false;
					break;
			}
		}
	}
}
