/*
 * Wraps a daily_dungeon_t row and exposes only two values, its daily dungeon code and its scene
 * code, each cast from the raw column to DataCode.Value. The constructor just hands the row to the
 * base class, with no parsing.
 */
using System;
using Schemas;										// Note: table datum definition.
using Stage2Level = System.UInt32;

namespace Rs2 {
	//----------------------------------------------------
	// class : DailyDungeonTemplate
	//----------------------------------------------------
	public class DailyDungeonTemplate : BaseDataTemplate<daily_dungeon_t> {
		public DailyDungeonTemplate(Schemas.daily_dungeon_t entry) : base(entry) { }

		//=======[ getters & setters ]=====================================================

		public DataCode.Value dailyDungeonCode { get { return (DataCode.Value)entry.daily_dungeon_code; } }
		public DataCode.Value sceneCode { get { return (DataCode.Value)entry.scene_code; } }
	}
	//. class DailyDungeonTemplate

}
