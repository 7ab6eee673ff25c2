/*
 * Download progress callback with int counts, whereas the upload callback uses long counts.
 */
namespace BestHTTP
{
	public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, int downloaded, int downloadLength);
}
