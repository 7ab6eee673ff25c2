/*
 * Groups three UILabel references so Unity can serialize them together.
 */
using UnityEngine;

namespace Rs2
{
    [System.Serializable]
    public class TotalwarGUI
    {

        public UILabel coin;
        public UILabel timer;
        public UILabel refreshButton;
    }
}
