namespace TalraRo.CloudXplorer.Common
{
	public static class OperationUtilities
	{
		/// <summary>Whether a running operation goes on.</summary>
		public enum ContinueMode
		{
			No,
			Yes,
		}
	}
}
