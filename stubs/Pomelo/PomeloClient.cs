// Stand-in for Pomelo.DotNetClient's PomeloClient: a client of the chat servers (gate, connector) with
// requests answered by route and pushed events. As in Pomelo, callbacks run on the receiving thread.
// Wire format: TCP, one JSON object per line (UTF-8, '\n'), in both directions:
//   client: {"type":"handshake","body":{..}} | {"type":"request","id":N,"route":"r","body":{..}}
//   server: {"type":"handshake","body":{..}} | {"type":"response","id":N,"body":{..}} | {"type":"push","route":"r","body":{..}}
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SimpleJson;

namespace Pomelo.DotNetClient
{
	public enum NetWorkState
	{
		CLOSED,
		CONNECTING,
		CONNECTED,
		DISCONNECTED,
		TIMEOUT,
		ERROR
	}

	public class PomeloClient
	{
		public event Action<NetWorkState> NetWorkStateChangedEvent;

		private readonly object _lock = new object();
		private readonly Dictionary<uint, Action<JsonObject>> _requests = new Dictionary<uint, Action<JsonObject>>();
		private readonly Dictionary<string, List<Action<JsonObject>>> _events = new Dictionary<string, List<Action<JsonObject>>>();
		private TcpClient _client;
		private Stream _stream;
		private Action<JsonObject> _handshakeCallback;
		private uint _reqId = 1;
		private NetWorkState _state = NetWorkState.CLOSED;
		private bool _disposed;

		/// <summary>
		/// The flag is kept as the callers give it; they show nothing that it changes.
		/// </summary>
		public PomeloClient(bool flag)
		{
		}

		/// <summary>
		/// True from initClientExtented on while the connection is being opened or is open: ChatSession
		/// reads a client that is still connecting as connecting, not as one to open again.
		/// </summary>
		public bool isConnected
		{
			get
			{
				lock (_lock)
				{
					return (_state == NetWorkState.CONNECTING || _state == NetWorkState.CONNECTED) && !_disposed;
				}
			}
		}

		/// <summary>
		/// Opens the connection in the background; callback runs once it is open. If it cannot be opened
		/// within timeout milliseconds the state becomes TIMEOUT (ERROR on failure) and callback is not run.
		/// </summary>
		public void initClientExtented(string host, int port, int timeout, Action callback)
		{
			changeState(NetWorkState.CONNECTING);
			TcpClient client = new TcpClient();
			client.NoDelay = true;
			_client = client;
			new Thread(() =>
			{
				try
				{
					if (!client.ConnectAsync(host, port).Wait(timeout > 0 ? timeout : Timeout.Infinite))
					{
						client.Dispose();
						changeState(NetWorkState.TIMEOUT);
						return;
					}
				}
				catch (Exception)
				{
					client.Dispose();
					changeState(NetWorkState.ERROR);
					return;
				}
				lock (_lock)
				{
					if (_disposed)
					{
						client.Dispose();
						return;
					}
					_stream = client.GetStream();
				}
				new Thread(receiveLoop) { IsBackground = true, Name = "pomelo receive" }.Start();
				changeState(NetWorkState.CONNECTED);
				if (callback != null)
				{
					try
					{
						callback();
					}
					catch (Exception ex)
					{
						UnityEngine.Debug.LogException(ex);
					}
				}
			}) { IsBackground = true, Name = "pomelo connect" }.Start();
		}

		/// <summary>
		/// Sends the handshake with the user data (may be null); handshakeCallback gets the server's answer.
		/// </summary>
		public bool connect(JsonObject user, Action<JsonObject> handshakeCallback)
		{
			_handshakeCallback = handshakeCallback;
			JsonObject message = new JsonObject();
			message["type"] = "handshake";
			message["body"] = user ?? new JsonObject();
			return send(message);
		}

