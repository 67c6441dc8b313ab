/*
 * Downloads a document, or its original file, by id through a named service and returns a string.
 */
namespace VALNEVIK.Huxley.UI.Controllers.InTray
{
	public interface IS3FileDownloader
	{
		string DownLoadFile(string documentId, string serviceName);

		string DownLoadOriginalFile(string documentId, string fileNameWithExtension, string serviceName);
	}
}
