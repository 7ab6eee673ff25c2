/*
 * Loads hidden stage rows keyed by hidden stage code, each giving a scene, a time limit and a
 * dialog ID. The scene-based lookups scan every template linearly and return the first match.
 */
namespace Rs2 {
    public class HiddenStageTemplate : BaseDataTemplate<Schemas.hidden_stage_t>
    {
        public HiddenStageTemplate(Schemas.hidden_stage_t entry) : base(entry)
        {
        }

		public BaseStats baseStats { get; private set; }

		public DataCode.Value hiddenStageCode{ get { return (DataCode.Value)entry.hidden_stage_code; } }
		public DataCode.Value sceneCode{ get { return (DataCode.Value)entry.scene_code; } }
		public uint timeLimit{ get { return entry.time_limit; } }
		public ushort dialogID{ get { return entry.dialog_id; } }
    }

	[Beebyte.Obfuscator.Skip]
    public class HiddenStageTable : DataTableByDataCode<HiddenStageTable, HiddenStageTemplate>
    {
        public HiddenStageTable(Schemas.hidden_stage_table table)
            : base(table.hidden_stage_template?.Length ?? 0)
        {
            if (table.hidden_stage_template == null)
                return;

            foreach (var entry in table.hidden_stage_template)
            {
                add(entry.hidden_stage_code, new HiddenStageTemplate(entry));
            }
        }

		public HiddenStageTemplate getTemplateBySceneCode(DataCode.Value sceneCode)
		{
			foreach (var iter in templates)
			{
				if (iter.sceneCode != sceneCode) continue;

				return iter;
			}

			return null;
		}

		public DataCode.Value getHiddenStageCode(DataCode.Value sceneCode, int index)
		{
			// Puts the scene's nation at bit 11, its region at bit 5 and the index in the low
			// bits, then adds the type's minimum code. Nation 2, region 3 and index 1 give the
			// minimum plus 4096 plus 96 plus 1. An index above 31 spills into the region bits.
			return (DataCode.Value)((int)DataCode.getMinDataCode(CodeType.Value.HiddenStage) + ((byte)SceneCode.getNation(sceneCode) << 11) +(SceneCode.getRegion(sceneCode) << 5) + index);
		}

		public int getDialogGroupID(DataCode.Value sceneCode)
		{
			foreach (var iter in templates)
			{
				if (iter.sceneCode != sceneCode) continue;

				return iter.dialogID;
			}
			
			// Zero is returned when no row has this scene code.
			return 0;
		}
    }
}
