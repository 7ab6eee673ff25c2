// Stand-in for the game's chat servers (the Pomelo gate, connector, chat and guild servers as one): a
// TCP server on 127.0.0.1 at the World's chat port, speaking the wire format of the Pomelo client
// stand-in (one JSON object per line; handshake, requests answered by id, pushes by route). A player
// enters with the session of the game's login, joins a channel, and the channel's and the guild's
// members get each other's chat, moves and comings and goings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	public sealed class Chat : IDisposable
	{
		// The client's ChatCode.
		const int Ok = 200;
		const int FatalError = 500;
		const int SessionNotFound = 1003;
		const int AccountNotFound = 1004;
		const int InvalidChannel = 3002;
		const int SameChannel = 3003;
		const int FullChannel = 3006;

		// Channels 1..ChannelCount, each for at most ChannelCapacity players; a guild keeps its last
		// GuildHistoryLength chat lines.
		public int ChannelCount = 10;
		public int ChannelCapacity = 50;
		public int GuildHistoryLength = 50;

		// When set (setting GAME_SERVER_LOG=1), every request is written to standard error.
		public bool LogCalls = Environment.GetEnvironmentVariable("GAME_SERVER_LOG") == "1";

		private readonly World _world;
		private readonly TcpListener _listener;
		private readonly List<Member> _members = new List<Member>();
		private readonly Dictionary<ulong, List<JsonObject>> _guildHistory = new Dictionary<ulong, List<JsonObject>>();

		public static Chat Start(World world)
		{
			return new Chat(world);
		}

		private Chat(World world)
		{
			_world = world;
			// Beside the HTTP port, or a free one where that was free (tests).
			_listener = new TcpListener(IPAddress.Loopback, world.ChatPort);
			_listener.Start();
			world.ChatPort = ((IPEndPoint)_listener.LocalEndpoint).Port;
			Task.Run(() => AcceptLoop(_listener, "chat connection", Serve));
		}

		public void Dispose()
		{
			_listener.Stop();
			lock (_world)
			{
				foreach (Member member in _members.ToList())
				{
					member.Client.Close();
				}
			}
		}

		/// <summary>
		/// The accounts in each channel, by channel.
		/// </summary>
		public Dictionary<int, List<ulong>> Channels
		{
			get
			{
				lock (_world)
				{
					return _members.Where(m => m.Channel > 0).GroupBy(m => m.Channel).ToDictionary(g => g.Key, g => g.Select(m => m.Account.Id).ToList());
				}
			}
		}

		/// <summary>
		/// A message of the game's operators to every player connected (a push of onPush).
		/// </summary>
		public void PushSystemMessage(string message)
		{
			lock (_world)
			{
				Push(_members, "onPush", new JsonObject { ["msg"] = message });
			}
		}

		/// <summary>
		/// Accepts the listener's connections until it stops, each served on a thread of its own.
		/// </summary>
		internal static async Task AcceptLoop(TcpListener listener, string name, Action<TcpClient> serve)
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = await listener.AcceptTcpClientAsync();
				}
				catch (Exception)
				{
					return;
				}
				new Thread(() => serve(client)) { IsBackground = true, Name = name }.Start();
			}
		}

		private void Serve(TcpClient client)
		{
			Member member = new Member { Client = client, Stream = client.GetStream() };
			try
			{
				using (StreamReader reader = new StreamReader(member.Stream, new UTF8Encoding(false)))
				{
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						if (line.Length == 0)
						{
							continue;
						}
						JsonObject message = JsonNode.Parse(line) as JsonObject;
						string type = (string)message["type"];
						JsonObject body = message["body"] as JsonObject ?? new JsonObject();
						lock (_world)
						{
							if (type == "handshake")
							{
								member.Write(new JsonObject { ["type"] = "handshake", ["body"] = new JsonObject { ["code"] = Ok } });
							}
							else if (type == "request")
							{
								JsonObject reply = Handle(member, (string)message["route"], body);
								if (LogCalls)
								{
									Console.Error.WriteLine("GameServer chat: {0} {1} -> {2}", message["route"], body.ToJsonString(), reply.ToJsonString());
								}
								member.Write(new JsonObject { ["type"] = "response", ["id"] = (uint)message["id"], ["body"] = reply });
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			lock (_world)
			{
				Leave(member);
			}
			client.Close();
		}

		private JsonObject Handle(Member member, string route, JsonObject body)
		{
			if (route == "gate.gateHandler.queryEntry")
			{
				return new JsonObject { ["code"] = Ok, ["host"] = "127.0.0.1", ["port"] = _world.ChatPort };
			}
			if (route == "connector.entryHandler.enter")
			{
				return Enter(member, body);
			}
			if (member.Account == null)
			{
				return Code(SessionNotFound);
			}
			switch (route)
			{
				case "connector.entryHandler.channel":
				case "connector.entryHandler.recommend":
				{
					int channel = route.EndsWith("channel") ? (int)body["rid"] : Recommend();
					int refused = channel == member.Channel ? SameChannel
						: channel < 1 || channel > ChannelCount ? InvalidChannel
						: InChannel(channel).Count() >= ChannelCapacity ? FullChannel : Ok;
					if (refused == SameChannel && route.EndsWith("recommend"))
					{
						refused = Ok;
					}
					if (refused != Ok)
					{
						return Code(refused);
					}
					member.Appear = IsTrue(body["appear"]);
					member.Transform = ReadTransform(body["transform"] as JsonObject);
					return JoinChannel(member, channel);
				}
				case "chat.chatHandler.send":
					Push(InChannel(member.Channel), "onChat", new JsonObject { ["uid"] = member.Account.Id, ["content"] = (string)body["content"] });
					return Code(Ok);
				case "chat.chatHandler.appear":
					member.Appear = IsTrue(body["appear"]);
					return Appearance(InChannel(member.Channel).Where(m => m != member && m.Appear));
				case "chat.chatHandler.moveTo":
					Move(member, body);
					Push(InChannel(member.Channel).Where(m => m != member), "onMoveTo", MoveTo(member));
					return Code(Ok);
				case "chat.chatHandler.evade":
					Push(InChannel(member.Channel).Where(m => m != member), "onEvade", new JsonObject
					{
						["aid"] = member.Avatar.Id, ["angle"] = (int)body["angle"], ["backward"] = IsTrue(body["backward"]),
					});
					return Code(Ok);
				case "chat.chatHandler.campfire":
					Push(InChannel(member.Channel).Where(m => m != member), "onCampfire", new JsonObject
					{
						["uid"] = member.Account.Id, ["slot"] = (int)body["slot"], ["big"] = IsTrue(body["big"]),
					});
					return Code(Ok);
				case "connector.entryHandler.broadcastToChatServers":
					Broadcast(body);
					return Code(Ok);
				case "connector.entryHandler.enterGuild":
					return EnterGuild(member, body);
				case "connector.entryHandler.leaveGuild":
					LeaveGuild(member);
					return Code(Ok);
				case "guild.guildHandler.appear":
					member.GuildAppear = IsTrue(body["appear"]);
					return Appearance(InGuild(member.Guild).Where(m => m != member && m.GuildAppear));
				case "guild.guildHandler.send":
				{
					if (member.Guild == 0)
					{
						return Code(FatalError);
					}
					JsonObject entry = Participant(member);
					entry.Remove("transform");
					entry["content"] = (string)body["content"];
					entry["at"] = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
					List<JsonObject> history = GuildHistory(member.Guild);
					history.Add(entry);
					if (history.Count > GuildHistoryLength)
					{
						history.RemoveAt(0);
					}
					Push(InGuild(member.Guild), "onGuildChat", new JsonObject { ["uid"] = member.Account.Id, ["content"] = (string)body["content"] });
					return Code(Ok);
				}
				case "guild.guildHandler.moveTo":
					Move(member, body);
					Push(InGuild(member.Guild).Where(m => m != member), "onGuildMoveTo", MoveTo(member));
					return Code(Ok);
			}
			Console.Error.WriteLine("GameServer chat: no route {0}", route);
			return Code(FatalError);
		}

		/// <summary>
		/// The session of the game's login names the account; its character in play is the one that
		/// shows. The channel asked for (the last one) if it has room, else the one recommended.
		/// </summary>
		private JsonObject Enter(Member member, JsonObject body)
		{
			ulong accountId;
			Account account;
			if (!_world.Sessions.TryGetValue((string)body["sessionId"] ?? string.Empty, out accountId) || !_world.Accounts.TryGetValue(accountId, out account))
			{
				return Code(SessionNotFound);
			}
			Avatar avatar = account.Avatars.Find(a => a.Id == account.CurrentAvatar);
			if (avatar == null)
			{
				return Code(AccountNotFound);
			}
			// One connection per account: an older one is dropped.
			foreach (Member old in _members.Where(m => m.Account == account).ToList())
			{
				Leave(old);
				old.Client.Close();
			}
			member.Account = account;
			member.Avatar = avatar;
			member.Appear = IsTrue(body["appear"]);
			member.Transform = ReadTransform(body["transform"] as JsonObject);
			_members.Add(member);
			int channel = body["rid"] == null ? 0 : (int)body["rid"];
			if (channel < 1 || channel > ChannelCount || InChannel(channel).Count() >= ChannelCapacity)
			{
				channel = Recommend();
			}
			return JoinChannel(member, channel);
		}

		private JsonObject JoinChannel(Member member, int channel)
		{
			if (member.Channel != 0)
			{
				Push(InChannel(member.Channel).Where(m => m != member), "onLeave", new JsonObject { ["uid"] = member.Account.Id });
			}
			member.Channel = channel;
			Push(InChannel(channel).Where(m => m != member), "onAdd", Participant(member));
			return new JsonObject
			{
				["code"] = Ok,
				["rid"] = channel,
				["users"] = new JsonArray(InChannel(channel).Select(m => (JsonNode)Participant(m)).ToArray()),
			};
		}

		/// <summary>
		/// The first channel with room.
		/// </summary>
		private int Recommend()
		{
			for (int channel = 1; channel <= ChannelCount; channel++)
			{
				if (InChannel(channel).Count() < ChannelCapacity)
				{
					return channel;
				}
			}
			return ChannelCount;
		}

		/// <summary>
		/// Only an account of that guild enters its channel; it gets the members there and the
		/// guild's last chat lines.
		/// </summary>
		private JsonObject EnterGuild(Member member, JsonObject body)
		{
			ulong guild;
			if (!ulong.TryParse((string)body["gid"], out guild) || guild == 0 || member.Account.GuildId != guild)
			{
				return Code(InvalidChannel);
			}
			LeaveGuild(member);
			member.Guild = guild;
			member.GuildAppear = IsTrue(body["appear"]);
			member.Transform = ReadTransform(body["transform"] as JsonObject);
			Push(InGuild(guild).Where(m => m != member), "onGuildAdd", Participant(member));
			return new JsonObject
			{
				["code"] = Ok,
				["gid"] = guild,
				["users"] = new JsonArray(InGuild(guild).Select(m => (JsonNode)Participant(m)).ToArray()),
				["chatHistory"] = new JsonArray(GuildHistory(guild).Select(e => e.DeepClone()).ToArray()),
			};
		}

		private void LeaveGuild(Member member)
		{
			if (member.Guild != 0)
			{
				Push(InGuild(member.Guild).Where(m => m != member), "onGuildLeave", new JsonObject { ["uid"] = member.Account.Id });
				member.Guild = 0;
			}
		}

		private void Leave(Member member)
		{
			if (!_members.Remove(member))
			{
				return;
			}
			LeaveGuild(member);
			Push(InChannel(member.Channel), "onLeave", new JsonObject { ["uid"] = member.Account.Id });
		}

		/// <summary>
		/// What one player sends another, by nickname (whisper) or by account (the answers and
		/// invitations), to wherever that player is connected.
		/// </summary>
		private void Broadcast(JsonObject body)
		{
			string cmd = (string)body["cmd"];
			string route;
			switch (cmd)
			{
				case "whisper": route = "onWhisper"; break;
				case "whisper_response": route = "onWhisperResponse"; break;
				case "invite": route = "onInvite"; break;
				case "reject": route = "onReject"; break;
				case "invite_dual": route = "onInviteDual"; break;
				case "reject_dual": route = "onRejectDual"; break;
				case "accept_dual": route = "onAcceptDual"; break;
				default: return;
			}
			JsonObject message = (JsonObject)body.DeepClone();
			message.Remove("cmd");
			IEnumerable<Member> to = cmd == "whisper"
				? _members.Where(m => m.Account.Nickname == (string)body["toNickname"])
				: _members.Where(m => m.Account.Id == (ulong)body["to"]);
			Push(to, route, message);
		}

		private IEnumerable<Member> InChannel(int channel)
		{
			return _members.Where(m => m.Channel == channel).ToList();
		}

		private IEnumerable<Member> InGuild(ulong guild)
		{
			return _members.Where(m => m.Guild == guild && guild != 0).ToList();
		}

		private List<JsonObject> GuildHistory(ulong guild)
		{
			List<JsonObject> history;
			if (!_guildHistory.TryGetValue(guild, out history))
			{
				_guildHistory[guild] = history = new List<JsonObject>();
			}
			return history;
		}

		private static void Push(IEnumerable<Member> members, string route, JsonObject body)
		{
			foreach (Member member in members.ToList())
			{
				member.Write(new JsonObject { ["type"] = "push", ["route"] = route, ["body"] = body.DeepClone() });
			}
		}

		private static JsonObject Code(int code)
		{
			return new JsonObject { ["code"] = code };
		}

		private static JsonObject Participant(Member m)
		{
			return new JsonObject
			{
				["uid"] = m.Account.Id,
				["username"] = m.Account.Nickname,
				["aid"] = m.Avatar.Id,
				["acode"] = m.Avatar.PlayerCode,
				["transform"] = Transform(m),
			};
		}

		private static JsonObject Appearance(IEnumerable<Member> members)
		{
			return new JsonObject
			{
				["code"] = Ok,
				["transforms"] = new JsonArray(members.Select(m => (JsonNode)new JsonObject { ["uid"] = m.Account.Id, ["transform"] = Transform(m) }).ToArray()),
			};
		}

		private static JsonObject Transform(Member m)
		{
			return new JsonObject { ["x"] = m.Transform[0], ["y"] = m.Transform[1], ["z"] = m.Transform[2], ["angle"] = (int)m.Transform[3] };
		}

		private static JsonObject MoveTo(Member m)
		{
			return new JsonObject { ["aid"] = m.Avatar.Id, ["x"] = m.Transform[0], ["y"] = m.Transform[1], ["z"] = m.Transform[2] };
		}

		private static void Move(Member member, JsonObject body)
		{
			member.Transform = ReadTransform(body);
		}

		private static float[] ReadTransform(JsonObject t)
		{
			if (t == null)
			{
				return new float[4];
			}
			return new[] { Number(t["x"]), Number(t["y"]), Number(t["z"]), Number(t["angle"]) };
		}

		private static float Number(JsonNode node)
		{
			return node == null ? 0f : (float)node.GetValue<double>();
		}

		private static bool IsTrue(JsonNode node)
		{
			if (node == null)
			{
				return false;
			}
			System.Text.Json.JsonValueKind kind = node.GetValueKind();
			return kind == System.Text.Json.JsonValueKind.True || kind == System.Text.Json.JsonValueKind.Number && node.GetValue<double>() != 0;
		}

		private sealed class Member
		{
			public TcpClient Client;
			public Stream Stream;
			public Account Account;
			public Avatar Avatar;
			public int Channel;
			public bool Appear;
			public ulong Guild;
			public bool GuildAppear;
			// x, y, z and the angle.
			public float[] Transform = new float[4];

			public void Write(JsonObject message)
			{
				byte[] line = Encoding.UTF8.GetBytes(message.ToJsonString() + "\n");
				try
				{
					Stream.Write(line, 0, line.Length);
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
