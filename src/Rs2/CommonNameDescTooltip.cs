/*
 * Keeps one shared name-and-description tooltip under this singleton and places it beside a world
 * point before filling and showing it. Init loads the tooltip from a GUI resource, so showTooltip
 * relies on Init having run and the load having succeeded.
 */
using Rs2;
using UnityEngine;

namespace Rs2
{
    public class CommonNameDescTooltip : MonoSingleton<CommonNameDescTooltip>
    {
        public NameDescTooltipEx tooltip { get; private set; }

        public override void Init()
        {
            loadResource();
        }

        public void showTooltip(DataCode.Value code, int casterLevel, int skillLevel, Vector3 worldPos)
        {
            Transform transform = tooltip.moveRoot.transform;
            transform.position = worldPos;

            Vector3 pos = transform.localPosition;
            // The horizontal bounds are ±640 in the tooltip root's local space. If width is 200
            // and x is 600, then 600+100 exceeds 640, so x becomes 640-100-20=520. The right edge
            // keeps a 20-unit margin and the left edge keeps a 10-unit margin.
            const float halfExtents = 640f;
            if (halfExtents < (pos.x + (tooltip.width / 2f)))
            {
                pos.x = (halfExtents - (tooltip.width / 2f) - 20f);
            }
            else if (-halfExtents > (pos.x - (tooltip.width / 2f)))
            {
                pos.x = (-halfExtents + (tooltip.width / 2f) + 10f);
            }
            // Raising the tooltip by half its height plus 10 puts its lower edge just above the
            // requested point.
            pos.y += ((tooltip.height / 2f) + 10f);
            transform.localPosition = pos;

            tooltip.setData(code, casterLevel, skillLevel, false);

            tooltip.setActive(true);
        }

        private void loadResource()
        {
            // The load happens only once. If loadGui returns null, tooltip stays null and a later
            // Init tries again.
            if(this.tooltip == null)
            {
                GameObject go = MonoSingleton<ResourceManager>.instance.loadGui("CommonNameDescTooltip");
                if (go == null)
                    return;

                go.transform.parent = this.gameObject.transform;
                this.tooltip = go.GetComponentInChildren<NameDescTooltipEx>();
            }
        }
    }
}
