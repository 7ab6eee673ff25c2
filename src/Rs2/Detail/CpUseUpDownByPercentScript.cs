/*
 * Adds effect value 0 onto cpUseRate, so repeated applications sum rather than replace.
 */
namespace Rs2.Detail
{
    internal class CpUseUpDownByPercentScript : EffectScript
    {
        protected override void apply(EffectStats effectStats)
        {
            float value = getEffectValue(0);
            effectStats.cpUseRate += value;
        }
    }
}
