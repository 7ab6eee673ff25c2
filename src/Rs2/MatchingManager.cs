/*
 * Keeps one websocket connection to the match server and turns its traffic into static events.
 * connect builds a socket through createWebSocket, which wires the socket callbacks to this
 * instance; OnOpen then registers the account and active avatar and raises onConnected. Each text
 * message is read as a WebsocketMessage and dispatched on its type to a handler. The handler
 * deserializes the value into a protocol object and raises the matching event. Outgoing requests
 * check isConnected first, and when it fails they show an error and start a reconnect instead of
 * sending. The static events outlive any instance, so OnDisable clears them and then disconnects.
 */
using BestHTTP.WebSocket;
using Newtonsoft.Json;
using Rs2.Protocol;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
	public partial class MatchingManager : MonoSingleton<MatchingManager>
	{
		/// <summary>
		/// Raised from OnOpen after the registration message has been sent.
		/// </summary>
		public static Action onConnected;

		/// <summary>
		/// The flag is true only when the socket failed with no HTTP response after OnOpen had run;
		/// see OnError.
		/// </summary>
		public static Action<bool> onDisconnected;

		/// <summary>
		/// Receives the server's ErrorResult for "error" messages, and null whenever an envelope or
		/// a payload can't be deserialized.
		/// </summary>
		public static Action<ErrorResult> onError;

		/// <summary>
		/// This event and the ones below each carry the object deserialized from one message type's
		/// value; OnMessageReceived holds the type-to-event mapping.
		/// </summary>
		public static Action<MultiPlayRoomInfo> onRoomInfo;

		public static Action onMatchTimedOver;

		public static Action<RaidLobbyInfo> onRaidLobbyInfo;

		/// <summary>
		/// Raised for "raid.user.info" messages.
		/// </summary>
		public static Action<MultiPlayUserInfo> onRaidLobbyJoined;

		/// <summary>
		/// Raised for "raid.withdraw" messages.
		/// </summary>
		public static Action<RaidWithdrawMember> onRaidLobbyLeft;

		public static Action<RaidKickMember> onRaidLobbyKicked;

		public static Action<RaidPingMember> onRaidLobbyPing;

		public static Action<RaidLobbyChat> onRaidLobbyChat;

		public static Action<RaidReturnToLobby> onRaidLobbyReturn;

		public static Action<RaidMatchStart> onRaidMatchingStarted;

		public static Action<RaidMatchCancel> onRaidMatchingCancelled;

		/// <summary>
		/// Null while disconnected; connect replaces it with a new socket each time, and disconnect
		/// drops it.
		/// </summary>
		private BestHTTP.WebSocket.WebSocket _webSocket;

		/// <summary>
		/// Set by OnOpen and cleared by disconnect; OnError reads it to tell a connection that had
		/// opened from one that never did.
		/// </summary>
		private bool _isOpened;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MatchingManager()
		{
		}

		/// <summary>
		/// Sets every static event to null so no subscriber from earlier use keeps being called;
		/// OnDisable runs it before disconnecting.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void resetEventHandlers()
		{
			MatchingManager.onConnected = null;
			MatchingManager.onDisconnected = null;
			MatchingManager.onError = null;
			MatchingManager.onRoomInfo = null;
			MatchingManager.onMatchTimedOver = null;
			MatchingManager.onRaidLobbyInfo = null;
			MatchingManager.onRaidLobbyJoined = null;
			MatchingManager.onRaidLobbyLeft = null;
			MatchingManager.onRaidLobbyKicked = null;
			MatchingManager.onRaidLobbyPing = null;
			MatchingManager.onRaidLobbyChat = null;
			MatchingManager.onRaidLobbyReturn = null;
			MatchingManager.onRaidMatchingStarted = null;
			MatchingManager.onRaidMatchingCancelled = null;
		}

		/// <summary>
		/// Keeps the manager, and with it the socket, alive across scene loads.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Init()
		{
			UnityEngine.Object.DontDestroyOnLoad(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDisable()
		{
			MatchingManager.resetEventHandlers();
			this.disconnect();
		}

		/// <summary>
		/// Registers this client by account id and active avatar id, written as bare JSON numbers:
		/// account 12 and avatar 34 give {"method":"regist","accountId":12,"avatarId":34 }. The
		/// doubled braces in the format string produce literal braces.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnOpen(BestHTTP.WebSocket.WebSocket ws)
		{
			ws.Send(string.Format("{{\"method\":\"regist\",\"accountId\":{0},\"avatarId\":{1} }}", Singleton<Account>.instance.id, Singleton<Account>.instance.activeAvatar.id));
			this._isOpened = true;
			if (MatchingManager.onConnected != null)
			{
				MatchingManager.onConnected();
			}
		}

		/// <summary>
		/// Every text frame is an envelope whose value is itself JSON text, deserialized again by
		/// the handler the type selects. A null type and any type not listed are dropped without
		/// notice, and an envelope that fails to parse reports onError(null).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnMessageReceived(BestHTTP.WebSocket.WebSocket ws, string message)
		{
			MatchingManager.WebsocketMessage websocketMessage;
			try
			{
				websocketMessage = JsonUtil.fromJson<MatchingManager.WebsocketMessage>(message);
			}
			catch (Exception)
			{
				MatchingManager.onError(null);
				return;
			}
			string type = websocketMessage.type;
			if (type == null)
			{
				return;
			}
			switch (type)
			{
			case "room.info":
				this.handleRoomInfo(websocketMessage);
				return;
			case "time.over":
				this.handleTimeOver();
				return;
			case "raid.user.info":
				this.handleRaidUserInfo(websocketMessage);
				return;
			case "raid.match.start":
				this.handleRaidMatchStart(websocketMessage);
				return;
			case "raid.match.cancel":
				this.handleRaidMatchCancel(websocketMessage);
				return;
			case "raid.withdraw":
				this.handleRaidWithdraw(websocketMessage);
				return;
			case "raid.kick":
				this.handleRaidKick(websocketMessage);
				return;
			case "raid.lobby.ping":
				this.handleRaidLobbyPing(websocketMessage);
				return;
			case "raid.lobby.chat":
				this.handleRaidLobbyChat(websocketMessage);
				return;
			case "raid.lobby.info":
				this.handleRaidLobbyInfo(websocketMessage);
				return;
			case "raid.lobby.return":
				this.handleRaidLobbyReturn(websocketMessage);
				return;
			case "error":
				this.handleError(websocketMessage);
				return;
			case "ping":
				this.handlePing(websocketMessage);
				return;
			default:
				return;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnBinaryMessageReceived(BestHTTP.WebSocket.WebSocket webSocket, byte[] message)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnClosed(BestHTTP.WebSocket.WebSocket ws, ushort code, string message)
		{
		}

		/// <summary>
		/// With no HTTP response on the request, wasConnected copies whether OnOpen had run; when a
		/// response is present it stays false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnError(BestHTTP.WebSocket.WebSocket ws, Exception ex)
		{
			string extra = string.Empty;
			bool wasConnected = false;
			if (ws.InternalRequest.Response == null)
			{
				wasConnected = this._isOpened;
			}
			else
			{
				extra = string.Format("{0}, {1}", ws.InternalRequest.Response.StatusCode, ws.InternalRequest.Response.Message);
			}
			// _isOpened is read above before this call because disconnect clears it; swapping the
			// order would always report false.
			this.disconnect();
			if (MatchingManager.onDisconnected != null)
			{
				MatchingManager.onDisconnected(wasConnected);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnErrorDesc(BestHTTP.WebSocket.WebSocket ws, string error)
		{
		}

		/// <summary>
		/// Answers a server ping by echoing its value unquoted, so a value of 17 becomes
		/// {"method":"ping", "value":17}; the value is inserted as raw JSON text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnPing(string data)
		{
			this._webSocket.Send(string.Format("{{\"method\":\"ping\", \"value\":{0}}}", data));
		}

		/// <summary>
		/// Shows the pattern each payload handler follows: deserialize value into the protocol
		/// type, report onError(null) and stop if that throws, otherwise raise the event when it
		/// has subscribers.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void handleRoomInfo(MatchingManager.WebsocketMessage data)
		{
			MultiPlayRoomInfo obj;
			try
			{
				obj = JsonUtil.fromJson<MultiPlayRoomInfo>(data.value);
			}
			catch (Exception)
			{
				MatchingManager.onError(null);
				return;
			}
			if (MatchingManager.onRoomInfo != null)
			{
				MatchingManager.onRoomInfo(obj);
			}
		}

		/// <summary>
		/// "time.over" carries no payload that is read; the envelope's value is ignored.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void handleTimeOver()
		{
			if (MatchingManager.onMatchTimedOver != null)
			{
				MatchingManager.onMatchTimedOver();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void handleRaidUserInfo(MatchingManager.WebsocketMessage data)
		{
			MultiPlayUserInfo obj;
			try
			{
				obj = JsonUtil.fromJson<MultiPlayUserInfo>(data.value);
			}
			catch (Exception)
			{
				MatchingManager.onError(null);
				return;
			}
			if (MatchingManager.onRaidLobbyJoined != null)
			{
				MatchingManager.onRaidLobbyJoined(obj);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void handleRaidMatchStart(MatchingManager.WebsocketMessage data)
		{
			RaidMatchStart obj;
			try
			{
				obj = JsonUtil.fromJson<RaidMatchStart>(data.value);
			}
			catch (Exception)
			{
				MatchingManager.onError(null);
				return;
			}
			if (MatchingManager.onRaidMatchingStarted != null)
			{
				MatchingManager.onRaidMatchingStarted(obj);
			}
		}

		/// <summary>
		/// RaidMatchCancel is also the type cancelSyncRaid sends, so one class serves both
		/// directions.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void handleRaidMatchCancel(MatchingManager.WebsocketMessage data)
		{
			RaidMatchCancel obj;
			try
			{
				obj = JsonUtil.fromJson<RaidMatchCancel>(data.value);
			}
			catch (Exception)
			{
				MatchingManager.onError(null);
				return;
			}
			if (MatchingManager.onRaidMatchingCancelled != null)
			{
				MatchingManager.onRaidMatchingCancelled(obj);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void handleRaidWithdraw(MatchingManager.WebsocketMessage data)
		{
			RaidWithdrawMember obj;
			try
			{
				obj = JsonUtil.fromJson<RaidWithdrawMember>(data.value);
			}
			catch (Exception)
			{
				MatchingManager.onError(null);
				return;
			}
			if (MatchingManager.onRaidLobbyLeft != null)
			{
				MatchingManager.onRaidLobbyLeft(obj);
			}
		}

		/// <summary>
		/// RaidKickMember is also what kickSyncRaid sends.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void handleRaidKick(MatchingManager.WebsocketMessage data)
		{
			RaidKickMember obj;
			try
			{
				obj = JsonUtil.fromJson<RaidKickMember>(data.value);
			}
			catch (Exception)
			{
				MatchingManager.onError(null);
				return;
			}
			if (MatchingManager.onRaidLobbyKicked != null)
			{
				MatchingManager.onRaidLobbyKicked(obj);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void handleRaidLobbyPing(MatchingManager.WebsocketMessage data)
		{
			RaidPingMember obj;
			try
			{
				obj = JsonUtil.fromJson<RaidPingMember>(data.value);
			}
			catch (Exception)
			{
				MatchingManager.onError(null);
				return;
			}
			if (MatchingManager.onRaidLobbyPing != null)
			{
				MatchingManager.onRaidLobbyPing(obj);
			}
		}

		/// <summary>
		/// RaidLobbyChat is also what chatSyncRaid sends.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void handleRaidLobbyChat(MatchingManager.WebsocketMessage data)
		{
			RaidLobbyChat obj;
			try
			{
				obj = JsonUtil.fromJson<RaidLobbyChat>(data.value);
			}
			catch (Exception)
			{
				MatchingManager.onError(null);
				return;
			}
			if (MatchingManager.onRaidLobbyChat != null)
			{
				MatchingManager.onRaidLobbyChat(obj);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void handleRaidLobbyInfo(MatchingManager.WebsocketMessage data)
		{
			RaidLobbyInfo obj;
			try
			{
				obj = JsonUtil.fromJson<RaidLobbyInfo>(data.value);
			}
			catch (Exception)
			{
				MatchingManager.onError(null);
				return;
			}
			if (MatchingManager.onRaidLobbyInfo != null)
			{
				MatchingManager.onRaidLobbyInfo(obj);
			}
		}

		/// <summary>
		/// RaidReturnToLobby is also what returnToRaidLobby sends.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void handleRaidLobbyReturn(MatchingManager.WebsocketMessage data)
		{
			RaidReturnToLobby obj;
			try
			{
				obj = JsonUtil.fromJson<RaidReturnToLobby>(data.value);
			}
			catch (Exception)
			{
				MatchingManager.onError(null);
				return;
			}
			if (MatchingManager.onRaidLobbyReturn != null)
			{
				MatchingManager.onRaidLobbyReturn(obj);
			}
		}

		/// <summary>
		/// Parse failure and success both go to onError, so subscribers get null for an unreadable
		/// error payload and the ErrorResult otherwise.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void handleError(MatchingManager.WebsocketMessage data)
		{
			ErrorResult obj;
			try
			{
				obj = JsonUtil.fromJson<ErrorResult>(data.value);
			}
			catch (Exception)
			{
				MatchingManager.onError(null);
				return;
			}
			if (MatchingManager.onError != null)
			{
				MatchingManager.onError(obj);
			}
		}

		/// <summary>
		/// A server-level ping carried in a text message, separate from the websocket ping frames
		/// enabled in createWebSocket.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void handlePing(MatchingManager.WebsocketMessage data)
		{
			this.OnPing(data.value);
		}

		/// <summary>
		/// Like each request below: when not connected it shows the not-connected message, which
		/// also starts a reconnect, and returns false without queueing the request. True means the
		/// JSON was handed to the socket, not that the server accepted the match.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool requestFriendlyStartMatch(ulong accountId, ulong avatarId, ulong targetId, int partyNumber, bool autoskill, sbyte petPartyNo)
		{
			if (!this.isConnected())
			{
				this.showNotConnectedMessage();
				return false;
			}
			FriendlyMatchRequest obj = new FriendlyMatchRequest(accountId, avatarId, targetId, partyNumber, autoskill, petPartyNo);
			this._webSocket.Send(JsonUtil.toJson(obj));
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool requestPvPStartMatch(ulong accountId, ulong avatarId, int partyNumber, bool autoskill, sbyte petPartyNo)
		{
			if (!this.isConnected())
			{
				this.showNotConnectedMessage();
				return false;
			}
			PvPMatchRequest obj = new PvPMatchRequest(accountId, avatarId, partyNumber, autoskill, petPartyNo);
			this._webSocket.Send(JsonUtil.toJson(obj));
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool requestPvPCancelMatch(ulong accountId, ulong avatarId)
		{
			if (!this.isConnected())
			{
				this.showNotConnectedMessage();
				return false;
			}
			PvPMatchCancel obj = new PvPMatchCancel(accountId, avatarId);
			this._webSocket.Send(JsonUtil.toJson(obj));
			return true;
		}

		/// <summary>
		/// Returns nothing, so a caller can't tell an unsent request from a sent one; only the
		/// message box shows it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void makeSyncRaidLobby(ulong accountId, ulong avatarId, DataCode.Value raidDataCode)
		{
			if (!this.isConnected())
			{
				this.showNotConnectedMessage();
				return;
			}
			RaidMakeLobby obj = new RaidMakeLobby(accountId, avatarId, raidDataCode);
			this._webSocket.Send(JsonUtil.toJson(obj));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool requestSyncRaidMatch(ulong accountId, ulong avatarId)
		{
			if (!this.isConnected())
			{
				this.showNotConnectedMessage();
				return false;
			}
			RaidMatchRequest obj = new RaidMatchRequest(accountId, avatarId);
			this._webSocket.Send(JsonUtil.toJson(obj));
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void cancelSyncRaid(ulong accountId, ulong avatarId, DataCode.Value raidDataCode)
		{
			if (!this.isConnected())
			{
				this.showNotConnectedMessage();
				return;
			}
			RaidMatchCancel obj = new RaidMatchCancel(accountId, avatarId, raidDataCode);
			this._webSocket.Send(JsonUtil.toJson(obj));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void joinSyncRaid(ulong accountId, ulong avatarId, DataCode.Value raidDataCode, ulong lobbyMasterId, ulong lobbyKey)
		{
			if (!this.isConnected())
			{
				this.showNotConnectedMessage();
				return;
			}
			RaidJoinLobby obj = new RaidJoinLobby(accountId, avatarId, raidDataCode, lobbyMasterId, lobbyKey);
			this._webSocket.Send(JsonUtil.toJson(obj));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void selectFriendSyncRaid(ulong accountId, ulong avatarId, DataCode.Value raidDataCode, ulong lobbyMasterId, ulong lobbyKey, string targetNickname)
		{
			if (!this.isConnected())
			{
				this.showNotConnectedMessage();
				return;
			}
			RaidSelectFriend obj = new RaidSelectFriend(accountId, avatarId, raidDataCode, lobbyMasterId, lobbyKey, targetNickname);
			this._webSocket.Send(JsonUtil.toJson(obj));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void kickSyncRaid(ulong avatarId)
		{
			if (!this.isConnected())
			{
				this.showNotConnectedMessage();
				return;
			}
			RaidKickMember obj = new RaidKickMember(avatarId);
			this._webSocket.Send(JsonUtil.toJson(obj));
		}

		/// <summary>
		/// The sender id is the active avatar's id from Account, not a parameter, and msg is set on
		/// the object after construction, before serializing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void chatSyncRaid(string msg)
		{
			if (!this.isConnected())
			{
				this.showNotConnectedMessage();
				return;
			}
			ulong targetNo = Singleton<Account>.instance.activeAvatar.id;
			RaidLobbyChat raidLobbyChat = new RaidLobbyChat(targetNo);
			raidLobbyChat.msg = msg;
			this._webSocket.Send(JsonUtil.toJson(raidLobbyChat));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void returnToRaidLobby()
		{
			if (!this.isConnected())
			{
				this.showNotConnectedMessage();
				return;
			}
			RaidReturnToLobby obj = new RaidReturnToLobby();
			// Named as the other requests are, so the server knows what it is.
			obj.method = "raid.lobby.return";
			this._webSocket.Send(JsonUtil.toJson(obj));
		}

		/// <summary>
		/// Static, so it can be shown without a connection. The text is the localized description
		/// with the error index in parentheses on the next line; callback runs once the OK box is
		/// answered, whatever the action.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void showMatchingErrorMessage(DataCode.Value errorCode, Action callback = null)
		{
			string message = string.Format("{0}\n({1})", L10n.getDataCodeDesc(errorCode), ErrorCode.getIndex(errorCode));
			MonoSingleton<CommonMessageBox>.instance.showOk(message, delegate(MessageBoxAction action)
			{
				if (callback != null)
				{
					callback();
				}
			});
		}

		/// <summary>
		/// Returns at once when a socket is already open. Otherwise disconnect runs first so a
		/// socket still connecting is aborted and unhooked, then a new one is built and opened.
		/// Open completes later through OnOpen, and isConnected is false until then, so calling
		/// connect again in that window abandons the pending attempt and starts another.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void connect()
		{
			if (this.isConnected())
			{
				return;
			}
			this.disconnect();
			this._webSocket = this.createWebSocket();
			this._webSocket.Open();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void disconnect()
		{
			// Close is called while open; a socket still connecting has its request aborted. The
			// socket's callbacks are detached first so they no longer target this instance.
			if (this._webSocket != null)
			{
				this._webSocket.OnOpen -= new OnWebSocketOpenDelegate(OnOpen);
				this._webSocket.OnMessage -= new OnWebSocketMessageDelegate(OnMessageReceived);
				this._webSocket.OnError -= new OnWebSocketErrorDelegate(OnError);
			}
			if (this.isConnected())
			{
				this._webSocket.Close();
			}
			else if (this._webSocket != null)
			{
				this._webSocket.InternalRequest.Abort();
			}
			// After this isConnected is false and the next connect builds a fresh socket.
			this._isOpened = false;
			this._webSocket = null;
		}

		/// <summary>
		/// A socket that exists but is still connecting counts as not connected.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isConnected()
		{
			return this._webSocket != null && this._webSocket.IsOpen;
		}

		/// <summary>
		/// The session id goes into the constructor's origin argument, the subprotocol is
		/// "match-protocol" and no extensions are used. When a global proxy is configured, its
		/// address and credentials are copied onto this socket's request.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private BestHTTP.WebSocket.WebSocket createWebSocket()
		{
			string url = MonoSingleton<SessionManager>.instance.getSessionId();
			BestHTTP.WebSocket.WebSocket webSocket = new BestHTTP.WebSocket.WebSocket(new Uri(Url.getMatchServerUrl()), url, "match-protocol", new BestHTTP.WebSocket.Extensions.IExtension[0]);
			if (BestHTTP.HTTPManager.Proxy != null)
			{
				webSocket.InternalRequest.Proxy = new BestHTTP.HTTPProxy(BestHTTP.HTTPManager.Proxy.Address, BestHTTP.HTTPManager.Proxy.Credentials, false);
			}
			webSocket.OnOpen += new OnWebSocketOpenDelegate(OnOpen);
			webSocket.OnMessage += new OnWebSocketMessageDelegate(OnMessageReceived);
			webSocket.OnBinary += new OnWebSocketBinaryDelegate(OnBinaryMessageReceived);
			webSocket.OnClosed += new OnWebSocketClosedDelegate(OnClosed);
			webSocket.OnError += new OnWebSocketErrorDelegate(OnError);
			webSocket.OnErrorDesc += new OnWebSocketErrorDescriptionDelegate(OnErrorDesc);
			// The library sends its own ping frames every 5000 ms while the socket is open.
			webSocket.StartPingThread = true;
			webSocket.PingFrequency = 5000;
			return webSocket;
		}

		/// <summary>
		/// Every refused request ends here: the error box appears and a reconnect starts, but the
		/// refused request is not sent again once connected.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void showNotConnectedMessage()
		{
			DataCode.Value errorCode = ErrorCode.makeErrorCode(1610);
			MatchingManager.showMatchingErrorMessage(errorCode, null);
			this.connect();
		}
	}
}