		public void request(string route, JsonObject msg, Action<JsonObject> action)
		{
			uint id;
			lock (_lock)
			{
				id = _reqId++;
				_requests[id] = action;
			}
			JsonObject message = new JsonObject();
			message["type"] = "request";
			message["id"] = id;
			message["route"] = route;
			message["body"] = msg ?? new JsonObject();
			send(message);
		}

		/// <summary>
		/// Adds a handler of the events the server pushes under this route.
		/// </summary>
		public void on(string eventName, Action<JsonObject> action)
		{
			lock (_lock)
			{
				List<Action<JsonObject>> handlers;
				if (!_events.TryGetValue(eventName, out handlers))
				{
					handlers = new List<Action<JsonObject>>();
					_events.Add(eventName, handlers);
				}
				handlers.Add(action);
			}
		}

		/// <summary>
		/// Closes the connection; the state becomes DISCONNECTED.
		/// </summary>
		public void disconnect()
		{
			lock (_lock)
			{
				if (_disposed)
				{
					return;
				}
				_disposed = true;
			}
			closeSocket();
			changeState(NetWorkState.DISCONNECTED);
		}

		private bool send(JsonObject message)
		{
			byte[] line = Encoding.UTF8.GetBytes(message.ToString() + "\n");
			lock (_lock)
			{
				if (_stream == null || _disposed)
				{
					return false;
				}
				try
				{
					_stream.Write(line, 0, line.Length);
					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		private void receiveLoop()
		{
			try
			{
				using (StreamReader reader = new StreamReader(_stream, new UTF8Encoding(false)))
				{
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						if (line.Length == 0)
						{
							continue;
						}
						try
						{
							JsonObject message = global::SimpleJson.SimpleJson.DeserializeObject(line) as JsonObject;
							if (message != null)
							{
								dispatch(message);
							}
						}
						catch (Exception ex)
						{
							UnityEngine.Debug.LogException(ex);
						}
					}
				}
			}
			catch (Exception)
			{
			}
			bool wasOpen;
			lock (_lock)
			{
				wasOpen = !_disposed;
				_disposed = true;
			}
			if (wasOpen)
			{
				closeSocket();
				changeState(NetWorkState.DISCONNECTED);
			}
		}

		private void dispatch(JsonObject message)
		{
			object value;
			string type = message.TryGetValue("type", out value) ? value as string : null;
			JsonObject body = message.TryGetValue("body", out value) ? value as JsonObject : null;
			if (body == null)
			{
				body = new JsonObject();
			}
			if (type == "handshake")
			{
				Action<JsonObject> callback = _handshakeCallback;
				_handshakeCallback = null;
				if (callback != null)
				{
					callback(body);
				}
			}
			else if (type == "response")
			{
				uint id = message.TryGetValue("id", out value) ? Convert.ToUInt32(value) : 0;
				Action<JsonObject> callback;
				lock (_lock)
				{
					if (_requests.TryGetValue(id, out callback))
					{
						_requests.Remove(id);
					}
				}
				if (callback != null)
				{
					callback(body);
				}
			}
			else if (type == "push")
			{
				string route = message.TryGetValue("route", out value) ? value as string : null;
				List<Action<JsonObject>> handlers = null;
				lock (_lock)
				{
					List<Action<JsonObject>> registered;
					if (route != null && _events.TryGetValue(route, out registered))
					{
						handlers = new List<Action<JsonObject>>(registered);
					}
				}
				if (handlers != null)
				{
					foreach (Action<JsonObject> handler in handlers)
					{
						handler(body);
					}
				}
			}
		}

		private void closeSocket()
		{
			TcpClient client = _client;
			if (client != null)
			{
				try
				{
					client.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		private void changeState(NetWorkState state)
		{
			lock (_lock)
			{
				if (_state == state)
				{
					return;
				}
				_state = state;
			}
			Action<NetWorkState> handler = NetWorkStateChangedEvent;
			if (handler != null)
			{
				try
				{
					handler(state);
				}
				catch (Exception ex)
				{
					UnityEngine.Debug.LogException(ex);
				}
			}
		}
	}
}
