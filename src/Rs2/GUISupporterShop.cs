/*
 * Serializable holder for shop item objects and a banner texture.
 */
using UnityEngine;

namespace Rs2
{
    [System.Serializable]
    public class GUISupporterShop
    {
        public GameObject[] shopItemList = null;
        public UITexture bannerImage = null;
    }
}
