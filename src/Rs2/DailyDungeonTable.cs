/*
 * Indexes daily dungeon rows by their code and also groups them by the type that
 * DailyDungeonCode.getType extracts from each code. Scene codes and daily dungeon codes are
 * translated in both directions by scanning every row, returning DataCode.Value.Invalid when
 * nothing matches.
 */
using System.Collections.Generic;
using Beebyte.Obfuscator;
using System.Runtime.CompilerServices;

namespace Rs2
{
	[SkipAttribute()]
	public class DailyDungeonTable : DataTableByDataCode<DailyDungeonTable, DailyDungeonTemplate>
	{
		public DailyDungeonTable(Schemas.daily_dungeon_table table)
			: base(table.daily_dungeon_template?.Length ?? 0)
		{
			// Created before the null check, so an empty table still has a group index for
			// getTemplateListByElementType to read.
			dailyDungeons = new MultiSortedDictionary<int, DailyDungeonTemplate>(Comparer<int>.Default);

			if (table.daily_dungeon_template == null)
				return;

			foreach (var entry in table.daily_dungeon_template)
			{
				var template = new DailyDungeonTemplate(entry);
				// add runs first, so a duplicate code throws before the row reaches the grouped
				// index.
				add(entry.daily_dungeon_code, template);
				// The group key is the numeric value of the type part of the code; rows sharing it
				// are kept together under that key.
				dailyDungeons.Add((int)DailyDungeonCode.getType(template.dailyDungeonCode), template);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<DailyDungeonTemplate> getTemplateListByElementType(int elementType)
		{
			return dailyDungeons[elementType];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DataCode.Value getDailyDungeonCode(DataCode.Value sceneCode)
		{
			// Linear scan over all rows; if several rows share a scene code, the first one met in
			// dictionary order wins.
			foreach(var dungeon in templates)
			{
				if (dungeon.sceneCode == sceneCode)
				{
					return dungeon.dailyDungeonCode;
				}
			}

			return DataCode.Value.Invalid;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DataCode.Value getSceneCode(DataCode.Value dailyDungeonCode)
		{
			foreach(var dungeon in templates)
			{
				if (dungeon.dailyDungeonCode == dailyDungeonCode)
				{
					return dungeon.sceneCode;
				}
			}

			return DataCode.Value.Invalid;
		}

		private MultiSortedDictionary<int, DailyDungeonTemplate> dailyDungeons;
	}
}
