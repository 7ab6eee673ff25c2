/*
 * Serializable holder for the summon shop's toggle widgets, assignable in the Inspector.
 */
using UnityEngine;

namespace Rs2
{
    [System.Serializable]
    public class GUISummonShop
    {
        public UIToggle[] toggle = null;
    }
}
