/*
 * Shows a region's name; when the region is not opened, it enables the blocking widget and darkens
 * the button, and it always hides the new-region marker.
 */
using UnityEngine;

namespace Rs2 {
	public class ExpeditionRegionGridItem : MonoBehaviour {
		public GUIExpeditionRegion guiLinker;

		public void set(string name, bool isOpened) {
			guiLinker.regionName.text = name;
			guiLinker.block.enabled = !isOpened;
			guiLinker.button.color = ((!isOpened) ? Colors.dialogFxDark : Colors.normalColor);
			if (guiLinker.newRegion != null) {
				guiLinker.newRegion.SetActive(false);
			}
		}
	}
}
