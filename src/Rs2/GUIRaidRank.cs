/*
 * Serializable groups of UI widgets for a raid ranking view: title and page labels plus a myInfo
 * row of rank sprite and label, rate, name and score.
 */
namespace Rs2
{
    using System;

    [Serializable]
    public class GUIRaidRank
    {
        public UILabel title;
        public UILabel page;

        public GUIRaidRankInfo myInfo;
    }
}

namespace Rs2
{
    using UnityEngine;
    using System;

    [Serializable]
    public class GUIRaidRankInfo
    {
        public UISprite rankSprite;
        public UILabel rankLabel;
        public UILabel rate;
        public UILabel name;
        public UILabel score;
    } 
} // namespace : Rs2
