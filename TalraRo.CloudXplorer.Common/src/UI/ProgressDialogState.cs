namespace TalraRo.CloudXplorer.Common.UI
{
	public enum ProgressDialogState
	{
		Error,
		Finished,
	}
}
