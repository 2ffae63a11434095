/*
 * Holds the file item whose revisions the revisions dialog lists.
 */
namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
	using GoogleDrive.Infrastructure;

	internal class RevisionsModel
	{
		public FileItem Item { get; private set; }

		public RevisionsModel(FileItem item) => Item = item;
	}
}
