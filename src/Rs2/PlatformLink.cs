/*
 * Toggles a link row between an unlinked label with an enabled button and a linked label.
 */
using System;

namespace Rs2
{
	[Serializable]
	internal class PlatformLink
	{
		public UIButton button;
		public UILabel label;
		public UILabel linkedLabel;
		
		public void update(bool isLinked)
		{
			label.gameObject.SetActive(!isLinked);
			linkedLabel.gameObject.SetActive(isLinked);
			button.isEnabled = !isLinked;
		}
	}
}
