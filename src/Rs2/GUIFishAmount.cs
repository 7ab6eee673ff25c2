/*
 * Serializable holder tying a fish code to its amount and name labels.
 */
using UnityEngine;


namespace Rs2
{
    /// <summary>
    /// 낚시 상점
    /// </summary>
    [System.Serializable]
    public class GUIFishAmount
    {
        public int fishcode;
        public UILabel amount;
        public UILabel name;
    }
}
