/*
 * Names the kinds of stage as byte values and groups them with static predicates, each testing a
 * value against a fixed set of members. Several predicates are composed: canSpawnSupporters calls
 * isDuals, and canSpawnPets returns canSpawnSupporters unchanged, so a change to isDuals also
 * changes supporter and pet spawning. isMultiPlayDual and isDuals both count the friendly
 * multiplayer value as a dual. The comments on the members below list which predicates return true
 * for each one.
 */
namespace Rs2
{
	public class StageType
	{
		/// <summary>
		/// Because the enum is backed by byte, any number from 0 to 255 can be stored, including
		/// ones with no named member such as 7. isValid accepts every number below Boundary, named
		/// or not.
		/// </summary>
		public enum Value : byte
		{
			/// <summary>
			/// Mission is accepted by isMission, canPlayContinuousBattle, canGainGold,
			/// canSpawnSupporters and canSpawnPets, canPlayDialogEvent, canPlayBossEncounter,
			/// shouldDisplaySignpost, shouldDisplayClearRank and canPlayWithFriendSupporter.
			/// </summary>
			Mission = 0,
			/// <summary>
			/// Raid is accepted by isRaids, canSpawnParty and shouldDisplayClearRank.
			/// </summary>
			Raid = 1,
			/// <summary>
			/// DailyDungeon is accepted by canPlayContinuousBattle, canSpawnSupporters and
			/// canSpawnPets, shouldDisplaySignpost and canPlayWithFriendSupporter.
			/// </summary>
			DailyDungeon = 2,
			/// <summary>
			/// Apart from isValid, every predicate here returns false for this value; isRaids
			/// covers only Raid and MultiPlayRaid.
			/// </summary>
			GuildRaid = 3,
			/// <summary>
			/// Dual is accepted by isDual and isDuals, and through isDuals by canSpawnSupporters
			/// and canSpawnPets.
			/// </summary>
			Dual = 4,
			/// <summary>
			/// Tower is accepted by isTower, canSpawnSupporters and canSpawnPets, and
			/// canPlayWithFriendSupporter.
			/// </summary>
			Tower = 5,
			/// <summary>
			/// TeamDeathmatch is accepted only by isTeamPlay.
			/// </summary>
			TeamDeathmatch = 10,
			/// <summary>
			/// Apart from isValid, every predicate returns false for WaveDefense.
			/// </summary>
			WaveDefense = 11,

			/// <summary>
			/// TotalWar is accepted by isTotalWar, isTotalWars and isTeamPlay.
			/// </summary>
			TotalWar = 15,
			/// <summary>
			/// GuildTotalWar is accepted by isGuildTotalWar, isTotalWars and isTeamPlay.
			/// </summary>
			GuildTotalWar = 16,

			/// <summary>
			/// ExpeditionBattle is accepted by canGainGold, canSpawnParty and
			/// shouldDisplayClearRank.
			/// </summary>
			ExpeditionBattle = 21,

			/// <summary>
			/// Tutorial is accepted by isTutorial, canSpawnSupporters and canSpawnPets,
			/// canPlayDialogEvent and canPlayBossEncounter.
			/// </summary>
			Tutorial = 25,

			/// <summary>
			/// MultiPlayDual is accepted by isMultiPlayDual, isMultiPlay and isDuals, and therefore
			/// also by canSpawnSupporters and canSpawnPets.
			/// </summary>
			MultiPlayDual = 41,
			/// <summary>
			/// MultiPlayRaid is accepted by isMultiPlayRaid, isMultiPlay, isRaids, canPartyChat and
			/// shouldDisplaySignpost; it is the only member for which canPartyChat is true.
			/// </summary>
			MultiPlayRaid = 42,
			/// <summary>
			/// MultiPlayFriendly is accepted by isFriendlyDual, isMultiPlayDual, isMultiPlay and
			/// isDuals, and through isDuals by canSpawnSupporters and canSpawnPets.
			/// </summary>
			MultiPlayFriendly = 43,

			/// <summary>
			/// EventDungeon is accepted by isEventDungeon, canSpawnParty and canPlayDialogEvent.
			/// </summary>
			EventDungeon = 61,

			/// <summary>
			/// JobExperience is accepted only by isJobPreview.
			/// </summary>
			JobExperience = 101,

			/// <summary>
			/// Lobby and GuildHall are valid, but every other predicate returns false for them.
			/// </summary>
			Lobby = 201,
			GuildHall = 211,

			/// <summary>
			/// Unknown lies below Boundary, so isValid returns true for it.
			/// </summary>
			Unknown = 251,
			/// <summary>
			/// Boundary is the exclusive upper limit for isValid: stored numbers 252 to 255 are
			/// invalid. The type &gt;= 0 test always holds for a byte-backed enum.
			/// </summary>
			Boundary = 252,
		}
		
