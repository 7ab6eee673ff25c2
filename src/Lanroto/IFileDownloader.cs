/*
 * Both methods return an IEnumerator to be stepped and report float progress, a string error and
 * completion through callbacks.
 */
using System;
using System.Collections;

namespace Lanroto
{
	public interface IFileDownloader
	{
		IEnumerator download(string url, Action<float> cbProgress, Action<string> cbError, Action<byte[]> cbComplete);

		IEnumerator downloadToFile(string url, string filePath, uint fileSize, Action<float> cbProgress, Action<string> cbError, Action cbComplete);
	}
}
