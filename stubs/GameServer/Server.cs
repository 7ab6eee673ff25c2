// Stand-in for the game's servers: a small HTTP/1.1 server on 127.0.0.1 that the game reaches as its
// proxy (requests come with absolute URIs for the code's fixed hosts) or directly; it routes by path.
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	public sealed class Server : IDisposable
	{
		private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true };

		private readonly TcpListener _listener;
		private readonly CancellationTokenSource _stop = new CancellationTokenSource();
		private readonly List<Route> _routes = new List<Route>();

		public int Port { get; private set; }

		/// <summary>
		/// The in-memory state the replies are computed from.
		/// </summary>
		public World World { get; private set; }

		/// <summary>
		/// The chat server, on the World's chat port.
		/// </summary>
		public Chat Chat { get; private set; }

		/// <summary>
		/// The game rooms, and the match server (the WebSocket at /match) that fills them.
		/// </summary>
		public GameRooms Rooms { get; private set; }

		public Match Match { get; private set; }

		/// <summary>
		/// Starts serving on 127.0.0.1; port 0 takes a free one (see Port).
		/// </summary>
		public static Server Start(int port)
		{
			return new Server(port);
		}

		private Server(int port)
		{
			_listener = new TcpListener(IPAddress.Loopback, port);
			_listener.Start();
			Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
			World = new World(Port);
			World.ChatPort = port == 0 ? 0 : port + 1;
			Routes.Register(this);
			Chat = Chat.Start(World);
			Rooms = new GameRooms(World);
			Match = new Match(World, Rooms);
			Task.Run(AcceptLoop);
		}

		public void Dispose()
		{
			_stop.Cancel();
			_listener.Stop();
			Chat.Dispose();
			Match.Dispose();
			Rooms.Dispose();
		}

		public void Map(string method, string pattern, Func<Call, object> handler)
		{
			_routes.Add(new Route(method, pattern, handler));
		}

		private async Task AcceptLoop()
		{
			while (!_stop.IsCancellationRequested)
			{
				TcpClient client;
				try
				{
					client = await _listener.AcceptTcpClientAsync(_stop.Token);
				}
				catch (Exception)
				{
					return;
				}
				// Each connection reads blocking on a thread of its own (the pool would starve with many).
				new Thread(() => ServeConnection(client)) { IsBackground = true, Name = "http connection" }.Start();
			}
		}

		private void ServeConnection(TcpClient client)
		{
			using (client)
			using (Stream stream = new BufferedStream(client.GetStream()))
			{
				try
				{
					Request request;
					while ((request = Request.Read(stream)) != null)
					{
						// As the device's proxy: a tunnel to this server goes on on the same connection.
						if (request.Method == "CONNECT")
						{
							byte[] established = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
							stream.Write(established, 0, established.Length);
							stream.Flush();
							continue;
						}
						if (request.Path == "/match" && request.Headers.ContainsKey("sec-websocket-key"))
						{
							ServeMatch(client.GetStream(), request);
							return;
						}
						Reply reply = Handle(request);
						reply.Write(stream);
						stream.Flush();
						if (request.CloseConnection)
						{
							return;
						}
					}
				}
				catch (IOException)
				{
				}
			}
		}

		/// <summary>
		/// The upgrade of /match to a WebSocket (RFC 6455's handshake), served by the match server on the
		/// connection's stream (the client sends nothing before the answer, so nothing is buffered).
		/// </summary>
		private void ServeMatch(Stream stream, Request request)
		{
			string accept = Convert.ToBase64String(System.Security.Cryptography.SHA1.HashData(
				Encoding.ASCII.GetBytes(request.Headers["sec-websocket-key"] + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
			string protocol;
			request.Headers.TryGetValue("sec-websocket-protocol", out protocol);
			string head = "HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n"
				+ (string.IsNullOrEmpty(protocol) ? string.Empty : "Sec-WebSocket-Protocol: " + protocol.Split(',')[0].Trim() + "\r\n") + "\r\n";
			byte[] bytes = Encoding.ASCII.GetBytes(head);
			stream.Write(bytes, 0, bytes.Length);
			System.Net.WebSockets.WebSocket socket = System.Net.WebSockets.WebSocket.CreateFromStream(stream, true,
				string.IsNullOrEmpty(protocol) ? null : protocol.Split(',')[0].Trim(), TimeSpan.FromSeconds(30));
			Match.Serve(socket).Wait();
		}

		/// <summary>
		/// When set (setting GAME_SERVER_LOG=1), every call is written to standard error.
		/// </summary>
		public bool LogCalls = Environment.GetEnvironmentVariable("GAME_SERVER_LOG") == "1";

		private Reply Handle(Request request)
		{
			Reply reply = Answer(request);
			if (LogCalls)
			{
				Console.Error.WriteLine("GameServer: {0} {1} -> {2} {3}", request.Method, request.Path, reply.Status,
					reply.ContentType.StartsWith("application/json") ? Encoding.UTF8.GetString(reply.Body, 0, Math.Min(reply.Body.Length, 160)) : reply.Body.Length + " bytes");
			}
			return reply;
		}

		private Reply Answer(Request request)
		{
			// A path that two routes match is the one's with fewer {values} (supporters/point before
			// supporters/{supporter}).
			foreach (Route route in _routes.OrderBy(r => r.Values))
			{
				Dictionary<string, string> values = route.Match(request.Method, request.Path);
				if (values == null)
				{
					continue;
				}
				try
				{
					object result;
					lock (World)
					{
						result = route.Handler(new Call(World, request, values));
					}
					return result as Reply ?? Reply.Json(200, JsonSerializer.Serialize(result, JsonOptions));
				}
				catch (Refused refused)
				{
					return Reply.Json(200, JsonSerializer.Serialize(new { errorCode = refused.ErrorCode }));
				}
				catch (Exception e)
				{
					// A fault of a route is the server's error of that call (it ended the whole process,
					// and with it a test run that hosts the server).
					Console.Error.WriteLine("GameServer: {0} {1} failed: {2}", request.Method, request.Path, e);
					return Reply.Json(500, "{}");
				}
			}
			Console.Error.WriteLine("GameServer: no route for {0} {1}", request.Method, request.Path);
			return Reply.Json(404, "{}");
		}

		private sealed class Route
		{
			private readonly string _method;
			private readonly string[] _segments;

			public readonly Func<Call, object> Handler;
			// The number of {values} in the pattern.
			public readonly int Values;

			public Route(string method, string pattern, Func<Call, object> handler)
			{
				_method = method;
				_segments = pattern.Trim('/').Split('/');
				Handler = handler;
				Values = _segments.Count(s => s.StartsWith("{"));
			}

			/// <summary>
			/// The values of the pattern's {names}, or null when the request is not this route's.
			/// </summary>
			public Dictionary<string, string> Match(string method, string path)
			{
				string[] parts = path.Trim('/').Split('/');
				if (method != _method || parts.Length != _segments.Length)
				{
					return null;
				}
				Dictionary<string, string> values = new Dictionary<string, string>();
				for (int i = 0; i < parts.Length; i++)
				{
					string segment = _segments[i];
					if (segment.StartsWith("{"))
					{
						values[segment.Trim('{', '}')] = Uri.UnescapeDataString(parts[i]);
					}
					else if (segment != parts[i])
					{
						return null;
					}
				}
				return values;
			}
		}
	}

	/// <summary>
	/// A call the server refuses; the reply carries errorCode as the client's ErrorResult.
	/// </summary>
	public sealed class Refused : Exception
	{
		public readonly int ErrorCode;

		public Refused(int errorCode)
		{
			ErrorCode = errorCode;
		}
	}

	public sealed class Request
	{
		public string Method;
		public string Path;
		public Dictionary<string, List<string>> Query = new Dictionary<string, List<string>>();
		public Dictionary<string, List<string>> Form = new Dictionary<string, List<string>>();
		public Dictionary<string, string> Cookies = new Dictionary<string, string>();
		public Dictionary<string, string> Headers = new Dictionary<string, string>();
		public bool CloseConnection;

		/// <summary>
		/// Reads one request (request line, headers, a Content-Length body); null at the end of the
		/// connection.
		/// </summary>
		public static Request Read(Stream stream)
		{
			string line = ReadLine(stream);
			if (string.IsNullOrEmpty(line))
			{
				return null;
			}
			string[] requestLine = line.Split(' ');
			Request request = new Request { Method = requestLine[0] };

			string target = requestLine[1];
			if (target.StartsWith("http://") || target.StartsWith("https://"))
			{
				target = new Uri(target).PathAndQuery;
			}
			int question = target.IndexOf('?');
			request.Path = question < 0 ? target : target.Substring(0, question);
			if (question >= 0)
			{
				ParseFields(target.Substring(question + 1), request.Query);
			}

			int length = 0;
			string contentType = string.Empty;
			while (!string.IsNullOrEmpty(line = ReadLine(stream)))
			{
				int colon = line.IndexOf(':');
				string name = line.Substring(0, colon).Trim().ToLowerInvariant();
				string value = line.Substring(colon + 1).Trim();
				request.Headers[name] = value;
				if (name == "content-length")
				{
					length = int.Parse(value);
				}
				else if (name == "content-type")
				{
					contentType = value;
				}
				else if (name == "connection" || name == "proxy-connection")
				{
					request.CloseConnection = value.Equals("close", StringComparison.OrdinalIgnoreCase);
				}
				else if (name == "cookie")
				{
					foreach (string cookie in value.Split(';'))
					{
						int equals = cookie.IndexOf('=');
						if (equals > 0)
						{
							request.Cookies[cookie.Substring(0, equals).Trim()] = cookie.Substring(equals + 1).Trim();
						}
					}
				}
			}

			byte[] body = new byte[length];
			int read = 0;
			while (read < length)
			{
				int n = stream.Read(body, read, length - read);
				if (n <= 0)
				{
					throw new IOException("connection closed inside a body");
				}
				read += n;
			}
			if (contentType.StartsWith("application/x-www-form-urlencoded"))
			{
				ParseFields(Encoding.UTF8.GetString(body), request.Form);
			}
			return request;
		}

		private static string ReadLine(Stream stream)
		{
			StringBuilder line = new StringBuilder();
			int b;
			while ((b = stream.ReadByte()) >= 0)
			{
				if (b == '\n')
				{
					return line.ToString().TrimEnd('\r');
				}
				line.Append((char)b);
			}
			return line.Length > 0 ? line.ToString() : null;
		}

		private static void ParseFields(string text, Dictionary<string, List<string>> fields)
		{
			foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int equals = pair.IndexOf('=');
				string name = Unescape(equals < 0 ? pair : pair.Substring(0, equals));
				string value = equals < 0 ? string.Empty : Unescape(pair.Substring(equals + 1));
				List<string> values;
				if (!fields.TryGetValue(name, out values))
				{
					fields[name] = values = new List<string>();
				}
				values.Add(value);
			}
		}

		private static string Unescape(string text)
		{
			return Uri.UnescapeDataString(text.Replace('+', ' '));
		}
	}

	public sealed class Reply
	{
		public int Status;
		public string ContentType;
		public byte[] Body;
		public List<string> Cookies = new List<string>();

		public static Reply Json(int status, string json)
		{
			return new Reply { Status = status, ContentType = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(json) };
		}

		public static Reply Bytes(byte[] body)
		{
			return new Reply { Status = 200, ContentType = "application/octet-stream", Body = body };
		}

		public static Reply Object(object value)
		{
			return Json(200, JsonSerializer.Serialize(value, new JsonSerializerOptions { IncludeFields = true }));
		}

		public void Write(Stream stream)
		{
			StringBuilder head = new StringBuilder();
			head.AppendFormat("HTTP/1.1 {0} {1}\r\n", Status, Status == 200 ? "OK" : "Not Found");
			head.AppendFormat("Content-Type: {0}\r\n", ContentType);
			head.AppendFormat("Content-Length: {0}\r\n", Body.Length);
			foreach (string cookie in Cookies)
			{
				head.AppendFormat("Set-Cookie: {0}\r\n", cookie);
			}
			head.Append("\r\n");
			byte[] bytes = Encoding.ASCII.GetBytes(head.ToString());
			stream.Write(bytes, 0, bytes.Length);
			stream.Write(Body, 0, Body.Length);
		}
	}
}
