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
