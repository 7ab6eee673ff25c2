// Stand-in for BestHTTP's HTTPManager: the global settings of the requests (proxy, default timeouts) and the
// HttpClients that carry them, one per proxy, sharing one cookie jar as BestHTTP keeps cookies by default.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
	public static class HTTPManager
	{
		/// <summary>
		/// The proxy a new request takes (HTTPRequest copies it when made).
		/// </summary>
		public static HTTPProxy Proxy { get; set; }

		/// <summary>
		/// Default ConnectTimeout of a new request.
		/// </summary>
		public static TimeSpan ConnectTimeout { get; set; }

		/// <summary>
		/// Default Timeout (whole request) of a new request.
		/// </summary>
		public static TimeSpan RequestTimeout { get; set; }

		internal static readonly HttpRequestOptionsKey<HTTPRequest> RequestKey = new HttpRequestOptionsKey<HTTPRequest>("BestHTTP.HTTPRequest");

		private static readonly object _lock = new object();
		private static readonly Dictionary<string, HttpClient> _clients = new Dictionary<string, HttpClient>();
		private static readonly CookieContainer _cookies = new CookieContainer();

		static HTTPManager()
		{
			ConnectTimeout = TimeSpan.FromSeconds(20);
			RequestTimeout = TimeSpan.FromSeconds(60);
		}

		internal static HttpClient GetClient(HTTPProxy proxy)
		{
			string key = proxy == null ? string.Empty : proxy.Key;
			lock (_lock)
			{
				HttpClient client;
				if (!_clients.TryGetValue(key, out client))
				{
					SocketsHttpHandler handler = new SocketsHttpHandler();
					handler.UseProxy = proxy != null;
					handler.Proxy = proxy == null ? null : proxy.ToWebProxy();
					handler.UseCookies = true;
					handler.CookieContainer = _cookies;
					handler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
					handler.ConnectCallback = Connect;
					client = new HttpClient(handler);
					client.Timeout = Timeout.InfiniteTimeSpan;
					_clients.Add(key, client);
				}
				return client;
			}
		}

		/// <summary>
		/// Opens the TCP connection within the ConnectTimeout of the request that asked for it, and marks
		/// that request when the time runs out so it ends as ConnectionTimedOut.
		/// </summary>
		private static async ValueTask<System.IO.Stream> Connect(SocketsHttpConnectionContext context, CancellationToken token)
		{
			HTTPRequest request;
			context.InitialRequestMessage.Options.TryGetValue(RequestKey, out request);
			TimeSpan connectTimeout = request != null ? request.ConnectTimeout : ConnectTimeout;

			Socket socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
			socket.NoDelay = true;
			using (CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(token))
			{
				if (connectTimeout > TimeSpan.Zero)
				{
					cts.CancelAfter(connectTimeout);
				}
				try
				{
					await socket.ConnectAsync(context.DnsEndPoint, cts.Token).ConfigureAwait(false);
				}
				catch (OperationCanceledException)
				{
					socket.Dispose();
					if (!token.IsCancellationRequested && request != null)
					{
						request.connectTimedOut = true;
					}
					throw;
				}
				catch
				{
					socket.Dispose();
					throw;
				}
			}
			return new NetworkStream(socket, true);
		}
	}
}
