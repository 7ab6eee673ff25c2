/*
 * Shows a guild total war target's damage as a localized integer string, and stops the base
 * portrait from updating HP by returning false from shouldUpdateHp.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rs2
{
    [System.Serializable]
    public class GuildTotalWarTargetPortrait : TargetPortrait
    {
        [SerializeField] private UILabel damageLabel;

        public void updateDamage(ulong damage)
        {
            damageLabel.text = L10n.toIntString(damage);
        }

        protected override bool shouldUpdateHp()
        {
            return false;
        }
    }
}
