
/*
 * Fills a package's item icon with a caption and item info. Season bundles show only the localized
 * name. Consumables show the name followed by "x count", except boosts, which show the name alone.
 * Other code types get no description here, only setItemInfo.
 */
using UnityEngine;

namespace Rs2
{
    public class PackageItemIcon : MonoBehaviour
    {
        [SerializeField]
        private ItemIconManager itemIcon;

        public void update(PackageTemplate packageItem)
        {
            CodeType.Value codeType = DataCode.getCodeType(packageItem.packageItemCode);
            if (codeType == CodeType.Value.SeasonBundle)
            {
                this.itemIcon.setItemDesc(L10n.getDataCodeName(packageItem.packageItemCode));
            }
            else if (codeType == CodeType.Value.ConsumableItem)
            {
                string str;
                if (ConsumableItemCode.getType(packageItem.packageItemCode) == ConsumableItemType.Value.Boost)
                {
                    str = L10n.getDataCodeName(packageItem.packageItemCode);
                }
                else
                {
                    // N0 adds group separators and no decimals, so a count of 1000 shows as "Name
                    // x 1,000" under an English culture.
                    str = string.Format("{0} x {1:N0}", L10n.getDataCodeName(packageItem.packageItemCode), packageItem.packageItemCount);
                }
                this.itemIcon.setItemDesc(str);
            }
            this.itemIcon.setItemInfo(packageItem.packageItemCode);
        }
    }
}
