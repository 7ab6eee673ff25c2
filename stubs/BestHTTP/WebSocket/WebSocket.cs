// Stand-in for BestHTTP's WebSocket: a WebSocket client over System.Net.WebSockets.ClientWebSocket (through
// InternalRequest.Proxy when set). Its events run on the main thread through the update delegator.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.WebSocket.Extensions;

namespace BestHTTP.WebSocket
{
	public sealed class WebSocket
	{
		public WebSocketStates State { get; private set; }

		public bool IsOpen
		{
			get { return State == WebSocketStates.Open; }
		}

		/// <summary>
		/// The upgrade request: its headers, timeouts and proxy are used by Open; its Response is set when
		/// the server refuses the upgrade with a status code.
		/// </summary>
		public HTTPRequest InternalRequest { get; private set; }

		/// <summary>
		/// When set before Open, the socket sends a ping every PingFrequency milliseconds.
		/// </summary>
		public bool StartPingThread { get; set; }

		public int PingFrequency { get; set; }

		public OnWebSocketOpenDelegate OnOpen;

		public OnWebSocketMessageDelegate OnMessage;

		public OnWebSocketBinaryDelegate OnBinary;

		public OnWebSocketClosedDelegate OnClosed;

		public OnWebSocketErrorDelegate OnError;

		public OnWebSocketErrorDescriptionDelegate OnErrorDesc;

		private readonly string _protocol;
		private ClientWebSocket _socket;
		private Task _sendTask = Task.CompletedTask;
		private readonly object _sendLock = new object();

		/// <summary>
		/// origin goes out as the Origin header and protocol as the requested sub-protocol (each when not
		/// empty).
		/// </summary>
		public WebSocket(Uri uri, string origin, string protocol, params IExtension[] extensions)
		{
			InternalRequest = new HTTPRequest(uri);
			if (!string.IsNullOrEmpty(origin))
			{
				InternalRequest.SetHeader("Origin", origin);
			}
			_protocol = protocol;
			PingFrequency = 1000;
			State = WebSocketStates.Unknown;
		}

		public void Open()
		{
			if (_socket != null)
			{
				return;
			}
			HTTPUpdateDelegator.CheckInstance();
			State = WebSocketStates.Connecting;

			ClientWebSocket socket = new ClientWebSocket();
			socket.Options.Proxy = InternalRequest.Proxy == null ? null : InternalRequest.Proxy.ToWebProxy();
			socket.Options.CollectHttpResponseDetails = true;
			socket.Options.KeepAliveInterval = StartPingThread && PingFrequency > 0 ? TimeSpan.FromMilliseconds(PingFrequency) : TimeSpan.Zero;
			if (!string.IsNullOrEmpty(_protocol))
			{
				socket.Options.AddSubProtocol(_protocol);
			}
			foreach (KeyValuePair<string, List<string>> header in InternalRequest.Headers)
			{
				socket.Options.SetRequestHeader(header.Key, string.Join(",", header.Value));
			}
			_socket = socket;
			Task.Run(() => Run(socket));
		}

