// Stand-in for the game's servers: the routes of the stages (start, retire, clear, revive, hidden stages, the
// dialogs' rewards), answering with the JSON of the client's protocol classes (StageStartResult,
// StageClearResultEx, ...), computed from the request, the World and the scene, exp and npc tables: the
// server takes the entry fatigue, and on a clear of the stage it started it records the clear and grants
// the experience, gold and item itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	public static partial class Routes
	{
		static void RegisterBattle(Server server)
		{
			var (get, put, post, _) = Verbs(server);

			put("/game/accounts/{account}/avatars/{avatar}/stages/{scene}/start", c =>
			{
				Avatar avatar = c.Avatar;
				XElement scene = SceneRow(c["scene"]);
				StartStage(c.World, avatar, scene);
				return new { sceneCode = (uint)scene.Attribute("scene_code"), lastUseTimeUTC = DateTime.UtcNow, pet = new object[0] };
			});
			foreach (string retire in new[] { "retire", "retire_hidden" })
			{
				put("/game/accounts/{account}/avatars/{avatar}/stages/{scene}/" + retire, c =>
				{
					// The stage started (a hidden one stays open) ends with no reward.
					Avatar avatar = c.Avatar;
					if (avatar.PlayingScene != (uint)SceneRow(c["scene"]).Attribute("scene_code"))
					{
						throw new Refused(World.StageNotStarted);
					}
					avatar.PlayingScene = 0;
					return new { };
				});
			}
			put("/game/accounts/{account}/avatars/{avatar}/stages/{scene}/clear", c =>
			{
				Account account = c.Account;
				Avatar avatar = c.Avatar;
				XElement scene = SceneRow(c["scene"]);
				object reward = ClearStage(c, account, avatar, scene);
				// A mission stage's clear counts for the avatar's stage clear quests (the same target type as the achievement's), as the game counts it.
				World.QuestProgress(avatar, World.StageClearCount, 1);
				return new { reward = reward, supporter = new object[0] };
			});
			put("/game/accounts/{account}/avatars/{avatar}/stages/{scene}/start_hidden", c =>
			{
				// An open hidden stage of the avatar's, started as a stage.
				Avatar avatar = c.Avatar;
				XElement scene = SceneRow(c["scene"]);
				uint sceneCode = (uint)scene.Attribute("scene_code");
				if (!avatar.List("hidden_stages").OfType<HiddenStage>().Any(h => h.fromSceneCode == sceneCode && h.expireTimeUTC > DateTime.UtcNow))
				{
					throw new Refused(World.HiddenStageExpired);
				}
				StartStage(c.World, avatar, scene);
				return new { raidCode = 0, sceneCode = sceneCode, pet = new object[0] };
			});
			put("/game/accounts/{account}/avatars/{avatar}/stages/{scene}/clear_hidden", c =>
			{
				// The clear of the hidden stage started closes it.
				Avatar avatar = c.Avatar;
				XElement scene = SceneRow(c["scene"]);
				object reward = ClearStage(c, c.Account, avatar, scene);
				avatar.List("hidden_stages").RemoveAll(h => ((HiddenStage)h).fromSceneCode == (uint)scene.Attribute("scene_code"));
				return new { reward = reward, supporter = new object[0] };
			});
			put("/game/accounts/{account}/avatars/{avatar}/stages/{scene}/dialog/clear", c =>
			{
				// The reward of the scene's end dialog, once an avatar: the rows of its dialog_reward_group
				// in the dialog event reward table for any job or the avatar's.
				Avatar avatar = c.Avatar;
				XElement scene = SceneRow(c["scene"]);
				uint sceneCode = (uint)scene.Attribute("scene_code");
				if (avatar.List("dialog_rewards").Contains(sceneCode))
				{
					throw new Refused(World.AlreadyReceived);
				}
				int group = (int?)scene.Attribute("dialog_reward_group") ?? 0;
				int job = (int)((avatar.PlayerCode >> 16) & 0xFF);
				List<ItemRecord> rewards = GameData.Rows("dialog_event_reward_table")
					.Where(r => (int)r.Attribute("group") == group && ((int)r.Attribute("job_type") == 0 || (int)r.Attribute("job_type") == job))
					.Select(r => c.World.Grant(c.Account, (uint)r.Attribute("item_code"), (int)r.Attribute("item_count")))
					.ToList();
				avatar.List("dialog_rewards").Add(sceneCode);
				return new { sceneCode = sceneCode, rewards = rewards };
			});
			put("/game/accounts/{account}/stage_revive", c =>
			{
				// The revive's price (the property table's cost.revive.cash_n or subcash_n, the n-th
				// revive, the last price beyond them) in gems or the other currency.
				bool payCash = c.IntField("payCash") == 1;
				string key = payCash ? "cost.revive.cash_" : "cost.revive.subcash_";
				int count = Math.Max(c.IntField("revive_count"), 1);
				while (count > 1 && GameData.Property(key + count) == null)
				{
					count--;
				}
				c.World.Charge(c.Account, payCash ? Codes.PayCash : Codes.PaySubCash, uint.Parse(GameData.Property(key + count)));
				return new { result = 0, changedBalls = 0 };
			});
		}

		private static XElement SceneRow(string code)
		{
			// The client writes a code by its data code's name where its DataCode enum names it
			// (stage 1-2), else by its number.
			XElement scene = GameData.Row("scene_table", "scene_code", code == "SceneCode_1_2" ? "838926610" : code);
			if (scene == null)
			{
				throw new Refused(World.UnknownScene);
			}
			return scene;
		}

		/// <summary>
		/// Takes the scene's entry fatigue (its enter_point) and remembers the stage as the one being
		/// played.
		/// </summary>
		private static void StartStage(World world, Avatar avatar, XElement scene)
		{
			ushort cost = (ushort)((int?)scene.Attribute("enter_point") ?? 0);
			World.RechargeFatigue(avatar);
			if (avatar.Fatigue < cost)
			{
				throw new Refused(World.NotEnoughFatigue);
			}
			avatar.Fatigue -= cost;
			avatar.PlayingScene = (uint)scene.Attribute("scene_code");
		}

		/// <summary>
		/// The clear of the stage the avatar started: the scene's clear experience, its clear gold
		/// (a roll between its min and max) and the treasure boxes' gold the client counted (no more
		/// than the scene's boxes can hold), one of its attainable rewards at a level of its range;
		/// the clear and its rank (by the play time) are recorded.
		/// </summary>
		private static object ClearStage(Call c, Account account, Avatar avatar, XElement scene)
		{
			uint sceneCode = (uint)scene.Attribute("scene_code");
			if (avatar.PlayingScene != sceneCode)
			{
				throw new Refused(World.StageNotStarted);
			}
			avatar.PlayingScene = 0;
			World world = c.World;

			ulong stageExp = (ulong)((long?)scene.Attribute("clear_exp") ?? 0);
			int goldMin = (int?)scene.Attribute("clear_gold_min") ?? 0;
			int goldMax = (int?)scene.Attribute("clear_gold_max") ?? 0;
			int boxGoldMax = ((int?)scene.Attribute("treasure_box_max") ?? 0) * ((int?)scene.Attribute("treasure_box_gold_max") ?? 0);
			uint gold = (uint)(world.Dice.Next(goldMin, goldMax + 1) + Math.Min(Math.Max(c.IntField("boxGold"), 0), boxGoldMax));
			account.Gold += gold;

			avatar.Experience += stageExp;
			ushort newLevel = LevelOf(avatar.Experience);
			if (newLevel > avatar.Level)
			{
				// A level up fills the fatigue to the new level's maximum.
				World.RechargeFatigue(avatar);
				avatar.Fatigue = Math.Max(avatar.Fatigue, World.MaxFatigue(newLevel));
			}
			avatar.Level = newLevel;

			List<uint> rewards = new List<uint>();
			for (int i = 1; i <= 5; i++)
			{
				uint code = (uint?)scene.Attribute("attainable_reward_" + i) ?? 0;
				if (code != 0)
				{
					rewards.Add(code);
				}
			}
			object item = null;
			if (rewards.Count > 0)
			{
				string[] levels = ((string)scene.Attribute("attainable_reward_level") ?? "1/1").Split('/');
				ushort level = (ushort)world.Dice.Next(int.Parse(levels[0]), int.Parse(levels[levels.Length - 1]) + 1);
				ItemRecord given = world.Grant(account, rewards[world.Dice.Next(rewards.Count)], 1, level);
				item = new { uid = given.uid, itemCode = given.itemCode, itemCount = (uint)given.itemCount, level = given.level };
			}

			// A mission stage's clear is one of the world map's, and may open its region's hidden stage.
			HiddenStage hidden = null;
			if (((int?)scene.Attribute("stage_type") ?? 0) == 0)
			{
				byte rank = ClearRank(scene, c.IntField("playtime"));
				StageClear clear = avatar.List("stages").OfType<StageClear>().FirstOrDefault(s => s.sceneCode == sceneCode);
				if (clear == null)
				{
					avatar.List("stages").Add(new StageClear { sceneCode = sceneCode, clearRank = rank });
				}
				else
				{
					clear.clearRank = Math.Max(clear.clearRank, rank);
				}
				avatar.LastPlayScene = sceneCode;
				hidden = OpenHiddenStage(world, avatar, sceneCode);
			}

			return new
			{
				stage_exp = stageExp,
				combo_exp = 0UL,
				overkill_exp = 0UL,
				etc_exp = 0UL,
				add_exp = stageExp,
				total_exp = avatar.Experience,
				gold = gold,
				item = item,
				level = avatar.Level,
				isRecycled = false,
				originItemCode = 0,
				hiddenStage = hidden == null ? (byte)0 : hidden.hiddenType,
				hiddenStageExpireTimeUTC = hidden == null ? DateTime.MinValue : hidden.expireTimeUTC,
			};
		}

		/// <summary>
		/// With the World's chance, opens the hidden stage of the cleared stage's region (its scene
		/// among the region's hidden indices, 10 on, in the hidden stage table) for its time_limit
		/// seconds, when the avatar has none open.
		/// </summary>
		private static HiddenStage OpenHiddenStage(World world, Avatar avatar, uint sceneCode)
		{
			if (avatar.List("hidden_stages").OfType<HiddenStage>().Any(h => h.expireTimeUTC > DateTime.UtcNow))
			{
				return null;
			}
			avatar.List("hidden_stages").Clear();
			XElement row = GameData.Rows("hidden_stage_table").FirstOrDefault(r => ((uint)r.Attribute("scene_code") & ~0xFFu) == (sceneCode & ~0xFFu));
			if (row == null || world.Dice.NextDouble() >= world.HiddenStageChance)
			{
				return null;
			}
			uint hiddenScene = (uint)row.Attribute("scene_code");
			HiddenStage hidden = new HiddenStage
			{
				fromSceneCode = hiddenScene,
				hiddenType = (byte)((hiddenScene & 0xF) - 9),
				expireTimeUTC = DateTime.UtcNow.AddSeconds((int)row.Attribute("time_limit")),
			};
			avatar.List("hidden_stages").Add(hidden);
			return hidden;
		}

		/// <summary>
		/// The client's ClearRank (C = 1 .. SSS = 6) of a play time, by the scene's clear_time_rank_*
		/// limits.
		/// </summary>
		private static byte ClearRank(XElement scene, int playTime)
		{
			string[] ranks = { "sss", "ss", "s", "a", "b" };
			for (int i = 0; i < ranks.Length; i++)
			{
				if (playTime <= ((int?)scene.Attribute("clear_time_rank_" + ranks[i]) ?? 0))
				{
					return (byte)(6 - i);
				}
			}
			return 1;
		}

		/// <summary>
		/// The level of the exp table whose range holds the experience.
		/// </summary>
		internal static ushort LevelOf(ulong experience)
		{
			ushort level = 1;
			foreach (XElement row in GameData.Rows("exp_table"))
			{
				if (experience >= (ulong)((long?)row.Attribute("min_exp") ?? 0))
				{
					level = Math.Max(level, (ushort)(int)row.Attribute("level"));
				}
			}
			return level;
		}
	}

	/// <summary>
	/// A cleared stage of an avatar, with the field names of the client's ClearedStageInfo.
	/// </summary>
	public sealed class StageClear
	{
		public uint sceneCode;
		public byte clearRank;
	}
}
