/*
 * Holds the choices for building a shared access signature: the target items, the object type, an
 * optional start and expiry time, four access flags, a policy and a list of signatures. The
 * setters for the times, flags and policy raise the one PropertyChanged event only when the value
 * changes, and always with empty args, so listeners must re-read the whole model. Items,
 * ObjectType and Signatures raise no event.
 */
using System;
using TalraRo.CloudXplorer.WindowsAzure.BlobService;
using System.ComponentModel;

namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
	class SharedAccessSignatureModel
	{
		public event EventHandler<EventArgs> PropertyChanged;
		protected void OnPropertyChanged(EventArgs e)
		{
			// Copying the delegate to a local means the null check and the call use the same
			// handler list even if a subscriber detaches in between.
			var handler = this.PropertyChanged;
			if (handler != null)
				handler(this, e);
		}

		public SharedAccessSignatureModel()
		{
			// Signatures starts out empty but has a public setter, so it can be replaced later,
			// even with null.
			Signatures = new BindingList<object>();
		}


		public object[] Items { get; set; }

		public SharedAccessSignatureObjectType ObjectType { get; set; }



		private DateTime? _StartTime;
		public DateTime? StartTime
		{
			get { return _StartTime; }
			set
			{
				// Lifted nullable comparison: null against null counts as equal, so clearing an
				// empty time raises no event.
				if (_StartTime != value)
				{
					_StartTime = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private DateTime? _ExpiryTime;
		public DateTime? ExpiryTime
		{
			get { return _ExpiryTime; }
			set
			{
				if (_ExpiryTime != value)
				{
					_ExpiryTime = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private bool _ReadAccess;
		public bool ReadAccess
		{
			get { return _ReadAccess; }
			set
			{
				if (_ReadAccess != value)
				{
					_ReadAccess = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private bool _WriteAccess;
		public bool WriteAccess
		{
			get { return _WriteAccess; }
			set
			{
				if (_WriteAccess != value)
				{
					_WriteAccess = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private bool _DeleteAccess;
		public bool DeleteAccess
		{
			get { return _DeleteAccess; }
			set
			{
				if (_DeleteAccess != value)
				{
					_DeleteAccess = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private bool _ListAccess;
		public bool ListAccess
		{
			get { return _ListAccess; }
			set
			{
				if (_ListAccess != value)
				{
					_ListAccess = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private SharedAccessPolicy _Policy;
		public SharedAccessPolicy Policy
		{
			get { return _Policy; }
			set
			{
				// Compares references, so a different but equal policy instance still raises the
				// event.
				if (!object.ReferenceEquals(_Policy, value))
				{
					_Policy = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		public BindingList<object> Signatures { get; set; }
	}
}
