using System.Runtime.CompilerServices;

namespace Rs2
{
	// 헤처스 결과에만 적용
	public class StageResultEffectStats : EffectStats
	{
		// 단조석 획득 확률 배율
		public float getMasterPieceRate;
		// 보물상자 획득 확률 배율
		public float getArtifactRate;
		// 훈련 승리시 레전드 획득 확률
		public float getLegendRate;
		// 완성도 추가 배율
		public float completeExpRate;
		// 골드 획득량 배율
		public float getGoldRate;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void copyFrom(EffectStats other)
		{
			base.copyFrom (other);
			// If other is not a StageResultEffectStats, stats is null and the next line throws
			// after the base fields have already been copied.
			var stats = other as StageResultEffectStats;
			getMasterPieceRate = stats.getMasterPieceRate;
			getArtifactRate = stats.getArtifactRate;
			completeExpRate = stats.completeExpRate;
			getLegendRate = stats.getLegendRate;
			getGoldRate = stats.getGoldRate;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void reset()
		{
			// Own fields are zeroed before base.reset, which the base init methods call through
			// this override.
			getMasterPieceRate = 0f;
			getArtifactRate = 0f;
			completeExpRate = 0f;
			getLegendRate = 0f;
			getGoldRate = 0f;
			base.reset();
		}
	}
}
