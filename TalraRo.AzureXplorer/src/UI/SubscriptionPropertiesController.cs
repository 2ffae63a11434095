/*
 * Couples a subscription properties model with its dialog: it builds the model from the given
 * subscription, or from null, and shows the form modally.
 */
using System.Windows.Forms;

using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Helpers;

namespace TalraRo.AzureXplorer.UI {

	internal class SubscriptionPropertiesController {
		public SubscriptionPropertiesModel Model { get; private set; }

		public SubscriptionPropertiesController()
			: this(null) {
		}

		public SubscriptionPropertiesController(ISubscriptionProperties subscription) {
			this.Model = new SubscriptionPropertiesModel(subscription);
		}

		public DialogResult ShowDialog() {
			// The form is disposed as soon as the dialog closes, and its result is returned.
			using (SubscriptionPropertiesForm form = new SubscriptionPropertiesForm(this)) {
				return DialogHelper.ShowDialog(form);
			}
		}
	}
}
