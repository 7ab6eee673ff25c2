/*
 * Forwards a UI event to openRewardPopup, which must be assigned before the event fires.
 */
using UnityEngine;

namespace Rs2
{
    public class GuildTotalWarRewardBoxButton : MonoBehaviour
    {
        public System.Action openRewardPopup = null;

        public void gevOpenRewardPopup()
        {
            openRewardPopup();
        }
    }
}
