/*
 * Packs a stage's nation, region, difficulty and index into one scene data code and unpacks them:
 * nation in bits 16-23, region in bits 8-15, difficulty in bits 4-7 and index in bits 0-3, added
 * onto the scene code type's minimum value. Each getter first checks the code type through
 * DataCode.getCodeType and returns a fallback for other types, and the classifying predicates are
 * built on these getters. Indices from MAX_DISPLAY_STAGE_INDEX upward mark hidden stages, which
 * makeSceneCodeHidden produces and isHiddenStage recognizes. Only hasNextStage reads the scene
 * table, scanning every template in it.
 */
using System.Collections.Generic;

namespace Rs2
{
	public static class SceneCode
	{
		/// <summary>
		/// Non-scene codes give StageNation.Invalid, and isTutorial and isEventDungeon compare
		/// against this result directly.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static StageNation getNation(DataCode.Value value) => (DataCode.getCodeType(value) != CodeType.Value.Scene) ? StageNation.Invalid : (StageNation)(((0x00FF_0000 & (int)value) >> 16));

		/// <summary>
		/// For example, a scene code whose low 16 bits are 0x0215 has region 0x02, difficulty 1 and
		/// index 5.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static byte getRegion(DataCode.Value value) => (DataCode.getCodeType(value) != CodeType.Value.Scene) ? (byte)0 : (byte)((0x0000_FF00 & (int)value) >> 8);

		/// <summary>
		/// The field is 4 bits wide, so only 0-15 can be read back, which is why makeSceneCode
		/// rejects 16 and above.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static StageDifficulty getDifficulty(DataCode.Value value) => (DataCode.getCodeType(value) != CodeType.Value.Scene) ? StageDifficulty.Unknown : (StageDifficulty)(((0x0000_00F0 & (int)value) >> 4));

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static byte getIndex(DataCode.Value value) => (DataCode.getCodeType(value) != CodeType.Value.Scene) ? (byte)0 : (byte)(0x0000_000F & (int)value);

		/// <summary>
		/// 국가, 지역, 스테이지, 난이도를 파라미터로 받아 스테이지 코드를 생성한다.
		/// 스테이지 index와 난이도는 0부터 15까지만 허용하고 int 기본형으로 형변환하여 연산
		/// region 기본 값은 1, index 기본 값은 1, difficulity 기본 값은 Normal
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static DataCode.Value makeSceneCode(StageNation nation, byte region = 1, byte index = 1, StageDifficulty difficulty = StageDifficulty.Normal)
		{
			DataCode.Value code = DataCode.Value.Invalid;

			// Difficulty and index each have a 4-bit field, and 16 or more would spill into the
			// region bits, so such input gives Invalid; nation and region are bytes and fit their
			// 8-bit fields by type.
			if ((byte)difficulty >= 0x10 || index >= 0x10)
			{
				return code;
			}

			// For example, nation 3, region 2, index 5 and difficulty byte 1 add 0x030000, 0x0200,
			// 5 and 0x10, giving the scene minimum plus 0x030215.
			code = DataCode.getMinDataCode(CodeType.Value.Scene);
			code = code + ((byte)nation) * 0x0001_0000;
			code = code + region * 0x0000_0100;
			code = code + index;
			code = code + ((byte)difficulty) * 0x0000_0010;

			return code;
		}

