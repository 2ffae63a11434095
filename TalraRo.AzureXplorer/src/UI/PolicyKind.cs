/*
 * Lists three kinds, Blob, Table and Queue, as a public enum numbered 0 to 2.
 */
namespace TalraRo.AzureXplorer.UI
{
	public enum PolicyKind
	{
		Blob,
		Table,
		Queue
	}
}
