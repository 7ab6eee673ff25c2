// Stand-in for the game's servers: the routes of the other battle modes (daily and event dungeons, towers, tutorial, expedition, total war, guild total war, wave defense), answering with the JSON of the
// client's protocol classes, computed from the request and the World.
using System;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	public static partial class Routes
	{
		static void RegisterModes(Server server)
		{
			var (get, put, post, delete) = Verbs(server);

			// The daily dungeons: only the dungeon of today's element opens; it is played as its
			// scene (entry fatigue, then the scene's clear reward).
			put("/game/accounts/{account}/avatars/{avatar}/daily_dungeon/{code}/start", c =>
			{
				XElement scene = SceneRow((string)DailyDungeonRow(c).Attribute("scene_code"));
				StartStage(c.World, c.Avatar, scene);
				return new { sceneCode = (uint)scene.Attribute("scene_code"), lastUseTimeUTC = DateTime.UtcNow, pet = new object[0] };
			});
			put("/game/accounts/{account}/avatars/{avatar}/daily_dungeon/{code}/clear", c =>
			{
				XElement scene = SceneRow((string)DailyDungeonRow(c).Attribute("scene_code"));
				return ClearModeStage(c, scene);
			});

			// The towers: keys (free ones recharging on the server clock, then charged ones), the
			// avatar's cleared floors, a floor started with a key, cleared (the next floor opens and
			// the floor's reward is given) or retired, and a tower's floors reset once a term.
			get("/game/accounts/{account}/towers/key", c => TowerKey(c.Account));
			get("/game/accounts/{account}/avatars/{avatar}/towers/floor", c => TowerFloors(c.Avatar));
			put("/game/accounts/{account}/avatars/{avatar}/towers/{code}/start", c =>
			{
				Account account = c.Account;
				Avatar avatar = c.Avatar;
				XElement row = TowerRow(c["code"]);
				uint code = (uint)row.Attribute("tower_code");
				int floor = (int)(code & 0xFF);
				int cleared = avatar.TowerFloors.TryGetValue(TowerId(code), out cleared) ? cleared : 0;
				if (avatar.Level < ((int?)row.Attribute("level_limit") ?? 0))
				{
					throw new Refused(World.LevelTooLow);
				}
				if (floor > cleared + 1)
				{
					throw new Refused(World.FloorLocked);
				}
				if (floor <= cleared)
				{
					throw new Refused(World.FloorCleared);
				}
				if (account.TowerKeyCount() > 0)
				{
					account.TowerKeys--;
				}
				else
				{
					World.Spend(account, World.TowerKeyItem, 1, World.NoTowerKey);
				}
				avatar.PlayingTower = code;
				return new { keyInfo = TowerKey(account), lastUseTimeUTC = DateTime.UtcNow, pet = new object[0] };
			});
			put("/game/accounts/{account}/avatars/{avatar}/towers/{code}/clear", c =>
			{
				Avatar avatar = c.Avatar;
				XElement row = PlayingTowerRow(c);
				uint code = (uint)row.Attribute("tower_code");
				avatar.TowerFloors[TowerId(code)] = (int)(code & 0xFF);
				int min = (int?)row.Attribute("reward_value_min") ?? 0;
				c.World.Grant(c.Account, (uint)row.Attribute("reward_code"), c.World.Dice.Next(min, Math.Max(min, (int?)row.Attribute("reward_value_max") ?? 0) + 1));
				return new { towerCode = (int)code, sceneCode = (int)(uint)row.Attribute("scene_code") };
			});
			put("/game/accounts/{account}/avatars/{avatar}/towers/{code}/retire", c =>
			{
				PlayingTowerRow(c);
				return new { result = 1, changedBalls = 0 };
			});
			post("/game/accounts/{account}/towers/reset", c =>
			{
				Avatar avatar = c.Account.FindAvatar(c.Account.CurrentAvatar);
				int tower = c.IntField("tower_no");
				int cleared;
				if (!avatar.TowerFloors.TryGetValue(tower, out cleared) || cleared <= 1)
				{
					throw new Refused(World.NothingToReset);
				}
				if (DateTime.UtcNow < avatar.TowerResetUTC.AddSeconds(World.PropertyNumber("time.floor.reset.term.sec")))
				{
					throw new Refused(World.TowerResetTooSoon);
				}
				avatar.TowerFloors[tower] = 0;
				avatar.TowerResetUTC = DateTime.UtcNow;
				return new { result = 1, changedBalls = 0 };
			});
		}

		private static int TowerId(uint code)
		{
			return (int)((code & 0xFFFF00) >> 10);
		}

		private static XElement TowerRow(string code)
		{
			XElement row = GameData.Row("tower_table", "tower_code", code);
			if (row == null)
			{
				throw new Refused(World.UnknownTower);
			}
			return row;
		}

		/// <summary>
		/// The tower floor of {code}, which the avatar must be playing; it is played no more.
		/// </summary>
		private static XElement PlayingTowerRow(Call c)
		{
			Avatar avatar = c.Avatar;
			XElement row = TowerRow(c["code"]);
			if (avatar.PlayingTower != (uint)row.Attribute("tower_code"))
			{
				throw new Refused(World.TowerNotStarted);
			}
			avatar.PlayingTower = 0;
			return row;
		}

		private static object TowerKey(Account account)
		{
			return new
			{
				redKey = account.TowerKeyCount(),
				maxRedKey = World.MaxTowerKeys,
				blueKey = account.ChargedTowerKeys,
				redKeyUpdateTimeUTC = account.TowerKeysUTC,
			};
		}

		private static object TowerFloors(Avatar avatar)
		{
			Func<int, byte> floor = id => (byte)(avatar.TowerFloors.TryGetValue(id, out int f) ? f : 0);
			return new
			{
				towerFloor1 = floor(1),
				towerFloor2 = floor(2),
				towerFloor3 = floor(3),
				towerFloor4 = floor(4),
				towerFloor5 = floor(5),
				reset_tower_timeUTC = avatar.TowerResetUTC,
			};
		}

		/// <summary>
		/// The daily dungeon table's row of {code}, which must be today's element.
		/// </summary>
		private static XElement DailyDungeonRow(Call c)
		{
			XElement row = GameData.Row("daily_dungeon_table", "daily_dungeon_code", c["code"]);
			if (row == null)
			{
				throw new Refused(World.UnknownDungeon);
			}
			if ((int)((uint)row.Attribute("daily_dungeon_code") >> 8 & 0xFFFF) != c.World.DailyDungeonElement(DateTime.UtcNow))
			{
				throw new Refused(World.NotTodaysDungeon);
			}
			return row;
		}

		/// <summary>
		/// The clear of a mode's scene that the avatar started: the scene's reward (ClearStage), with
		/// neither the world map's clears nor the avatar's last played stage changed by it.
		/// </summary>
		private static object ClearModeStage(Call c, XElement scene)
		{
			Avatar avatar = c.Avatar;
			uint lastScene = avatar.LastPlayScene;
			int cleared = avatar.List("stages").Count;
			object reward = ClearStage(c, c.Account, avatar, scene);
			avatar.LastPlayScene = lastScene;
			avatar.List("stages").RemoveRange(cleared, avatar.List("stages").Count - cleared);
			return reward;
		}
	}
}
