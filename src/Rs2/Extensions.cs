using System;
using System.Collections.Generic;

using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// Extension forms of the helpers in L10n, Unity, TimeManager, DateTimeUtil, Colors, ItemGrade and
    /// EquipType, so a value can be passed as `value.helper()`.
    /// </summary>
    public static class Extensions
    {
        public static string toIntString<T>(this T number)
        {
            return L10n.toIntString(number);
        }

        /// <summary>
        /// A number written as text, e.g. "12000" becomes "12,000". Text that is no number stays as it is.
        /// </summary>
        public static string toIntString(this string number)
        {
            long value;
            if (long.TryParse(number, out value))
            {
                return L10n.toIntString(value);
            }
            return number;
        }

        public static string getUpperArrowNumber<T>(this T number)
        {
            return L10n.getUpperArrowNumber(number);
        }

        public static void setHierarchyCapacity(this Transform t, int capacity)
        {
            Unity.setHierarchyCapacity(t, capacity);
        }

        public static GameObject instantiate(this GameObject go, Transform parent)
        {
            return Unity.instantiate(go, parent);
        }

        public static DateTime toServerLocalTime(this DateTime time)
        {
            return TimeManager.toServerLocalTime(time);
        }

        public static bool isExpired(this DateTime time)
        {
            return DateTimeUtil.isExpired(time);
        }

        public static void SafeInvoke(this Action action)
        {
            if (action != null)
            {
                action();
            }
        }

        public static string makeColorNGUIText(this string text, Color color)
        {
            return Colors.makeColorNGUIText(text, color);
        }

        public static string getText(this ItemGrade.Value grade)
        {
            return ItemGrade.getText(grade);
        }

        public static Color getGradeColor(this ItemGrade.Value grade)
        {
            return Colors.getGradeColor(grade);
        }

        public static string getString(this EquipType.Value equipType)
        {
            return EquipType.getString(equipType);
        }

        /// <summary>
        /// Lets foreach walk an enumerator handed out by a getter, e.g. Account.supporters; the
        /// walk runs over the live collection.
        /// </summary>
        public static List<T>.Enumerator GetEnumerator<T>(this List<T>.Enumerator enumerator)
        {
            return enumerator;
        }

        public static Dictionary<TKey, TValue>.Enumerator GetEnumerator<TKey, TValue>(this Dictionary<TKey, TValue>.Enumerator enumerator)
        {
            return enumerator;
        }
    }
}
