/*
 * Declares downloading and opening files, with a FileDownloaded event that carries a path, and
 * cancelling a download.
 */
namespace Cytazo.Apps.Interfaces
{
	public delegate void FileDownloadedEvent(string path);

	public interface IFileManager
	{
		event FileDownloadedEvent FileDownloaded;

		void DownloadFileAndOpenFile(string fileUrl, string fileName);

		void OpenFile(string path);

		void CancelDownload();
	}
}
