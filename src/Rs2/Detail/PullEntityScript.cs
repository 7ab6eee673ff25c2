/*
 * Sets pullSpeed and pullSpace from effect values 0 and 1, replacing earlier values rather than
 * summing.
 */
namespace Rs2.Detail
{
    internal class PullEntityScript : EffectScript
    {
        protected override void apply(EffectStats effectStats)
        {
            effectStats.pullSpeed = getEffectValue(0);
            effectStats.pullSpace = getEffectValue(1);
        }
    }
}