		private async Task Run(ClientWebSocket socket)
		{
			try
			{
				using (CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(InternalRequest.abortToken))
				{
					if (InternalRequest.ConnectTimeout > TimeSpan.Zero)
					{
						cts.CancelAfter(InternalRequest.ConnectTimeout);
					}
					await socket.ConnectAsync(InternalRequest.Uri, cts.Token).ConfigureAwait(false);
				}
			}
			catch (Exception ex)
			{
				int status = (int)socket.HttpStatusCode;
				HTTPUpdateDelegator.Post(() =>
				{
					if (status != 0 && status != (int)HttpStatusCode.SwitchingProtocols)
					{
						InternalRequest.Response = new WebSocketResponse(this, InternalRequest, status, ((HttpStatusCode)status).ToString());
					}
					RaiseError(ex);
				});
				return;
			}

			HTTPUpdateDelegator.Post(() =>
			{
				if (State == WebSocketStates.Connecting)
				{
					State = WebSocketStates.Open;
				}
				if (OnOpen != null)
				{
					OnOpen(this);
				}
			});

			byte[] buffer = new byte[16 * 1024];
			MemoryStream message = new MemoryStream();
			try
			{
				while (true)
				{
					WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).ConfigureAwait(false);
					if (result.MessageType == WebSocketMessageType.Close)
					{
						ushort code = (ushort)(result.CloseStatus ?? WebSocketCloseStatus.NormalClosure);
						string description = result.CloseStatusDescription ?? string.Empty;
						if (socket.State == System.Net.WebSockets.WebSocketState.CloseReceived)
						{
							await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).ConfigureAwait(false);
						}
						HTTPUpdateDelegator.Post(() =>
						{
							State = WebSocketStates.Closed;
							if (OnClosed != null)
							{
								OnClosed(this, code, description);
							}
						});
						break;
					}
					message.Write(buffer, 0, result.Count);
					if (!result.EndOfMessage)
					{
						continue;
					}
					byte[] data = message.ToArray();
					message.SetLength(0);
					if (result.MessageType == WebSocketMessageType.Text)
					{
						string text = Encoding.UTF8.GetString(data);
						HTTPUpdateDelegator.Post(() =>
						{
							if (OnMessage != null)
							{
								OnMessage(this, text);
							}
						});
					}
					else
					{
						HTTPUpdateDelegator.Post(() =>
						{
							if (OnBinary != null)
							{
								OnBinary(this, data);
							}
						});
					}
				}
			}
			catch (Exception ex)
			{
				HTTPUpdateDelegator.Post(() => RaiseError(ex));
			}
			finally
			{
				socket.Dispose();
			}
		}

		private void RaiseError(Exception ex)
		{
			State = WebSocketStates.Closed;
			if (OnError != null)
			{
				OnError(this, ex);
			}
			if (OnErrorDesc != null)
			{
				OnErrorDesc(this, ex == null ? string.Empty : ex.Message);
			}
		}

		public void Send(string message)
		{
			Enqueue(Encoding.UTF8.GetBytes(message ?? string.Empty), WebSocketMessageType.Text);
		}

		public void Send(byte[] buffer)
		{
			Enqueue(buffer, WebSocketMessageType.Binary);
		}

		/// <summary>
		/// Messages go out one after another in the order of the calls.
		/// </summary>
		private void Enqueue(byte[] data, WebSocketMessageType type)
		{
			if (!IsOpen)
			{
				return;
			}
			ClientWebSocket socket = _socket;
			lock (_sendLock)
			{
				_sendTask = SendAfter(_sendTask, socket, data, type);
			}
		}

		private async Task SendAfter(Task previous, ClientWebSocket socket, byte[] data, WebSocketMessageType type)
		{
			try
			{
				await previous.ConfigureAwait(false);
			}
			catch (Exception)
			{
			}
			try
			{
				await socket.SendAsync(new ArraySegment<byte>(data), type, true, CancellationToken.None).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				HTTPUpdateDelegator.Post(() => RaiseError(ex));
			}
		}

		/// <summary>
		/// Sends the close message after the queued messages; OnClosed runs when the server answers it.
		/// </summary>
		public void Close()
		{
			if (!IsOpen)
			{
				return;
			}
			State = WebSocketStates.Closing;
			ClientWebSocket socket = _socket;
			lock (_sendLock)
			{
				Task previous = _sendTask;
				_sendTask = Task.Run(async () =>
				{
					try
					{
						await previous.ConfigureAwait(false);
					}
					catch (Exception)
					{
					}
					try
					{
						await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "Bye!", CancellationToken.None).ConfigureAwait(false);
					}
					catch (Exception)
					{
					}
				});
			}
		}
	}
}
