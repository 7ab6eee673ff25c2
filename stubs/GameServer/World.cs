// Stand-in for the game's servers: the in-memory state (accounts, avatars, their lists and currencies)
// that every reply is computed from.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public sealed class World
	{
		// The client's RequestResultCode.shouldLogout: the session is unknown or has ended.
		public const int SessionEnded = 0x77;

		// Refusals are data codes of the client's Error code type (20) with an index.
		public static readonly int UnknownAccount = ErrorCode(1);
		public static readonly int UnknownAvatar = ErrorCode(2);
		public static readonly int EmptyName = ErrorCode(3);
		public static readonly int NameTaken = ErrorCode(4);
		public static readonly int NoFreeSlot = ErrorCode(5);
		public static readonly int EmptyToken = ErrorCode(7);

		// The refusals that the client knows by the codes of its property table
		// (code.error.alreadyReceivedAttendanceReward, code.error.thereisNoEventAttendance).
		public const int AlreadyReceived = 1002;
		public const int NoEvent = 1003;

		public readonly int Port;
		public readonly Dictionary<ulong, Account> Accounts = new Dictionary<ulong, Account>();
		public readonly Dictionary<string, ulong> Logins = new Dictionary<string, ulong>();
		public readonly Dictionary<string, ulong> Sessions = new Dictionary<string, ulong>();

		// The patch files: the current version and its bundles (none: the shipped data needs no download).
		public string PatchVersion = "1";
		public string BundleRelativePath = "AssetBundles/Android";
		public readonly List<object> Bundles = new List<object>();

		// The attendance event running (its group and dates), or null.
		public AttendanceEventInfo AttendanceEvent;

		// First day of the daily dungeons' weekly rotation.
		public DateTime DailyDungeonStartUTC = new DateTime(2017, 1, 2, 0, 0, 0, DateTimeKind.Utc);

		// Values a new account and a new avatar start with.
		public byte StartSlots = 1;
		public ushort StartFatigue = 100;

		private ulong _nextAccountId = 1;
		private ulong _nextAvatarId = 1;

		public World(int port)
		{
			Port = port;
		}

		public int ChatPort
		{
			get { return Port + 1; }
		}

		// Lists of the whole game (notices, events, limited contents, ...) by name.
		private readonly Dictionary<string, List<object>> _lists = new Dictionary<string, List<object>>();

		public List<object> List(string name)
		{
			List<object> list;
			if (!_lists.TryGetValue(name, out list))
			{
				_lists[name] = list = new List<object>();
			}
			return list;
		}

		public static int ErrorCode(int index)
		{
			return (20 << 24) | index;
		}

		/// <summary>
		/// The account of a platform user, made on its first login.
		/// </summary>
		public Account Login(string platformKey)
		{
			ulong id;
			if (!Logins.TryGetValue(platformKey, out id))
			{
				id = _nextAccountId++;
				Logins[platformKey] = id;
				Accounts[id] = new Account { Id = id, Slot = StartSlots };
			}
			return Accounts[id];
		}

		public string OpenSession(Account account)
		{
			string session = Guid.NewGuid().ToString("N");
			Sessions[session] = account.Id;
			return session;
		}

		public Account FindAccount(ulong id)
		{
			Account account;
			if (!Accounts.TryGetValue(id, out account))
			{
				throw new Refused(UnknownAccount);
			}
			return account;
		}

		public Avatar FindAvatar(ulong avatarId)
		{
			foreach (Account account in Accounts.Values)
			{
				Avatar avatar = account.Avatars.Find(a => a.Id == avatarId);
				if (avatar != null)
				{
					return avatar;
				}
			}
			throw new Refused(UnknownAvatar);
		}

		public bool IsNameTaken(Func<Account, bool> test)
		{
			foreach (Account account in Accounts.Values)
			{
				if (test(account))
				{
					return true;
				}
			}
			return false;
		}

		public Avatar CreateAvatar(Account account, string name, uint playerCode)
		{
			Avatar avatar = new Avatar
			{
				Id = _nextAvatarId++,
				AccountId = account.Id,
				Name = name,
				PlayerCode = playerCode,
				Fatigue = StartFatigue,
				FatigueUpdateTimeUTC = DateTime.UtcNow,
			};
			account.Avatars.Add(avatar);
			return avatar;
		}
	}

	public sealed class Account
	{
		public ulong Id;
		public string Nickname = string.Empty;
		public bool Withdrawn;
		public List<int> LinkedPlatforms = new List<int>();
		public uint Gold;
		public uint Cash;
		public uint SubCash;
		public byte Slot;
		public ulong CurrentAvatar;
		public long Tutorial;
		public string Settings;
		public int PushOption = 3;
		public string PushToken;
		public string AdId;
		public DateTime LastAttendanceUTC;
		public short AttendanceDay;
		public DateTime LastAttendanceEventUTC;
		public byte AttendanceEventDay;
		public uint RepresentSupporter;
		public int RepresentBattlePower;
		public readonly HashSet<int> EnquetesDone = new HashSet<int>();
		public readonly List<Avatar> Avatars = new List<Avatar>();

		// The account's lists (items, equipments, posts, supporters, ...) by the name of the reply field.
		private readonly Dictionary<string, List<object>> _lists = new Dictionary<string, List<object>>();

		public List<object> List(string name)
		{
			List<object> list;
			if (!_lists.TryGetValue(name, out list))
			{
				_lists[name] = list = new List<object>();
			}
			return list;
		}

		public Avatar FindAvatar(ulong avatarId)
		{
			Avatar avatar = Avatars.Find(a => a.Id == avatarId);
			if (avatar == null)
			{
				throw new Refused(World.UnknownAvatar);
			}
			return avatar;
		}
	}

	public sealed class AttendanceEventInfo
	{
		public short group;
		public DateTime startdateUTC;
		public DateTime enddateUTC;
	}

	public sealed class Avatar
	{
		public ulong Id;
		public ulong AccountId;
		public string Name;
		public uint PlayerCode;
		public ushort Level = 1;
		public ulong Experience;
		public ushort Fatigue;
		public DateTime FatigueUpdateTimeUTC;
		public uint LastPlayScene;
		public bool CompleteTutorial;
		public int BattlePower;

		// The avatar's lists (equipments, skills, cleared stages, quests, ...) by reply field name.
		private readonly Dictionary<string, List<object>> _lists = new Dictionary<string, List<object>>();

		public List<object> List(string name)
		{
			List<object> list;
			if (!_lists.TryGetValue(name, out list))
			{
				_lists[name] = list = new List<object>();
			}
			return list;
		}
	}
}
