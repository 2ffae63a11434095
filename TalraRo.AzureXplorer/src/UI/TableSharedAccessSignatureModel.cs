/*
 * Models holding the inputs for a shared access signature over a table key range or over blobs,
 * plus small holders for generated signatures and for a policy being edited. Each notifying setter
 * raises PropertyChanged only when the stored value really changes, and always with
 * EventArgs.Empty. A listener therefore learns that something changed but not what, and must
 * re-read the model.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services;

namespace TalraRo.AzureXplorer.UI
{
	/// <summary>
	/// Holds the table, its account, the partition and row key range, the time window, four table
	/// access flags and a shared access policy.
	/// </summary>
	internal class TableSharedAccessSignatureModel
	{
		#region Methods

		public event EventHandler<EventArgs> PropertyChanged;

		/// <summary>
		/// Copies the handler to a local first, so a handler removed between the null check and the
		/// call is not invoked through null.
		/// </summary>
		protected void OnPropertyChanged(EventArgs e)
		{
			EventHandler<EventArgs> propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, e);
			}
		}

		#endregion

		#region Ctor

		/// <summary>
		/// The keys go through their setters, but no handler can be attached before the constructor
		/// returns, so no event is raised here.
		/// </summary>
		public TableSharedAccessSignatureModel(IStorageAccount account, string table, string startPartitionKey, string startRowKey, string endPartitionKey, string endRowKey)
		{
			this.Table = table;
			this.Account = account;
			this.StartPartitionKey = startPartitionKey;
			this.StartRowKey = startRowKey;
			this.EndPartitionKey = endPartitionKey;
			this.EndRowKey = endRowKey;
		}

		#endregion

		#region Properties

		public string Table { get; private set; }

		public IStorageAccount Account { get; private set; }

		private string _StartPartitionKey;

		public string StartPartitionKey
		{
			get
			{
				return this._StartPartitionKey;
			}
			set
			{
				// Strings compare by value, so assigning equal text, or null over null, raises
				// nothing.
				if (this._StartPartitionKey != value)
				{
					this._StartPartitionKey = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private string _StartRowKey;

		public string StartRowKey
		{
			get
			{
				return this._StartRowKey;
			}
			set
			{
				if (this._StartRowKey != value)
				{
					this._StartRowKey = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private string _EndRowKey;

		public string EndRowKey
		{
			get
			{
				return this._EndRowKey;
			}
			set
			{
				if (this._EndRowKey != value)
				{
					this._EndRowKey = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private string _EndPartitionKey;

		public string EndPartitionKey
		{
			get
			{
				return this._EndPartitionKey;
			}
			set
			{
				if (this._EndPartitionKey != value)
				{
					this._EndPartitionKey = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private DateTime? _StartTime;

		public DateTime? StartTime
		{
			get
			{
				return this._StartTime;
			}
			set
			{
				DateTime? old = this._StartTime;

				// Fires when exactly one of the old and new values is null, or when both are set
				// and differ; null over null and equal times stay silent.
				if ((old == null) != (value == null) || (old != null && old.Value != value.Value))
				{
					this._StartTime = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private DateTime? _ExpiryTime;

		public DateTime? ExpiryTime
		{
			get
			{
				return this._ExpiryTime;
			}
			set
			{
				DateTime? old = this._ExpiryTime;

				if ((old == null) != (value == null) || (old != null && old.Value != value.Value))
				{
					this._ExpiryTime = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private bool _ReadAccess;

		public bool ReadAccess
		{
			get
			{
				return this._ReadAccess;
			}
			set
			{
				// Flags raise the event only when flipped.
				if (this._ReadAccess != value)
				{
					this._ReadAccess = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private bool _AddAccess;

		public bool AddAccess
		{
			get
			{
				return this._AddAccess;
			}
			set
			{
				if (this._AddAccess != value)
				{
					this._AddAccess = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private bool _UpdateAccess;

		public bool UpdateAccess
		{
			get
			{
				return this._UpdateAccess;
			}
			set
			{
				if (this._UpdateAccess != value)
				{
					this._UpdateAccess = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private bool _DeleteAccess;

		public bool DeleteAccess
		{
			get
			{
				return this._DeleteAccess;
			}
			set
			{
				if (this._DeleteAccess != value)
				{
					this._DeleteAccess = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private SharedAccessPolicy _Policy;

		public SharedAccessPolicy Policy
		{
			get
			{
				return this._Policy;
			}
			set
			{
				// The policy is compared by reference, so assigning a different but equal instance
				// still raises the event.
				if (!object.ReferenceEquals(this._Policy, value))
				{
					this._Policy = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		#endregion
	}

	/// <summary>
	/// Plain holder for one generated signature's ObjectName, Method and Signature strings, with no
	/// change notification.
	/// </summary>
	[System.Reflection.Obfuscation(Feature = "properties renaming")]
	internal class BlobSharedAccessSignatureContainer
	{
		public string ObjectName { get; set; }

		public string Method { get; set; }

		public string Signature { get; set; }
	}

	/// <summary>
	/// Blob counterpart of the table model, with the same notifying time window and policy. It has
	/// read, write, delete and list flags instead of table rights, and no key range.
	/// </summary>
	internal class BlobSharedAccessSignatureModel
	{
		#region Methods

		public event EventHandler<EventArgs> PropertyChanged;

		protected void OnPropertyChanged(EventArgs e)
		{
			EventHandler<EventArgs> propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, e);
			}
		}

		#endregion

		#region Ctor

		public BlobSharedAccessSignatureModel()
		{
			// Signatures starts as an empty list so bindings have one from the start; Items,
			// ObjectType and Signatures raise no event when replaced.
			this.Signatures = new BindingList<object>();
		}

		#endregion

		#region Properties

		public object[] Items { get; set; }

		public TalraRo.AzureXplorer.Services.BlobService.BlobSharedAccessSignatureObjectType ObjectType { get; set; }

		public BindingList<object> Signatures { get; set; }

		private DateTime? _StartTime;

		public DateTime? StartTime
		{
			get
			{
				return this._StartTime;
			}
			set
			{
				DateTime? old = this._StartTime;

				// Same null-aware test as the table model: only a real change of the nullable time
				// raises PropertyChanged.
				if ((old == null) != (value == null) || (old != null && old.Value != value.Value))
				{
					this._StartTime = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private DateTime? _ExpiryTime;

		public DateTime? ExpiryTime
		{
			get
			{
				return this._ExpiryTime;
			}
			set
			{
				DateTime? old = this._ExpiryTime;

				if ((old == null) != (value == null) || (old != null && old.Value != value.Value))
				{
					this._ExpiryTime = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private bool _ReadAccess;

		public bool ReadAccess
		{
			get
			{
				return this._ReadAccess;
			}
			set
			{
				if (this._ReadAccess != value)
				{
					this._ReadAccess = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private bool _WriteAccess;

		public bool WriteAccess
		{
			get
			{
				return this._WriteAccess;
			}
			set
			{
				if (this._WriteAccess != value)
				{
					this._WriteAccess = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private bool _DeleteAccess;

		public bool DeleteAccess
		{
			get
			{
				return this._DeleteAccess;
			}
			set
			{
				if (this._DeleteAccess != value)
				{
					this._DeleteAccess = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private bool _ListAccess;

		public bool ListAccess
		{
			get
			{
				return this._ListAccess;
			}
			set
			{
				if (this._ListAccess != value)
				{
					this._ListAccess = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		private SharedAccessPolicy _Policy;

		public SharedAccessPolicy Policy
		{
			get
			{
				return this._Policy;
			}
			set
		{
				// Reference comparison again, as in the table model.
				if (!object.ReferenceEquals(this._Policy, value))
				{
					this._Policy = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		#endregion
	}

	/// <summary>
	/// Pairs a policy with its PolicyKind. SetPolicy replaces the policy without raising any event,
	/// and the kind is fixed at construction.
	/// </summary>
	[System.Reflection.Obfuscation(Feature = "properties renaming")]
	internal class PolicyEditModel
	{
		public PolicyEditModel(SharedAccessPolicy policy, PolicyKind kind)
		{
			this.PolicyKind = kind;
			this.SetPolicy(policy);
		}

		#region Methods

		public void SetPolicy(SharedAccessPolicy policy)
		{
			this.Policy = policy;
		}

		#endregion

		#region Properties

		public SharedAccessPolicy Policy { get; private set; }

		public PolicyKind PolicyKind { get; private set; }

		#endregion
	}
}