		/// <summary> 히든스테이지 표기 인덱스(historic 용) </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static DataCode.Value makeSceneCodeHidden(DataCode.Value sceneCode, int hiddenIndex)
		{
			// A hiddenIndex of 0 would land on index 9 inside the displayed range, so it gives
			// Invalid, as does a zero code.
			if (sceneCode == 0 || hiddenIndex == 0)
				return DataCode.Value.Invalid;

			// hiddenIndex 1 maps to index 10 and hiddenIndex 6 to index 15; hiddenIndex 7 gives
			// 16, which makeSceneCode rejects as Invalid. The source code's own index and
			// difficulty are dropped, and the difficulty becomes Normal.
			return makeSceneCode(getNation(sceneCode), getRegion(sceneCode), (byte) (MAX_DISPLAY_STAGE_INDEX + hiddenIndex - 1), StageDifficulty.Normal);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isValid(DataCode.Value value)
		{
			// A well-formed code still fails unless nation and region are 1-200, difficulty is 1-3
			// and index is 1-15, so index 0 never passes.
			if (DataCode.getCodeType(value) != CodeType.Value.Scene)
			{
				return false;
			}

			var nation = (byte)getNation(value);
			if (nation < 1 || nation > 200)
			{
				return false;
			}

			var region = getRegion(value);
			if (region < 1 || region > 200)
			{
				return false;
			}

			var difficulty = (byte)getDifficulty(value);
			if (difficulty < 1 || difficulty > 3)
			{
				return false;
			}

			var stageIndex = getIndex(value);
			return stageIndex >= 1 && stageIndex <= 15;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isTutorial(DataCode.Value value) => getNation(value) == StageNation.Tutorial;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isScenarioMission(DataCode.Value value)
		{
			// Regular story stages are nations below 99 with an index below
			// MAX_DISPLAY_STAGE_INDEX, which leaves out hidden indices 10-15.
			var nation = (byte)getNation(value);
			return nation < 99 && getIndex(value) < MAX_DISPLAY_STAGE_INDEX;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isHiddenStage(DataCode.Value value)
		{
			// This is the counterpart of isScenarioMission for nations 1-8: indices 10 and up, the
			// range that makeSceneCodeHidden writes.
			var nation = (byte)getNation(value);
			return nation >= 1 && nation <= 8 && getIndex(value) >= MAX_DISPLAY_STAGE_INDEX;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isDailyDungeon(DataCode.Value value)
		{
			// Daily dungeons occupy nations 190 through 196, both ends included.
			var nation = getNation(value);
			return (byte)nation >= 190 && (byte)nation <= 196;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isEventDungeon(DataCode.Value value) => getNation(value) == StageNation.EventDungeon;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isPrevScenario(DataCode.Value currentStage, DataCode.Value targetStage)
		{
			// Nation is compared first, then region, then index, each only when the earlier fields
			// are equal; difficulty is ignored. The result is true only when currentStage comes
			// strictly before targetStage: nation 2, region 5, index 3 against nation 2, region 5,
			// index 4 gives true, and identical positions give false.
			StageNation currentStageNation = getNation(currentStage);
			StageNation targetStageNation = getNation(targetStage);
			if ((byte)currentStageNation < (byte)targetStageNation)
			{
				return true;
			}

			if (currentStageNation != targetStageNation)
			{
				return false;
			}

			byte currentStageRegion = getRegion(currentStage);
			byte targetStageRegion = getRegion(targetStage);
			if (currentStageRegion < targetStageRegion)
			{
				return true;
			}

			if (currentStageRegion != targetStageRegion)
			{
				return false;
			}

			byte currentStageIndex = getIndex(currentStage);
			byte targetStageIndex = getIndex(targetStage);
			return currentStageIndex < targetStageIndex;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool hasNextStage(DataCode.Value currentStage)
		{
			// Finds the highest index among all templates of the same nation, across every region
			// and difficulty, and reports a next stage unless the current index equals that
			// maximum. With template indices 1 to 8, index 8 gives false and index 5 gives true.
			StageNation currentStageNation = getNation(currentStage);
			// If no template shares the nation this stays 0, so a current index of 0 then gives
			// false and any other index gives true.
			byte lastStageIndex = 0;
			IEnumerable<SceneTemplate> list = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.templates;
			foreach (SceneTemplate template in list)
			{
				DataCode.Value targetStage = template.sceneCode;
				if (getNation(targetStage) != currentStageNation)
				{
					continue;
				}

				byte targetStageIndex = getIndex(targetStage);
				// Using <= instead of < only rewrites an equal maximum and leaves the result
				// unchanged.
				if (lastStageIndex <= targetStageIndex)
				{
					lastStageIndex = targetStageIndex;
				}
			}

			byte currentStageIndex = getIndex(currentStage);
			return currentStageIndex != lastStageIndex;
		}

		/// <summary>
		/// Splits stage indices into displayed ones (0-9) and hidden ones (10-15), the split that
		/// makeSceneCodeHidden, isScenarioMission and isHiddenStage all depend on.
		/// </summary>
		const byte MAX_DISPLAY_STAGE_INDEX = 10;
	}
}
