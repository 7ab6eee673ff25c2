/*
 * Holds references to labels, sprites and widgets for item-enhancement screens in plain
 * serializable classes with no behavior.
 */
using System;

namespace Rs2
{
    /// <summary>
    /// The attribute lets these holders be serialized as fields of an owning object.
    /// </summary>
    [Serializable]
    public class GUIEnhanceItemIcon
    {
        public UILabel itemName;
    }

    [Serializable]
    public class GUIEnhanceResult
    {
        public UIWidget widget;
        public UILabel message;
        public UILabel before;
        public UILabel after;
        public float displayTime;
    }

    [Serializable]
    public class GUIMaximumEnhancePopup
    {
        public UILabel maximumGoldCost;
        public UILabel maximumShardCost;
        public UISprite maximumShardIcon;
        public UILabel maximumResultLabel;
    }
}
