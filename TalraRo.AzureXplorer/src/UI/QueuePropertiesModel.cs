using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using TalraRo.AzureXplorer.Services;
using QueueService = TalraRo.AzureXplorer.Services.QueueService;

namespace TalraRo.AzureXplorer.UI
{
	[System.Reflection.Obfuscation(Feature = "properties renaming")]
	internal class QueuePropertiesModel
	{
		public QueuePropertiesModel(QueueService.Queue queue)
		{
			Queue = queue;
		}

		/// <summary>
		/// Gets the name of the Queue.
		/// </summary>
		/// <remarks>This property doesn't change.</remarks>
		public string Name
		{
			get
			{
				return this.Queue.Name;
			}
		}

		/// <summary>
		/// Gets or sets number of messages.
		/// </summary>
		public int NumOfMessages
		{
			get;
			set;
		}

		/// <summary>
		/// If the <see cref="Metadata"/> property contains the same value as the instance passed to <see cref="SetMetadata"/>, returns <c>false</c>. otherwise <c>true</c>.
		/// </summary>
		public bool MetadataModified
		{
			get
			{
				// This compares references only. Editing the same collection in place does not
				// count as modified; only assigning another instance does.
				return !object.ReferenceEquals(this._CurrentMetadata, this._OriginalMetadata);
			}
		}

		public QueueService.Queue Queue
		{
			get;
			private set;
		}

		protected void OnPropertyChanged(EventArgs e)
		{
			// The local copy keeps a handler removed after the null check from causing a null
			// call.
			var handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		public event EventHandler<EventArgs> PropertyChanged;

		private bool _Modified;

		/// <summary>
		/// Gets or sets a value indicating if any properties of this Entity has been modified.
		/// </summary>
		public bool Modified
		{
			get
			{
				return this._Modified;
			}
			set
			{
				this._Modified = value;
				// Every assignment raises PropertyChanged, even when the value is unchanged.
				OnPropertyChanged(EventArgs.Empty);
			}
		}

		private List<SharedAccessPolicy> _CurrentPolicies;
		private List<SharedAccessPolicy> _OriginalPolicies;

		public void SetPolicies(List<SharedAccessPolicy> policies)
		{
			// Baseline and current share one instance, so PoliciesModified reads false afterwards.
			// Neither Modified nor PropertyChanged is touched.
			_OriginalPolicies = this._CurrentPolicies = policies;
		}

		public bool PoliciesModified
		{
			get
			{
				return !object.ReferenceEquals(_OriginalPolicies, _CurrentPolicies);
			}
		}

		public List<SharedAccessPolicy> Policies
		{
			get
			{
				return this._CurrentPolicies;
			}
			set
			{
				this._CurrentPolicies = value;
				// Modified is only ever set here, never cleared. Assigning the original instance
				// back leaves it true.
				if (this.PoliciesModified)
				{
					this.Modified = true;
				}
			}
		}

		#region Metadata

		NameValueCollection _CurrentMetadata, _OriginalMetadata;

		public void SetMetadata(NameValueCollection metadata)
		{
			this._OriginalMetadata = this._CurrentMetadata = metadata;
		}

		public NameValueCollection Metadata
		{
			get
			{
				return this._CurrentMetadata;
			}
			set
			{
				this._CurrentMetadata = value;
				if (this.MetadataModified)
				{
					this.Modified = true;
				}
			}
		}

		#endregion
	}
}
