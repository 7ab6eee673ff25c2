/*
 * Fills one row of the damage meter with an icon, a ranked name and the entry's share of the total
 * damage, shown both as text and as slider fill.
 */
using UnityEngine;

namespace Rs2
{
    public class DamageMeterItem : MonoBehaviour
    {
        [SerializeField]
        private UITexture _iconTexture;

        [SerializeField]
        private UILabel _nameLabel;

        [SerializeField]
        private UILabel _totalDamageLabel;

        [SerializeField]
        private UISlider _ratioSlider;

        [SerializeField]
        private UISprite _ratioForegroundSprite;

        public void setDamageMeteInfo(DamageMeterInfo info, ulong totalDamage, int index)
        {
            // A null or empty icon name hides the texture instead of loading one.
            if (string.IsNullOrEmpty(info.iconName))
            {
                _iconTexture.enabled = false;
            }
            else
            {
                _iconTexture.enabled = true;
                _iconTexture.mainTexture = MonoSingleton<ResourceManager>.instance.loadCardIconTexture(info.iconName);
            }

            // index is zero-based, so index 0 is shown as "1. name".
            _nameLabel.text = string.Format("{0}. {1}", (index + 1).ToString(), info.name);

            // For 250 damage out of 1000 the ratio is 0.25, giving "(25%)" and a quarter-filled
            // slider; a totalDamage of 0 yields NaN or infinity rather than throwing.
            double ratio = (double)info.damage / (double)totalDamage;
            _totalDamageLabel.text = string.Format("{0} ({1:0.#}%)", L10n.toIntString(info.damage), ratio * 100);
            _ratioSlider.value = (float)ratio;
        }

        public void setSliderColor(Color color)
        {
            _ratioForegroundSprite.color = color;
        }
    }
}
