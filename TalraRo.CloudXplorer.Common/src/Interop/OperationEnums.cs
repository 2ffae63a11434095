namespace TalraRo.CloudXplorer.Common.Interop
{
	/// <summary>The stage an operation shown in OperationsProgressDialog is in.</summary>
	public enum OperationMode
	{
		/// <summary>Work runs; counters and time remaining are shown.</summary>
		Run = 1,
		/// <summary>The operation is being prepared; totals are not known yet.</summary>
		Preflight = 2,
		/// <summary>Halted on an error or a question to the user.</summary>
		ErrorsHalted = 8,
	}

	/// <summary>What the operation shown in OperationsProgressDialog does.</summary>
	public enum OperationAction
	{
		None = 0,
		Moving = 1,
		Copying = 2,
		Recycling = 3,
		ApplyingAttributes = 4,
		Downloading = 5,
		Uploading = 8,
		Deleting = 10,
		Renaming = 11,
	}

	/// <summary>The answer to a name conflict when a file is copied onto an existing one.</summary>
	public enum ReplaceActionResult
	{
		Copy,
		CopyIfLarger,
		Replace,
	}
}
