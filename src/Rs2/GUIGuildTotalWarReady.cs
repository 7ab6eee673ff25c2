/*
 * Switches the pre-battle ready display. ready(true) hides each listed object and ready(false)
 * shows them again. hideGameObjects separately hides the shared HUD top bar and gold widget.
 */
using UnityEngine;
using System;

namespace Rs2
{
    [Serializable]
    public class GUIGuildTotalWarReady
    {
        [SerializeField]
        private GameObject[]    gameObjectsToToggle = null;

		public void hideGameObjects()
		{
			HudWidgets	hudWidgets = HudController.instance.hudWidgets;
            
			hudWidgets.top.SetActive(false);
			hudWidgets.gold.SetActive(false);
		}
    
        public void ready(bool on)
        {
            int gameObjectsCount = gameObjectsToToggle.Length;
            
            for (int i = 0; i < gameObjectsCount; ++i)
                gameObjectsToToggle[i].SetActive(!on);
        }
    }
}
