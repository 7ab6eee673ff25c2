// Stand-in for BestHTTP's HTTPRequest: one HTTP request sent over HttpClient (through HTTPManager.Proxy when
// set). The callback, progress and final state are delivered on the main thread by the update delegator;
// `yield return request` in a coroutine waits until the request has finished.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
	public sealed class HTTPRequest : IEnumerator
	{
		public Uri Uri { get; set; }

		public HTTPMethods MethodType { get; set; }

		public OnRequestFinishedDelegate Callback { get; set; }

		public OnDownloadProgressDelegate OnProgress;

		public HTTPRequestStates State { get; internal set; }

		public HTTPResponse Response { get; internal set; }

		public Exception Exception { get; internal set; }

		public object Tag { get; set; }

		/// <summary>
		/// Time allowed to open the connection; HTTPManager.ConnectTimeout by default.
		/// </summary>
		public TimeSpan ConnectTimeout { get; set; }

		/// <summary>
		/// Time allowed for the whole request; HTTPManager.RequestTimeout by default.
		/// </summary>
		public TimeSpan Timeout { get; set; }

		/// <summary>
		/// When set, the body is handed out in fragments of StreamFragmentSize bytes through
		/// Response.GetStreamedFragments, and the callback runs with State Processing for each batch.
		/// </summary>
		public bool UseStreaming { get; set; }

		public int StreamFragmentSize { get; set; }

		public HTTPProxy Proxy { get; set; }

		/// <summary>
		/// Sent as the body as it is; takes the place of the form fields.
		/// </summary>
		public byte[] RawData { get; set; }

		internal volatile bool connectTimedOut;

		private readonly Dictionary<string, List<string>> _headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
		private List<KeyValuePair<string, string>> _fields;
		private CancellationTokenSource _cancellation;
		private readonly CancellationTokenSource _abort = new CancellationTokenSource();

		internal CancellationToken abortToken
		{
			get { return _abort.Token; }
		}

		public HTTPRequest(Uri uri)
			: this(uri, HTTPMethods.Get, null)
		{
		}

		public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
			: this(uri, HTTPMethods.Get, callback)
		{
		}

		public HTTPRequest(Uri uri, HTTPMethods methodType)
			: this(uri, methodType, null)
		{
		}

		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			Uri = uri;
			MethodType = methodType;
			Callback = callback;
			State = HTTPRequestStates.Initial;
			ConnectTimeout = HTTPManager.ConnectTimeout;
			Timeout = HTTPManager.RequestTimeout;
			StreamFragmentSize = 4 * 1024;
			Proxy = HTTPManager.Proxy;
		}

		public void AddField(string fieldName, string value)
		{
			if (_fields == null)
			{
				_fields = new List<KeyValuePair<string, string>>();
			}
			_fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		/// <summary>
		/// Replaces every value of the header with this one.
		/// </summary>
		public void SetHeader(string name, string value)
		{
			_headers[name] = new List<string> { value };
		}

		internal Dictionary<string, List<string>> Headers
		{
			get { return _headers; }
		}

		public HTTPRequest Send()
		{
			HTTPUpdateDelegator.CheckInstance();
			State = HTTPRequestStates.Queued;
			_cancellation = CancellationTokenSource.CreateLinkedTokenSource(_abort.Token);
			Task.Run(Run);
			return this;
		}

		/// <summary>
		/// Stops the request (or the WebSocket's connect that it stands for); a running one finishes as Aborted.
		/// </summary>
		public void Abort()
		{
			_abort.Cancel();
		}

		private HttpRequestMessage BuildMessage()
		{
			HttpRequestMessage message = new HttpRequestMessage(ToHttpMethod(MethodType), Uri);
			message.Options.Set(HTTPManager.RequestKey, this);

			HttpContent content = null;
			if (RawData != null)
			{
				content = new ByteArrayContent(RawData);
			}
			else if (_fields != null)
			{
				content = new FormUrlEncodedContent(_fields);
			}
			message.Content = content;

			foreach (KeyValuePair<string, List<string>> header in _headers)
			{
				if (message.Headers.TryAddWithoutValidation(header.Key, header.Value))
				{
					continue;
				}
				if (content != null)
				{
					content.Headers.Remove(header.Key);
					content.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}
			return message;
		}

		private static HttpMethod ToHttpMethod(HTTPMethods method)
		{
			switch (method)
			{
			case HTTPMethods.Head: return HttpMethod.Head;
			case HTTPMethods.Post: return HttpMethod.Post;
			case HTTPMethods.Put: return HttpMethod.Put;
			case HTTPMethods.Delete: return HttpMethod.Delete;
			case HTTPMethods.Patch: return HttpMethod.Patch;
			case HTTPMethods.Merge: return new HttpMethod("MERGE");
			default: return HttpMethod.Get;
			}
		}

		private async Task Run()
		{
			State = HTTPRequestStates.Processing;
			CancellationTokenSource cts = _cancellation;
			if (Timeout > TimeSpan.Zero)
			{
				cts.CancelAfter(Timeout);
			}
			HTTPResponse response = null;
			try
			{
				HttpClient client = HTTPManager.GetClient(Proxy);
				using (HttpRequestMessage message = BuildMessage())
				using (HttpResponseMessage result = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cts.Token).ConfigureAwait(false))
				{
					response = new HTTPResponse(this, (int)result.StatusCode, result.ReasonPhrase, UseStreaming);
					foreach (KeyValuePair<string, IEnumerable<string>> header in result.Headers)
					{
						foreach (string value in header.Value)
						{
							response.AddHeader(header.Key, value);
						}
					}
					foreach (KeyValuePair<string, IEnumerable<string>> header in result.Content.Headers)
					{
						foreach (string value in header.Value)
						{
							response.AddHeader(header.Key, value);
						}
					}
					await ReadBody(result.Content, response, cts.Token).ConfigureAwait(false);
				}
				Finish(HTTPRequestStates.Finished, response, null);
			}
			catch (Exception ex)
			{
				if (_abort.IsCancellationRequested)
				{
					Finish(HTTPRequestStates.Aborted, null, null);
				}
				else if (connectTimedOut)
				{
					Finish(HTTPRequestStates.ConnectionTimedOut, null, null);
				}
				else if (ex is OperationCanceledException && cts.IsCancellationRequested)
				{
					Finish(HTTPRequestStates.TimedOut, null, null);
				}
				else
				{
					Finish(HTTPRequestStates.Error, null, ex);
				}
			}
		}

		private async Task ReadBody(HttpContent content, HTTPResponse response, CancellationToken token)
		{
			long? contentLength = content.Headers.ContentLength;
			int length = contentLength.HasValue ? (int)contentLength.Value : 0;
			int downloaded = 0;
			int fragmentSize = StreamFragmentSize > 0 ? StreamFragmentSize : 4 * 1024;

			using (Stream stream = await content.ReadAsStreamAsync(token).ConfigureAwait(false))
			using (MemoryStream body = new MemoryStream())
			{
				byte[] buffer = new byte[64 * 1024];
				int read;
				while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, token).ConfigureAwait(false)) > 0)
				{
					body.Write(buffer, 0, read);
					downloaded += read;
					if (UseStreaming && body.Length >= fragmentSize)
					{
						EmitFragments(body, response, fragmentSize, false);
					}
					PostProgress(downloaded, length);
				}
				if (UseStreaming)
				{
					EmitFragments(body, response, fragmentSize, true);
					response.allFragmentsReceived = true;
				}
				else
				{
					response.Data = body.ToArray();
				}
			}
		}

		/// <summary>
		/// Moves whole fragments (and at the end the rest) from the buffer to the response, and lets the
		/// callback take them on the main thread while the request is still Processing.
		/// </summary>
		private void EmitFragments(MemoryStream body, HTTPResponse response, int fragmentSize, bool flushRest)
		{
			byte[] all = body.ToArray();
			int offset = 0;
			while (all.Length - offset >= fragmentSize || (flushRest && offset < all.Length))
			{
				int size = Math.Min(fragmentSize, all.Length - offset);
				byte[] fragment = new byte[size];
				Buffer.BlockCopy(all, offset, fragment, 0, size);
				response.AddStreamedFragment(fragment);
				offset += size;
			}
			body.SetLength(0);
			body.Write(all, offset, all.Length - offset);
			if (!flushRest)
			{
				HTTPUpdateDelegator.Post(() =>
				{
					if (State < HTTPRequestStates.Finished && response.HasStreamedFragments())
					{
						Response = response;
						if (Callback != null)
						{
							Callback(this, response);
						}
					}
				});
			}
		}

		private void PostProgress(int downloaded, int length)
		{
			if (OnProgress == null)
			{
				return;
			}
			HTTPUpdateDelegator.Post(() =>
			{
				if (OnProgress != null && State < HTTPRequestStates.Finished)
				{
					OnProgress(this, downloaded, length);
				}
			});
		}

		private void Finish(HTTPRequestStates state, HTTPResponse response, Exception exception)
		{
			HTTPUpdateDelegator.Post(() =>
			{
				Response = response;
				Exception = exception;
				State = state;
				try
				{
					if (Callback != null)
					{
						Callback(this, response);
					}
				}
				finally
				{
					if (response != null && response.IsStreamed)
					{
						response.GetStreamedFragments();
						response.IsStreamingFinished = true;
					}
				}
			});
		}

		// IEnumerator: a coroutine that yields the request waits while it is not finished.
		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return State < HTTPRequestStates.Finished;
		}

		public void Reset()
		{
			throw new NotSupportedException();
		}
	}
}
