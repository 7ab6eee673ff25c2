/*
 * Overwrites aoeAggroThreat with template effect value 0, truncated toward zero.
 */
namespace Rs2.Detail
{
    internal class AOEAggroScript : EffectScript
    {
        protected override void apply(EffectStats effectStats)
        {
            effectStats.aoeAggroThreat = (int)scriptTemplate.getEffectValue(0);
        }
    }
}
