using System.Runtime.CompilerServices;

namespace Rs2
{
	// 하산에만 적용
	public class ExpeditionEffectStats : EffectStats
	{
		// 소요 시간 배율
		public float timeDownRate;

		// 이벤트 발생 확률 배율
		public float eventRate;

		// 하산 성공 확률 배율
		public float successRate;

		// 획득 단조석 배율
		public float getMasterPieceRate;

		// 보물상자 확률 배율
		public float getArtifactRate;

		// 레전드 단조석 확률 배율
		public float getLegendRate;

		// 완성도 추가 배율
		public float completeExpRate;

		// 골드 획득 배율
		public float getGoldRate;

		[MethodImpl (MethodImplOptions.NoInlining)]
		public override void copyFrom (EffectStats other)
		{
			base.copyFrom (other);
			// If other is not an ExpeditionEffectStats, stats is null and the next line throws
			// after the base fields have already been copied.
			var stats = other as ExpeditionEffectStats;
			timeDownRate = stats.timeDownRate;
			eventRate = stats.eventRate;
			successRate = stats.successRate;
			getMasterPieceRate = stats.getMasterPieceRate;
			getArtifactRate = stats.getArtifactRate;
			getLegendRate = stats.getLegendRate;
			completeExpRate = stats.completeExpRate;
			getGoldRate = stats.getGoldRate;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public override void reset()
		{
			// These multipliers are zeroed here because base.reset does not know about them. Both
			// base init overloads reach this method through reset.
			timeDownRate = 0f;
			eventRate = 0f;
			successRate = 0f;
			getMasterPieceRate = 0f;
			getArtifactRate = 0f;
			getLegendRate = 0f;
			completeExpRate = 0f;
			getGoldRate = 0f;
			base.reset();
		}
	}
}
