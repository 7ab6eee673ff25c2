/*
 * Serializable holder for the guild shop's coin, timer, refresh-button and title labels.
 */
using System;
using UnityEngine;

namespace Rs2
{
    [Serializable]
    public class GuildShopGUI
    {
        public UILabel coin;
        public UILabel timer;
        public UILabel refreshButton;
        public UILabel titlebar;
    }
}