		/// <summary>
		/// 유효한 스테이지 타입인가요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isValid(StageType.Value type) => type >= 0 && type < Value.Boundary;

		/// <summary>
		/// 튜토리얼 스테이지 타입인가요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isTutorial(StageType.Value type) => Value.Tutorial == type;

		/// <summary>
		/// 미션 스테이지 타입인가요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isMission(StageType.Value type) => Value.Mission == type;

		/// <summary>
		/// 전직시 문물 체험 스테이지 타입인가요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isJobPreview(StageType.Value type) => Value.JobExperience == type;

		/// <summary>
		/// 듀얼 스테이지 타입인가요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isDual(StageType.Value type) => type == Value.Dual;

		/// <summary>
		/// 친선 전투인가요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isFriendlyDual(StageType.Value type) => Value.MultiPlayFriendly == type;

		/// <summary>
		/// 정복인가요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isTower(StageType.Value type) => Value.Tower == type;

		/// <summary>
		/// 총력전인가요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isTotalWar(Value type) => type == Value.TotalWar;

		/// <summary>
		/// 길드 총력전인가요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isGuildTotalWar(StageType.Value type) => type == Value.GuildTotalWar;

		/// <summary>
		/// 멀티 듀얼인가요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isMultiPlayDual(StageType.Value type) => Value.MultiPlayDual == type || Value.MultiPlayFriendly == type;

		/// <summary>
		/// 멀티 레이드인가요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isMultiPlayRaid(StageType.Value type) => Value.MultiPlayRaid == type;

		/// <summary>
		/// 팀 플레이인가요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isTeamPlay(StageType.Value type) => type == Value.TeamDeathmatch || type == Value.TotalWar || type == Value.GuildTotalWar;

		/// <summary>
		/// 멀티 플레이인가요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isMultiPlay(StageType.Value type) => type == Value.MultiPlayDual || type == Value.MultiPlayRaid || type == Value.MultiPlayFriendly;

		/// <summary>
		/// 총력전 스테이지인가요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isTotalWars(StageType.Value type) => type == Value.TotalWar || type == Value.GuildTotalWar;

		/// <summary>
		/// 듀얼 스테이지인가요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isDuals(StageType.Value type) => type == Value.Dual || type == Value.MultiPlayDual || type == Value.MultiPlayFriendly;

		/// <summary>
		/// 레이드 스테이지인가요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isRaids(StageType.Value type) => type == Value.Raid || type == Value.MultiPlayRaid;

		/// <summary>
		/// 이벤트 던전인가요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isEventDungeon(StageType.Value type) => type == Value.EventDungeon;

		/// <summary>
		/// 파티챗이 가능한가요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool canPartyChat(StageType.Value type) => type == Value.MultiPlayRaid;

		/// <summary>
		/// 연전 진행이 가능한가요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool canPlayContinuousBattle(StageType.Value type) => StageType.Value.Mission == type || StageType.Value.DailyDungeon == type;

		/// <summary>
		/// 골드 획득이 가능한가요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool canGainGold(StageType.Value type) => Value.Mission == type || Value.ExpeditionBattle == type;

		/// <summary>
		/// 진형이 생성 가능한가요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool canSpawnParty(StageType.Value type) => type == Value.Raid || type == Value.ExpeditionBattle || type == Value.EventDungeon;
		
		/// <summary>
		/// 연출용 서포터가 생성 가능한가요? (player_supporter)
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool canSpawnSupporters(StageType.Value type) => Value.Mission == type || isDuals(type) || Value.Tower == type || Value.DailyDungeon == type || Value.Tutorial == type;

		/// <summary>
		/// 펫이 생성 가능한가요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool canSpawnPets(StageType.Value type) => canSpawnSupporters(type);

		/// <summary>
		/// 대화 이벤트 재생이 가능한가요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool canPlayDialogEvent(StageType.Value type) => type == Value.Mission || type == Value.Tutorial || type == Value.EventDungeon;

		/// <summary>
		/// 보스 조우 재생이 가능한가요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool canPlayBossEncounter(StageType.Value type) => StageType.Value.Mission == type || StageType.Value.Tutorial == type;

		/// <summary>
		/// 기원의 비석을 표시해야하나요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool shouldDisplaySignpost(StageType.Value type) => type == Value.Mission || type == Value.MultiPlayRaid || type == Value.DailyDungeon;

		/// <summary>
		/// 결과창의 클리어 등급을 표시해야하나요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool shouldDisplayClearRank(StageType.Value type) => StageType.Value.Mission == type || StageType.Value.Raid == type || StageType.Value.ExpeditionBattle == type;

		/// <summary>
		/// 친구 지원자를 출전시킬 수 있나요?
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool canPlayWithFriendSupporter(StageType.Value type) => type == Value.Mission || type == Value.DailyDungeon || type == Value.Tower;
	}
}
