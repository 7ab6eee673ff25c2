/*
 * Wraps one sales popup row and adds a public index range that callers set.
 */
using UnityEngine;

namespace Rs2
{
    public class SalesPopupTemplate : BaseDataTemplate<Schemas.sales_popup_t>
    {
        public int minRange;
        public int maxRange;

        // Constructors
        public SalesPopupTemplate(Schemas.sales_popup_t entry) : base(entry) { }

        // Inspectors
        public DataCode.Value shopItemCode { get { return (DataCode.Value)entry.shop_item_code; } }
        /// <summary>
        /// The range is half-open. With minRange 10 and maxRange 20, indexes 10 and 19 match but 20
        /// does not. When both are left at the default 0, nothing matches.
        /// </summary>
        public bool isInRange(int index)
        {
            return (index >= minRange && index < maxRange);
        }
        public int displayWeight { get { return (int)entry.display_weight; } }
        public string bgImageName { get { return entry.bg_image_name; } }
    }
}
