/*
 * Serializable holder for the equipment shop's toggle widgets, assignable in the Inspector.
 */
using UnityEngine;

namespace Rs2
{
    [System.Serializable]
    public class GUIEquipShop
    {
        public UIToggle[] toggle = null;
    }
}
