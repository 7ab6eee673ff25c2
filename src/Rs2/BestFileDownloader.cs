using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using Lanroto;
using BestHTTP;
using System.IO;

namespace Rs2
{
	/// <summary>
	/// Both methods are coroutines and report the result only through the callbacks, one of cbError
	/// or cbComplete per run.
	/// </summary>
	public class BestFileDownloader : IFileDownloader
	{				
		public virtual IEnumerator download(
			string url,
			Action<float> cbProgress,
			Action<string> cbError,
			Action<byte[]>cbComplete)
		{	
			string errorMessage = "";
			HTTPRequest request = new HTTPRequest(new Uri(url), (HTTPRequest req, HTTPResponse resp) => {
				switch (req.State)
				{
				// The request aborted, initiated by the user.
				case HTTPRequestStates.Aborted:					
					break;

				// Connecting to the server is timed out.
				case HTTPRequestStates.ConnectionTimedOut:					
					break;

				// The request didn't finished in the given time.
				case HTTPRequestStates.TimedOut:					
					break;
				}
			});
			//Connection timeout 5 secs
			request.ConnectTimeout = TimeSpan.FromSeconds(5);

			//Progress callback
			request.OnProgress = (b, downloaded, length) =>
			{
				// When the length is 0 the float division yields infinity or NaN rather than
				// throwing.
				cbProgress((float)downloaded/length);
			};

			request.Send();
			//Wait for download
			yield return request;

			HTTPResponse response = request.Response;
			// A null response means the request never completed, for example by timing out or
			// aborting; the exception, when present, gives the cause.
			if (response == null)
			{
				errorMessage = "No Response!";
				if(request.Exception != null)
				{
					errorMessage = errorMessage + " - " + request.Exception.Message;					
				}
				cbError(errorMessage);
			}
			else if(response.IsSuccess)
			{
				cbComplete(response.Data); //Complete!
			}
			else 
			{
				cbError(response.Message);
			}
			yield break;
		}

		public virtual IEnumerator downloadToFile(
			string url,
			string filePath,
			uint fileSize,
			Action<float> cbProgress,
			Action<string> cbError,
			Action cbComplete) 
		{
			//FileStream the fragments are written to
			FileStream fs = null;			

			string errorMessage = "";
						
			try
			{								
				// File.Create truncates an existing file, so the previous content is gone even if
				// the download then fails.
				fs = File.Create(filePath);
			}
			catch (Exception e)
			{
				cbError(e.Message);
				yield break;
			}												

			HTTPRequest request = new HTTPRequest(new Uri(url), (HTTPRequest req, HTTPResponse response) => {			
				switch (req.State)
				{
					// Processing and Finished both drain fragments, because fragments can still
					// arrive with the final state and would otherwise never be written.
					case HTTPRequestStates.Processing:
					case HTTPRequestStates.Finished:
					{
						//resp.GetStreamedFragments() returns all fragments got from the last run of the Update()
						List<byte[]> fragments = response.GetStreamedFragments();
						//Saving streamed file fragments
						if (fragments != null && fragments.Count > 0)
						{
							//Write to disk
							for (int i = 0, count = fragments.Count; i < count; ++i)
							{
								byte[] data = fragments[i];
								fs.Write(data, 0, data.Length);
							}													
						}	
						break;
					}
					case HTTPRequestStates.Aborted:									
						break;
					case HTTPRequestStates.ConnectionTimedOut:									
						break;
					case HTTPRequestStates.TimedOut:									
						break;
				}
			});

			//Connection timeout 4 secs
			request.ConnectTimeout = TimeSpan.FromSeconds(4);
			//The whole request has to be done in 8 secs
			request.Timeout = TimeSpan.FromSeconds(8);		
			request.UseStreaming = true;
			request.StreamFragmentSize = 1024 * 1024 * 2;//2M buffer

			//Progress callback
			request.OnProgress = (b, downloaded, length) =>
			{			
				if (fileSize > 0)
				{
					// The caller's expected size replaces the reported length, which may be
					// unknown or zero; fileSize 0 keeps the reported length. Example: 1048576 of
					// 4194304 bytes gives 0.25.
					length = (int)fileSize;
				}
				cbProgress((float)downloaded/length);
			};	

			request.Send();
			//Wait for download
			yield return request;

			//Wait until all streamed fragments are processed
			HTTPResponse resp = request.Response;
			// IsStreamingFinished turns true only after the callback has drained the last
			// fragments, so closing the stream before this loop ends would drop the tail of the
			// file.
			while (resp != null && !resp.IsStreamingFinished)
			{
				yield return null;
				resp = request.Response;
			}

			//Always close FileStream it is not needed anymore
			fs.Close();	

			bool isCompleted = false;
			//Checks for errors
			if (resp == null)
			{
				errorMessage = "No Response!";
				if (request.Exception != null)
				{
					errorMessage = errorMessage + " - " + request.Exception.Message;
				}
				cbError(errorMessage);
			}				
			else if (!resp.IsSuccess)
			{
				cbError(resp.Message);
			}	
			else
			{
				isCompleted = true;
				cbComplete();
			}

			// Any failure, including no response or an HTTP error status, deletes the file so no
			// partial download is left at filePath.
			if (!isCompleted)
			{
				//Remove incomplete file
				File.Delete(filePath);				
			}
			fs.Dispose();
			//Collect memory after async operation finished				
			GC.Collect();					
			yield break;
		}		
	}
}
