/*
 * Item grade enum with a range check and localized names, where Normal, not Invalid, is the
 * default grade.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
    public static class ItemGrade
    {
        public enum Value
        {
            Invalid,
            Normal,
            Masterpiece,
            Artifact,
            Legend,
            Mythic,
            Boundary
        }

        public static Value defaultValue => Value.Normal;

		[MethodImpl(MethodImplOptions.NoInlining)]
        public static bool isValid(Value v)
        {
            // Invalid (0) is rejected, unlike a plain non-zero check, and Boundary and above are
            // rejected too.
            return Value.Normal <= v && v < Value.Boundary;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public static string getText(Value v)
        {
            switch (v)
            {
                case Value.Normal: return L10n.getText("txt_itemgrade_normal");
                case Value.Masterpiece: return L10n.getText("txt_itemgrade_masterpiece");
                case Value.Artifact: return L10n.getText("txt_itemgrade_artifact");
                case Value.Legend: return L10n.getText("txt_itemgrade_legend");
                case Value.Mythic: return L10n.getText("txt_itemgrade_mythic");
                // Invalid gets a localized label from the "txt_ui_total" key rather than an error
                // text.
                case Value.Invalid: return L10n.getText("txt_ui_total");
                // Boundary and out-of-range casts get the literal "invalid", which is not
                // localized.
                default: return "invalid";
            }
        }
    }
}
