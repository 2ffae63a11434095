/*
 * Model behind the table properties dialog. It holds the account, the table name, the policy list
 * and a Modified flag. Policy changes are found by reference: SetPolicies records the loaded list
 * as both original and current, and assigning any other list object through Policies marks the
 * model modified, which raises PropertyChanged.
 */
using System;
using System.Collections.Generic;

using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services;
using System.Reflection;

namespace TalraRo.AzureXplorer.UI {

	#region TablePropertiesModel

	[Obfuscation(Feature = "properties renaming")]
	internal class TablePropertiesModel {
		public IStorageAccount Account { get; private set; }
		public string TableName { get; private set; }

		public TablePropertiesModel(IStorageAccount account, string tableName) {
			this.Account = account;
			this.TableName = tableName;
		}

		/// <summary>
		/// Raised on every set of Modified, even when the value is the same.
		/// </summary>
		public event EventHandler<EventArgs> PropertyChanged;

		protected void OnPropertyChanged(EventArgs e) {
			if (PropertyChanged != null) {
				PropertyChanged(this, e);
			}
		}

		private bool _Modified;
		public bool Modified {
			get { return _Modified; }
			set {
				this._Modified = value;
				this.OnPropertyChanged(EventArgs.Empty);
			}
		}

		#region Policies

		private List<SharedAccessPolicy> _CurrentPolicies;
		private List<SharedAccessPolicy> _OriginalPolicies;

		public void SetPolicies(List<SharedAccessPolicy> policies) {
			// Both fields share one reference, so PoliciesModified is false right after loading.
			this._OriginalPolicies = this._CurrentPolicies = policies;
		}

		public bool PoliciesModified {
			get {
				// Compares references, not contents, so an equal copy still counts as modified.
				return !object.ReferenceEquals(this._OriginalPolicies, this._CurrentPolicies);
			}
		}

		public List<SharedAccessPolicy> Policies {
			get {
				return _CurrentPolicies;
			}

			set {
				this._CurrentPolicies = value;

				// Setting the original list back does not clear Modified, because the flag is only
				// ever set here.
				if (this.PoliciesModified) {
					this.Modified = true;
				}
			}
		}

		#endregion
	}

	#endregion
}
