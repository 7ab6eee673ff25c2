/*
 * Displays one expedition region as "Lv{level} {localized name}", shows a block overlay only while
 * the region is closed, and reports selection or help clicks to subscribers with the stored
 * template. set must run first so the callbacks carry a template. Selecting also turns this item's
 * focus marker on, but nothing here turns other items' focus off.
 */
using System;
using UnityEngine;

namespace Rs2 {
	public class ExpeditionRegionItem : MonoBehaviour {
		[Serializable]
		public struct GUIExpeditionRegion {
			public UILabel regionName;

			public GameObject block;

			public GameObject focus;
		}

		public delegate void CallbackDelegate(ExpeditionTemplate expeditionTemplate);

		public GUIExpeditionRegion guiLinker;

		private ExpeditionTemplate _expeditionTemplate;

		public event CallbackDelegate eventHelpClicked;

		public event CallbackDelegate eventSelected;

		public void set(ExpeditionTemplate expeditionTemplate, bool isOpened, bool select) {
			_expeditionTemplate = expeditionTemplate;
			guiLinker.regionName.text = string.Format("Lv{0} {1}", expeditionTemplate.entry.level, L10n.getDataCodeName(expeditionTemplate.expeditionCode));
			guiLinker.block.SetActive(!isOpened);
			setFocus(select);
		}

		/// <summary>
		/// The focus object is optional; without it, focus changes are ignored.
		/// </summary>
		public void setFocus(bool focus) {
			if (guiLinker.focus != null) {
				guiLinker.focus.SetActive(focus);
			}
		}

		public void gevSelected() {
			if (this.eventSelected != null) {
				this.eventSelected(_expeditionTemplate);
			}
			setFocus(focus: true);
		}

		public void gevHelpClicked() {
			if (this.eventHelpClicked != null) {
				this.eventHelpClicked(_expeditionTemplate);
			}
		}
	}
}
