/*
 * Adds effect value 0 to timeDownRate; the stats must be ExpeditionEffectStats, or the as cast
 * yields null.
 */
namespace Rs2.Detail
{
    internal class ExpeditionTimeScript : EffectScript
    {
        protected override void apply(EffectStats effectStats)
        {
            ExpeditionEffectStats expeditionEffectStats = effectStats as ExpeditionEffectStats;
            float value = getEffectValue(0);
            expeditionEffectStats.timeDownRate += value;
        }
    }
}
