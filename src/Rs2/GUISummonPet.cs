/*
 * Serializable holder for a banner texture, a shard-amount label and pet item objects.
 */
using UnityEngine;

namespace Rs2
{
    [System.Serializable]
    public class GUISummonPet
    {
        public UITexture bannerImage = null;
        public UILabel rShardAmount = null;
        public GameObject[] petItems = null;
    }
}
