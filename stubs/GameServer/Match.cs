// Stand-in for the game's match server: the WebSocket at /match of the HTTP server. A player's game registers
// with its account and avatar ("regist"), then asks for a ranked duel (paired two by two, each spending a
// ticket), a friendly duel (paired with the friend it names) or a raid party (a lobby that its master
// makes, friends join by its key, and the master starts). A pair or party gets a room of GameRooms
// ("room.info"). Requests are the client's JSON ({"method": ...}); the server writes
// {"type": ..., "value": "<JSON of the client's class>"}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace GameServer
{
	public sealed class Match : IDisposable
	{
		// A raid party: its master and at most RaidPartySize players.
		public int RaidPartySize = 5;

		public bool LogCalls = Environment.GetEnvironmentVariable("GAME_SERVER_LOG") == "1";

		private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true };

		private readonly World _world;
		private readonly GameRooms _rooms;
		private readonly List<Player> _players = new List<Player>();
		private readonly List<Player> _pvpQueue = new List<Player>();
		private readonly Dictionary<ulong, Lobby> _lobbies = new Dictionary<ulong, Lobby>();
		private readonly Random _keys = new Random();

		public Match(World world, GameRooms rooms)
		{
			_world = world;
			_rooms = rooms;
		}

		public void Dispose()
		{
			lock (_world)
			{
				foreach (Player player in _players.ToList())
				{
					player.Socket.Abort();
				}
			}
		}

		/// <summary>
		/// The players waiting for a ranked duel (tests read them).
		/// </summary>
		public List<ulong> PvPQueue
		{
			get
			{
				lock (_world)
				{
					return _pvpQueue.Select(p => p.Avatar.Id).ToList();
				}
			}
		}

		/// <summary>
		/// Serves one game's socket until it closes.
		/// </summary>
		public async Task Serve(WebSocket socket)
		{
			Player player = new Player { Socket = socket };
			byte[] buffer = new byte[16 * 1024];
			StringBuilder text = new StringBuilder();
			try
			{
				while (socket.State == WebSocketState.Open)
				{
					WebSocketReceiveResult received = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
					if (received.MessageType == WebSocketMessageType.Close)
					{
						await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
						break;
					}
					text.Append(Encoding.UTF8.GetString(buffer, 0, received.Count));
					if (!received.EndOfMessage)
					{
						continue;
					}
					JsonObject request = JsonNode.Parse(text.ToString()) as JsonObject;
					text.Clear();
					lock (_world)
					{
						if (LogCalls)
						{
							Console.Error.WriteLine("GameServer match: {0}", request.ToJsonString());
						}
						try
						{
							Handle(player, (string)request["method"], request);
						}
						catch (Refused refused)
						{
							player.Send("error", new { errorCode = refused.ErrorCode });
						}
					}
				}
			}
			catch (Exception e) when (e is WebSocketException || e is OperationCanceledException || e is JsonException)
			{
			}
			lock (_world)
			{
				Left(player);
			}
		}

		private void Handle(Player player, string method, JsonObject request)
		{
			if (method == "regist")
			{
				Account account = _world.FindAccount((ulong)request["accountId"]);
				player.Avatar = account.FindAvatar((ulong)request["avatarId"]);
				_players.Add(player);
				return;
			}
			if (player.Avatar == null)
			{
				throw new Refused(World.UnknownAvatar);
			}
			switch (method)
			{
				case "ping":
					return;
				case "pvp.match":
				{
					// A ticket is needed to wait; the first two waiting play, each for a ticket.
					if (_pvpQueue.Contains(player))
					{
						throw new Refused(World.AlreadyMatching);
					}
					PvPRecord record = _world.PvPOf(player.Avatar);
					if (record.Tickets <= 0)
					{
						throw new Refused(World.NoPvPTicket);
					}
					Player other = _pvpQueue.FirstOrDefault(p => p.Avatar.AccountId != player.Avatar.AccountId);
					if (other == null)
					{
						_pvpQueue.Add(player);
						return;
					}
					_pvpQueue.Remove(other);
					_world.SpendPvPTicket(_world.PvPOf(other.Avatar));
					_world.SpendPvPTicket(record);
					Play(GameRooms.MultiPlayDual, Scene(GameRooms.MultiPlayDual), new[] { other, player });
					return;
				}
				case "pvp.match.cancel":
					_pvpQueue.Remove(player);
					return;
				case "friendly.match":
				{
					// Both friends ask for each other (targetId is the other's avatar).
					player.FriendlyTarget = (ulong)request["targetId"];
					Player other = _players.FirstOrDefault(p => p != player && p.Avatar.Id == player.FriendlyTarget && p.FriendlyTarget == player.Avatar.Id);
					if (other != null)
					{
						other.FriendlyTarget = player.FriendlyTarget = 0;
						Play(GameRooms.MultiPlayFriendly, Scene(GameRooms.MultiPlayFriendly), new[] { other, player });
					}
					return;
				}
				case "raid.lobby.make":
				{
					XElement raid = Raid((uint)request["raidCode"]);
					Account account = _world.FindAccount(player.Avatar.AccountId);
					if (account.RaidTicket < (int)raid.Attribute("ticket_count"))
					{
						throw new Refused(World.NoRaidTicket);
					}
					Leave(player);
					Lobby lobby = new Lobby { Master = player, RaidCode = (uint)raid.Attribute("raid_code"), Key = (ulong)_keys.Next(1, int.MaxValue) };
					lobby.Members.Add(player);
					_lobbies[account.Id] = lobby;
					player.Lobby = lobby;
					player.Send("raid.lobby.info", LobbyInfo(lobby));
					return;
				}
				case "raid.lobby.join":
				{
					// A friend invited with the lobby's key comes in; the others learn of it.
					Lobby lobby;
					if (!_lobbies.TryGetValue((ulong)request["lobbyMasterId"], out lobby) || lobby.Key != (ulong)request["lobbyKey"])
					{
						throw new Refused(World.NoSuchLobby);
					}
					if (lobby.Members.Count >= RaidPartySize)
					{
						throw new Refused(World.LobbyFull);
					}
					Leave(player);
					foreach (Player member in lobby.Members)
					{
						member.Send("raid.user.info", _world.UserInfoOf(player.Avatar));
					}
					lobby.Members.Add(player);
					player.Lobby = lobby;
					player.Send("raid.lobby.info", LobbyInfo(lobby));
					return;
				}
				case "raid.match.start":
				{
					// The master starts: the party plays the raid's scene.
					Lobby lobby = MasteredLobby(player);
					foreach (Player member in lobby.Members)
					{
						member.Send("raid.match.start", new { method = "raid.match.start" });
					}
					XElement raid = Raid(lobby.RaidCode);
					Play(GameRooms.MultiPlayRaid, (uint)raid.Attribute("scene_code"), lobby.Members, lobby.RaidCode);
					return;
				}
				case "raid.match.cancel":
				{
					Lobby lobby = player.Lobby ?? throw new Refused(World.NoSuchLobby);
					foreach (Player member in lobby.Members)
					{
						member.Send("raid.match.cancel", new { method = "raid.match.cancel", accountId = player.Avatar.AccountId, avatarId = player.Avatar.Id, raidCode = lobby.RaidCode });
					}
					return;
				}
				case "raid.kick":
				{
					Lobby lobby = MasteredLobby(player);
					Player kicked = lobby.Members.FirstOrDefault(m => m.Avatar.Id == (ulong)request["avatarId"] && m != player);
					if (kicked != null)
					{
						foreach (Player member in lobby.Members)
						{
							member.Send("raid.kick", new { method = "raid.kick", avatarId = kicked.Avatar.Id });
						}
						lobby.Members.Remove(kicked);
						kicked.Lobby = null;
					}
					return;
				}
				case "raid.lobby.chat":
				case "raid.lobby.return":
				{
					Lobby lobby = player.Lobby ?? throw new Refused(World.NoSuchLobby);
					foreach (Player member in lobby.Members)
					{
						member.Send(method, new { method, avatarId = player.Avatar.Id, msg = (string)request["msg"] });
					}
					return;
				}
			}
			Console.Error.WriteLine("GameServer match: no method {0}", method);
		}

		/// <summary>
		/// A room for the players; each gets its address and secret.
		/// </summary>
		private void Play(int stageType, uint sceneCode, IList<Player> players, uint raidCode = 0)
		{
			Room room = _rooms.Open(stageType, sceneCode, players.Select(p => p.Avatar).ToList(), raidCode);
			foreach (Player player in players)
			{
				player.Send("room.info", new { address = "127.0.0.1", port = (ushort)_rooms.Port, secret = room.Secret, roomId = room.Id, pets = new object[0] });
			}
		}

		/// <summary>
		/// The scene of a stage type (the first of the scene table).
		/// </summary>
		private static uint Scene(int stageType)
		{
			return (uint)GameData.Rows("scene_table").First(r => (int?)r.Attribute("stage_type") == stageType).Attribute("scene_code");
		}

		private static XElement Raid(uint raidCode)
		{
			return GameData.Row("raid_table", "raid_code", raidCode.ToString()) ?? throw new Refused(World.UnknownRaid);
		}

		private static Lobby MasteredLobby(Player player)
		{
			if (player.Lobby == null)
			{
				throw new Refused(World.NoSuchLobby);
			}
			if (player.Lobby.Master != player)
			{
				throw new Refused(World.NotLobbyMaster);
			}
			return player.Lobby;
		}

		private object LobbyInfo(Lobby lobby)
		{
			return new
			{
				method = "raid.lobby.info",
				masterId = lobby.Master.Avatar.AccountId,
				raidCode = lobby.RaidCode,
				key = lobby.Key,
				avatars = lobby.Members.Select(m => _world.UserInfoOf(m.Avatar)).ToList(),
			};
		}

		/// <summary>
		/// A player leaves its lobby (the next member becomes the master) and the queue.
		/// </summary>
		private void Leave(Player player)
		{
			_pvpQueue.Remove(player);
			Lobby lobby = player.Lobby;
			if (lobby == null)
			{
				return;
			}
			player.Lobby = null;
			lobby.Members.Remove(player);
			_lobbies.Remove(lobby.Master.Avatar.AccountId);
			if (lobby.Members.Count == 0)
			{
				return;
			}
			ulong newMaster = 0;
			if (lobby.Master == player)
			{
				lobby.Master = lobby.Members[0];
				newMaster = lobby.Master.Avatar.Id;
			}
			_lobbies[lobby.Master.Avatar.AccountId] = lobby;
			foreach (Player member in lobby.Members)
			{
				member.Send("raid.withdraw", new { method = "raid.withdraw", avatarId = player.Avatar.Id, masterId = newMaster });
			}
		}

		private void Left(Player player)
		{
			if (player.Avatar != null)
			{
				Leave(player);
			}
			_players.Remove(player);
		}

		private sealed class Player
		{
			public WebSocket Socket;
			public Avatar Avatar;
			public ulong FriendlyTarget;
			public Lobby Lobby;
			private Task _sending = Task.CompletedTask;

			/// <summary>
			/// One message of the server (its value is the JSON of the client's class), after the
			/// ones sent before.
			/// </summary>
			public void Send(string type, object value)
			{
				string message = JsonSerializer.Serialize(new { type, value = JsonSerializer.Serialize(value, JsonOptions) });
				byte[] bytes = Encoding.UTF8.GetBytes(message);
				Task previous = _sending;
				_sending = Task.Run(async () =>
				{
					await previous;
					try
					{
						await Socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None);
					}
					catch (Exception)
					{
					}
				});
			}
		}

		private sealed class Lobby
		{
			public Player Master;
			public uint RaidCode;
			public ulong Key;
			public readonly List<Player> Members = new List<Player>();
		}
	}
}
