/*
 * Holds the choices for a queue shared access signature: the start and expiry times, four access
 * flags and a policy. Each setter raises PropertyChanged only when the value really changes, so a
 * bound form can react to each edit.
 */
using System;

namespace TalraRo.AzureXplorer.UI {

	internal class QueueSharedAccessSignatureModel {
		public Services.QueueService.Queue Queue { get; private set; }

		/// <summary>
		/// The event carries no property name, so handlers must re-read whatever state they need.
		/// </summary>
		public event EventHandler<EventArgs> PropertyChanged;

		public QueueSharedAccessSignatureModel(Services.QueueService.Queue queue) {
			this.Queue = queue;
		}

		protected void OnPropertyChanged(EventArgs e) {
			if (PropertyChanged != null) {
				PropertyChanged(this, e);
			}
		}

		private DateTime? _StartTime;
		public DateTime? StartTime {
			get {
				return _StartTime;
			}

			set {
				// Nullable comparison: setting null over null, or the same time twice, raises no
				// event.
				if (_StartTime != value) {
					_StartTime = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private DateTime? _ExpiryTime;
		public DateTime? ExpiryTime {
			get {
				return _ExpiryTime;
			}

			set {
				if (_ExpiryTime != value) {
					_ExpiryTime = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private bool _ReadAccess;
		public bool ReadAccess {
			get {
				return _ReadAccess;
			}

			set {
				if (_ReadAccess != value) {
					_ReadAccess = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}
 
		private bool _AddAccess;
		public bool AddAccess {
			get {
				return _AddAccess;
			}

			set {
				if (_AddAccess != value) {
					_AddAccess = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private bool _UpdateAccess;
		public bool UpdateAccess {
			get {
				return _UpdateAccess;
			}

			set {
				if (_UpdateAccess != value) {
					_UpdateAccess = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private bool _ProcessAccess;
		public bool ProcessAccess {
			get {
				return _ProcessAccess;
			}

			set {
				if (_ProcessAccess != value) {
					_ProcessAccess = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private Services.SharedAccessPolicy _Policy;
		public Services.SharedAccessPolicy Policy {
			get {
				return _Policy;
			}

			set {
				// Compares by reference, so a different policy object with equal contents still
				// counts as a change.
				if (!object.ReferenceEquals(_Policy, value)) {
					_Policy = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}
	}
}
