/*
 * Adds effect value 0 to addedTransformingTime, so several such effects sum.
 */
namespace Rs2.Detail
{
    internal class TransformingTimeUpByNScript : EffectScript
    {
        protected override void apply(EffectStats effectStats)
        {
            float value = getEffectValue(0);
            effectStats.addedTransformingTime += value;
        }
    }
}
