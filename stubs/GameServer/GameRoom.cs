// Stand-in for the game's game-room server: a TCP server on 127.0.0.1 speaking sne's wire format as the
// client's ClientSession stand-in writes it (frame = int32 little-endian length + body, an empty body is a
// heartbeat; body = string RpcClass + string method + the arguments; strings are int32 byte count + UTF-8).
// The match opens a room for its players (avatars, stage, scene); each player logs in with the room's id
// and secret; the room walks them through loading, spawning and starting together, relays what one
// player's game sends to the others (entity ids and the host's part are the room's), and at the end
// records the result in the World and sends each player its reward.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace GameServer
{
	public sealed class GameRooms : IDisposable
	{
		// The client's StageType and TeamType values of the rooms.
		public const int MultiPlayDual = 41;
		public const int MultiPlayRaid = 42;
		public const int MultiPlayFriendly = 43;
		public const byte Blue = 1;
		public const byte Red = 2;

		// The client's Multi.ErrorCode values.
		const ushort GameRoomNotFound = 21;
		const ushort GameRoomSecretMismatched = 24;
		const ushort GameRoomUserNotFound = 25;

		// Seconds between the room's pings.
		public float PingInterval = 2f;

		public bool LogCalls = Environment.GetEnvironmentVariable("GAME_SERVER_LOG") == "1";

		private readonly World _world;
		private readonly TcpListener _listener;
		private readonly Dictionary<uint, Room> _rooms = new Dictionary<uint, Room>();
		private readonly Random _secrets = new Random();
		private uint _nextRoom = 1;

		public int Port { get; private set; }

		public GameRooms(World world)
		{
			_world = world;
			_listener = new TcpListener(IPAddress.Loopback, 0);
			_listener.Start();
			Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
			Task.Run(() => Chat.AcceptLoop(_listener, "game room connection", client =>
			{
				client.NoDelay = true;
				Serve(new Connection(client));
			}));
		}

		public void Dispose()
		{
			_listener.Stop();
			lock (_world)
			{
				foreach (Room room in _rooms.Values.ToList())
				{
					room.Close();
				}
			}
		}

		/// <summary>
		/// The rooms open now (tests read them).
		/// </summary>
		public List<Room> Rooms
		{
			get
			{
				lock (_world)
				{
					return _rooms.Values.ToList();
				}
			}
		}

		/// <summary>
		/// A room for the avatars (the first is the host) of a stage type on a scene; raidCode names
		/// the raid of a raid room.
		/// </summary>
		public Room Open(int stageType, uint sceneCode, IList<Avatar> avatars, uint raidCode = 0)
		{
			Room room = new Room(this, _world, _nextRoom++, (uint)_secrets.Next(1, int.MaxValue), stageType, sceneCode, raidCode);
			for (int i = 0; i < avatars.Count; i++)
			{
				byte team = stageType == MultiPlayRaid ? Blue : i % 2 == 0 ? Blue : Red;
				room.Seats.Add(new Seat { Avatar = avatars[i], Team = team, Info = _world.UserInfoOf(avatars[i]) });
			}
			room.HostAvatarId = avatars[0].Id;
			_rooms[room.Id] = room;
			return room;
		}

		internal void Closed(Room room)
		{
			_rooms.Remove(room.Id);
		}

		private void Serve(Connection connection)
		{
			Seat seat = null;
			try
			{
				byte[] body;
				while ((body = connection.Read()) != null)
				{
					if (body.Length == 0)
					{
						continue;
					}
					Reader reader = new Reader(body);
					string rpcClass = reader.String();
					string method = reader.String();
					lock (_world)
					{
						if (LogCalls)
						{
							Console.Error.WriteLine("GameServer room: {0}.{1} ({2} bytes)", rpcClass, method, body.Length);
						}
						if (seat == null)
						{
							seat = Login(connection, method, reader);
						}
						else if (seat.Room.IsOpen)
						{
							seat.Room.Handle(seat, rpcClass, method, reader);
						}
					}
				}
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is EndOfStreamException)
			{
			}
			lock (_world)
			{
				if (seat != null)
				{
					seat.Room.Left(seat);
				}
			}
			connection.Close();
		}

		/// <summary>
		/// The first call of a connection is the login to a room (its id, secret and an avatar of it).
		/// </summary>
		private Seat Login(Connection connection, string method, Reader reader)
		{
			if (method != "c2g_login")
			{
				return null;
			}
			uint roomId = reader.UInt();
			uint secret = reader.UInt();
			ulong avatarId = reader.ULong();
			Room room;
			ushort refused = !_rooms.TryGetValue(roomId, out room) ? GameRoomNotFound
				: room.Secret != secret ? GameRoomSecretMismatched
				: room.Seats.All(s => s.Avatar.Id != avatarId || s.Connection != null) ? GameRoomUserNotFound : (ushort)0;
			if (refused != 0)
			{
				connection.Send(Call("GameSessionRpc", "g2c_error").UShort(refused));
				return null;
			}
			Seat seat = room.Seats.First(s => s.Avatar.Id == avatarId);
			seat.Connection = connection;
			seat.Room = room;
			room.LoggedIn(seat);
			return seat;
		}

		public static Writer Call(string rpcClass, string method)
		{
			return new Writer().String(rpcClass).String(method);
		}
	}

	/// <summary>
	/// A player's place in a room.
	/// </summary>
	public sealed class Seat
	{
		public Avatar Avatar;
		public UserInfo Info;
		public byte Team;
		public Room Room;
		public Connection Connection;
		public bool Loaded;
		public bool Ready;
		public bool Gone;
		public uint EntityId;
		public DateTime PingSentUTC;
	}

	public sealed class Room
	{
		public readonly uint Id;
		public readonly uint Secret;
		public readonly int StageType;
		public readonly uint SceneCode;
		public readonly uint RaidCode;
		public readonly List<Seat> Seats = new List<Seat>();
		public ulong HostAvatarId;
		public bool IsOpen = true;
		public bool Playing;
		// The result each player got (PlayResult: 1 win, 2 lose, 3 draw, 4 cancel), once it ended.
		public readonly Dictionary<ulong, byte> Results = new Dictionary<ulong, byte>();

		private readonly GameRooms _rooms;
		private readonly World _world;
		// The players' entities and what the host owns (waves, their summons), by entity id: the
		// avatar whose game drives the entity.
		private readonly Dictionary<uint, ulong> _owners = new Dictionary<uint, ulong>();
		private uint _nextEntity = 1;
		private Timer _pings;

		public Room(GameRooms rooms, World world, uint id, uint secret, int stageType, uint sceneCode, uint raidCode)
		{
			_rooms = rooms;
			_world = world;
			Id = id;
			Secret = secret;
			StageType = stageType;
			SceneCode = sceneCode;
			RaidCode = raidCode;
		}

		private IEnumerable<Seat> Present
		{
			get { return Seats.Where(s => s.Connection != null && !s.Gone); }
		}

		private void Send(IEnumerable<Seat> seats, Writer call)
		{
			foreach (Seat seat in seats.ToList())
			{
				seat.Connection.Send(call);
			}
		}

		/// <summary>
		/// A player in: it learns the others, the others learn it; once all are in, each loads the
		/// room's scene on its team.
		/// </summary>
		public void LoggedIn(Seat seat)
		{
			seat.Connection.Send(GameRooms.Call("GameSessionRpc", "g2c_login").UInt(Id));
			foreach (Seat other in Present.Where(s => s != seat))
			{
				seat.Connection.Send(GameRooms.Call("GamePlayRpc", "g2c_syncUserInfo").UserInfo(other.Info).ULong(HostAvatarId));
				other.Connection.Send(GameRooms.Call("GamePlayRpc", "g2c_syncUserInfo").UserInfo(seat.Info).ULong(HostAvatarId));
			}
			if (Seats.All(s => s.Connection != null))
			{
				foreach (Seat each in Seats)
				{
					each.Connection.Send(GameRooms.Call("GamePlayRpc", "g2c_loadLevel").UInt(SceneCode).Byte(each.Team));
				}
				_pings = new Timer(_ => Ping(), null, TimeSpan.FromSeconds(_rooms.PingInterval), TimeSpan.FromSeconds(_rooms.PingInterval));
			}
		}

		private void Ping()
		{
			lock (_world)
			{
				foreach (Seat seat in Present)
				{
					seat.PingSentUTC = DateTime.UtcNow;
					seat.Connection.Send(GameRooms.Call("GamePlayRpc", "g2c_ping"));
				}
			}
		}

		public void Handle(Seat seat, string rpcClass, string method, Reader args)
		{
			if (rpcClass == "GameSyncRpc")
			{
				Relay(seat, method, args);
				return;
			}
			switch (method)
			{
				case "c2g_levelLoaded":
					seat.Loaded = true;
					if (Present.All(s => s.Loaded))
					{
						Send(Present, GameRooms.Call("GamePlayRpc", "g2c_playPrepared"));
					}
					break;
				case "c2g_spawnPlayer":
				{
					seat.EntityId = _nextEntity++;
					_owners[seat.EntityId] = seat.Avatar.Id;
					Send(Present, GameRooms.Call("GamePlayRpc", "g2c_playerSpawned").UInt(seat.EntityId).ULong(seat.Avatar.Id).Byte(seat.Team).Bytes(args.Rest()));
					break;
				}
				case "c2g_readyToPlay":
					seat.Ready = true;
					if (Present.All(s => s.Ready))
					{
						Playing = true;
						Send(Present, GameRooms.Call("GamePlayRpc", "g2c_startPlay"));
					}
					break;
				case "c2g_finishPlay":
					Finish(seat, args.Byte());
					break;
				case "c2g_launchWave":
					Send(Present.Where(s => s != seat), GameRooms.Call("GamePlayRpc", "g2c_waveLaunched").Bytes(args.Rest()));
					break;
				case "c2g_chat":
					Send(Present, GameRooms.Call("GamePlayRpc", "g2c_chatted").ULong(seat.Avatar.Id).Bytes(args.Rest()));
					break;
				case "c2g_pong":
				{
					uint time = (uint)(DateTime.UtcNow - seat.PingSentUTC).TotalMilliseconds;
					Send(Present, GameRooms.Call("GamePlayRpc", "g2c_pong").ULong(seat.Avatar.Id).UInt(time));
					break;
				}
			}
		}

		/// <summary>
		/// What one game tells the others of its entities. A game applies the results of its hits
		/// when they come back to it, with everybody's; a hit on what the host drives goes to the host
		/// first (toHost), which answers for it. The ids of new entities are the room's.
		/// </summary>
		private void Relay(Seat seat, string method, Reader args)
		{
			IEnumerable<Seat> others = Present.Where(s => s != seat);
			string name = "g2c_" + method.Substring(4);
			switch (method)
			{
				case "c2g_syncSkillEffectResult":
				case "c2g_syncBuffEffectResult":
				case "c2g_syncHpCpDelta":
				{
					byte[] rest = args.Rest();
					uint target = BitConverter.ToUInt32(rest, 5);
					ulong owner;
					Seat host = Present.FirstOrDefault(s => s.Avatar.Id == HostAvatarId);
					if (host != null && host != seat && _owners.TryGetValue(target, out owner) && owner == HostAvatarId)
					{
						host.Connection.Send(GameRooms.Call("GameSyncRpc", name).Bytes(rest).Bool(true));
						return;
					}
					Send(Present, GameRooms.Call("GameSyncRpc", name).Bytes(rest).Bool(false));
					return;
				}
				case "c2g_syncSummonEntity":
				{
					// The summoner's entity, then the summoned one's description; everybody gets
					// the new entity with the room's id.
					args.Bytes(5);
					byte[] summoner = args.Bytes(5);
					uint id = _nextEntity++;
					ulong owner;
					_owners[id] = _owners.TryGetValue(BitConverter.ToUInt32(summoner, 0), out owner) ? owner : seat.Avatar.Id;
					Send(Present, GameRooms.Call("GameSyncRpc", name).Bytes(summoner).Bytes(args.Rest()).UInt(id));
					return;
				}
				case "c2g_syncSpawnWaveEntity":
				{
					// A wave's entity, spawned by the host's game for everybody (the others' games
					// launch the wave too; their spawns are the host's).
					if (seat.Avatar.Id != HostAvatarId)
					{
						return;
					}
					string wave = args.String();
					args.Int();
					uint id = _nextEntity++;
					_owners[id] = HostAvatarId;
					Send(Present, GameRooms.Call("GameSyncRpc", name).UInt(id).String(wave).Bytes(args.Rest()));
					return;
				}
				case "c2g_syncConsumeableItemEffect":
					name = "g2c_syncConsumableItemEffect";
					break;
			}
			Send(others, GameRooms.Call("GameSyncRpc", name).Bytes(args.Rest()));
		}

		/// <summary>
		/// A game reports the end: the others get the matching result, the room records it.
		/// </summary>
		private void Finish(Seat seat, byte result)
		{
			if (Results.Count > 0)
			{
				return;
			}
			foreach (Seat each in Seats)
			{
				Results[each.Avatar.Id] = StageType == GameRooms.MultiPlayRaid || each == seat ? result : Opposite(result);
			}
			End();
		}

		private static byte Opposite(byte result)
		{
			return result == 1 ? (byte)2 : result == 2 ? (byte)1 : result;
		}

		/// <summary>
		/// Play stops; a ranked duel records wins and losses, a raid its points; each player gets its
		/// reward.
		/// </summary>
		private void End()
		{
			Send(Present, GameRooms.Call("GamePlayRpc", "g2c_stopPlay"));
			if (StageType == GameRooms.MultiPlayRaid)
			{
				Writer reward = RaidReward();
				foreach (Seat seat in Present)
				{
					seat.Connection.Send(GameRooms.Call("GamePlayRpc", "g2c_rewardRaid").Byte(Results[seat.Avatar.Id]).Bytes(reward.ToArray()));
				}
			}
			else
			{
				uint[] gold = new uint[2];
				uint[] points = new uint[2];
				if (StageType == GameRooms.MultiPlayDual)
				{
					XElement scene = GameData.Row("scene_table", "scene_code", SceneCode.ToString());
					for (int i = 0; i < Seats.Count && i < 2; i++)
					{
						(gold[i], points[i]) = _world.RecordPvP(_world.PvPOf(Seats[i].Avatar), Results[Seats[i].Avatar.Id] == 1, scene);
					}
				}
				foreach (Seat seat in Present)
				{
					seat.Connection.Send(GameRooms.Call("GamePlayRpc", "g2c_rewardPvp").Byte(Results[seat.Avatar.Id])
						.ULong(Seats[0].Avatar.Id).ULong(Seats.Count > 1 ? Seats[1].Avatar.Id : 0).UInt(gold[0]).UInt(gold[1]).UInt(points[0]).UInt(points[1]));
				}
			}
			Close();
		}

		/// <summary>
		/// The raid's reward (the client's RaidReward): on a win each player's raid points, coins,
		/// the scene's experience and one of its attainable rewards, for the raid's tickets.
		/// </summary>
		private Writer RaidReward()
		{
			XElement raid = GameData.Row("raid_table", "raid_code", RaidCode.ToString());
			XElement scene = GameData.Row("scene_table", "scene_code", SceneCode.ToString());
			List<Seat> winners = Seats.Where(s => Results[s.Avatar.Id] == 1).ToList();
			uint gold = winners.Count == 0 ? 0 : (uint)_world.Dice.Next((int)scene.Attribute("clear_gold_min"), (int)scene.Attribute("clear_gold_max") + 1);
			Writer reward = new Writer().UInt(gold).Int(winners.Count);
			foreach (Seat seat in winners)
			{
				RaidGain gain = _world.RecordRaid(seat.Avatar, raid, scene, gold);
				reward.ULong(seat.Avatar.Id).Item(gain.Item).Long(gain.Exp).Long((long)seat.Avatar.Experience).Int(seat.Avatar.Level).Int(gain.Points).Int(gain.Coin);
			}
			return reward;
		}

		/// <summary>
		/// A player's game is gone. Before play the room is cancelled; in play the others are told,
		/// the host's part moves on, and a duel is won by the one left.
		/// </summary>
		public void Left(Seat seat)
		{
			seat.Gone = true;
			if (!IsOpen)
			{
				return;
			}
			if (!Playing)
			{
				Send(Present, GameRooms.Call("GamePlayRpc", "g2c_cancelPlay"));
				Close();
				return;
			}
			Send(Present, GameRooms.Call("GamePlayRpc", "g2c_playerLeft").ULong(seat.Avatar.Id).Entity(seat.EntityId));
			Seat next = Present.FirstOrDefault();
			if (next == null)
			{
				Close();
				return;
			}
			if (seat.Avatar.Id == HostAvatarId)
			{
				HostAvatarId = next.Avatar.Id;
				foreach (uint entity in _owners.Where(o => o.Value == seat.Avatar.Id).Select(o => o.Key).ToList())
				{
					_owners[entity] = HostAvatarId;
				}
				Send(Present, GameRooms.Call("GamePlayRpc", "g2c_hostMigrated").ULong(HostAvatarId).Entity(next.EntityId));
			}
			if (StageType != GameRooms.MultiPlayRaid)
			{
				Finish(next, 1);
			}
		}

		public void Close()
		{
			IsOpen = false;
			if (_pings != null)
			{
				_pings.Dispose();
			}
			_rooms.Closed(this);
		}
	}

	/// <summary>
	/// What a raid win gave an avatar.
	/// </summary>
	public sealed class RaidGain
	{
		public ItemRecord Item;
		public long Exp;
		public int Points;
		public int Coin;
	}

	/// <summary>
	/// A game's connection: frames in, frames out.
	/// </summary>
	public sealed class Connection
	{
		private readonly TcpClient _client;
		private readonly NetworkStream _stream;
		private readonly object _send = new object();

		public Connection(TcpClient client)
		{
			_client = client;
			_stream = client.GetStream();
		}

		/// <summary>
		/// The next frame's body, or null at the end of the connection.
		/// </summary>
		public byte[] Read()
		{
			byte[] header = ReadFully(4);
			if (header == null)
			{
				return null;
			}
			int length = BitConverter.ToInt32(header, 0);
			return length == 0 ? new byte[0] : ReadFully(length);
		}

		private byte[] ReadFully(int length)
		{
			byte[] buffer = new byte[length];
			int read = 0;
			while (read < length)
			{
				int n = _stream.Read(buffer, read, length - read);
				if (n <= 0)
				{
					return null;
				}
				read += n;
			}
			return buffer;
		}

		public void Send(Writer call)
		{
			byte[] body = call.ToArray();
			byte[] frame = new byte[4 + body.Length];
			BitConverter.GetBytes(body.Length).CopyTo(frame, 0);
			body.CopyTo(frame, 4);
			lock (_send)
			{
				try
				{
					_stream.Write(frame, 0, frame.Length);
				}
				catch (Exception)
				{
				}
			}
		}

		public void Close()
		{
			_client.Close();
		}
	}

	/// <summary>
	/// The values of a call in sne's layout (little-endian; bool one byte; string int32 byte count + UTF-8).
	/// </summary>
	public sealed class Writer
	{
		private readonly MemoryStream _buffer = new MemoryStream();
		private readonly BinaryWriter _out;

		public Writer()
		{
			_out = new BinaryWriter(_buffer, Encoding.UTF8);
		}

		public byte[] ToArray()
		{
			_out.Flush();
			return _buffer.ToArray();
		}

		public Writer Bool(bool value) { _out.Write((byte)(value ? 1 : 0)); return this; }
		public Writer Byte(byte value) { _out.Write(value); return this; }
		public Writer SByte(sbyte value) { _out.Write(value); return this; }
		public Writer Short(short value) { _out.Write(value); return this; }
		public Writer UShort(ushort value) { _out.Write(value); return this; }
		public Writer Int(int value) { _out.Write(value); return this; }
		public Writer UInt(uint value) { _out.Write(value); return this; }
		public Writer Long(long value) { _out.Write(value); return this; }
		public Writer ULong(ulong value) { _out.Write(value); return this; }
		public Writer Bytes(byte[] value) { _out.Write(value); return this; }

		public Writer String(string value)
		{
			if (value == null)
			{
				return Int(-1);
			}
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			return Int(bytes.Length).Bytes(bytes);
		}

		/// <summary>
		/// The client's EntityInfo of a player's entity (its id, entity type 1).
		/// </summary>
		public Writer Entity(uint id)
		{
			return UInt(id).Byte(1);
		}

		/// <summary>
		/// The client's ItemInfo.
		/// </summary>
		public Writer Item(ItemRecord item)
		{
			item = item ?? new ItemRecord { level = 0 };
			return ULong(item.uid).UInt(item.itemCode).Int(item.itemCount).SByte(item.slot).UShort(item.level).Byte(item.blessed1).Byte(item.blessed2)
				.UInt(item.prefixCode1).UInt(item.prefixCode2).UInt(item.optionCode1).UInt(item.optionCode2).UInt(item.optionCode3)
				.UInt(item.enchant).Short(item.levelup_count).UInt(item.mythOption).Byte(item.rarity);
		}

		/// <summary>
		/// The client's MultiPlayUserInfo: nickname, achievement record (17 counts), avatar, the
		/// supporters' flags, costume, flags, represent supporter, level, pets and pet skills.
		/// </summary>
		public Writer UserInfo(UserInfo info)
		{
			String(info.nickname);
			for (int i = 0; i < 17; i++)
			{
				Int(0);
			}
			UserInfo.Avatar avatar = info.avatarInfo;
			String(avatar.name).ULong(avatar.avatarId).ULong(avatar.accountId).UInt(avatar.playerCode).UShort(avatar.level).ULong(avatar.experience);
			Int(avatar.equipments.Count);
			foreach (ItemRecord item in avatar.equipments)
			{
				Item(item);
			}
			Int(0);
			Bool(info.isValidSupporter1).Bool(info.isValidSupporter2);
			Item(null);
			return Bool(info.isCostumeVisible).Bool(info.isBot).Int(info.representSupporter).Short(info.level).Int(0).Int(0);
		}
	}

	public sealed class Reader
	{
		private readonly BinaryReader _in;

		public Reader(byte[] body)
		{
			_in = new BinaryReader(new MemoryStream(body), Encoding.UTF8);
		}

		public byte Byte() { return _in.ReadByte(); }
		public int Int() { return _in.ReadInt32(); }
		public uint UInt() { return _in.ReadUInt32(); }
		public ulong ULong() { return _in.ReadUInt64(); }
		public byte[] Bytes(int count) { return _in.ReadBytes(count); }

		public string String()
		{
			int length = _in.ReadInt32();
			return length < 0 ? null : Encoding.UTF8.GetString(_in.ReadBytes(length));
		}

		/// <summary>
		/// The values not read yet, as they are.
		/// </summary>
		public byte[] Rest()
		{
			return _in.ReadBytes((int)(_in.BaseStream.Length - _in.BaseStream.Position));
		}
	}
}
