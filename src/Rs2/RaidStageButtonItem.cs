/*
 * Drives one raid stage button: update fills the name, sprite, selection and level lock from a
 * raid template, and gevSelect raises raidButtonSelected with the raid code only when the avatar's
 * level reaches level_min.
 */
using System;
using UnityEngine;

namespace Rs2
{

	public class RaidStageButtonItem : MonoBehaviour
	{
		[SerializeField]
		private GUIRaidStageButtonItem guiLinker;

		private RaidTemplate _raidTemplate;

		/// <summary>
		/// Starting with an empty delegate lets the event be raised even when nothing has
		/// subscribed.
		/// </summary>
		public event Action<DataCode.Value> raidButtonSelected = delegate { };

		public void update(int index, RaidTemplate template, bool selected)
		{
			this._raidTemplate = template;
			if (this._raidTemplate == null)
			{
				return;
			}
			DataCode.Value raidCode = this._raidTemplate.raidCode;
			this.guiLinker.raidName.text = L10n.getDataCodeName(raidCode);
			this.guiLinker.raidSprite.spriteName = this._raidTemplate.button_sprite;
			this.guiLinker.toggle.value = selected;
			this.guiLinker.selectedImage.enabled = selected;
			// The lock overlay and the disabled toggle use the same level_min check; for example,
			// level 20 against level_min 30 shows the lock, disables the toggle and labels it
			// "Lv30".
			this.guiLinker.locked.SetActive(Singleton<Account>.instance.activeAvatar.currentLevel < this._raidTemplate.level_min);
			this.guiLinker.limitLevel.text = string.Format("Lv{0}", this._raidTemplate.level_min);
			this.guiLinker.toggle.enabled = (Singleton<Account>.instance.activeAvatar.currentLevel >= this._raidTemplate.level_min);
		}

		public void setToggle(bool value)
		{
			this.guiLinker.toggle.value = value;
			this.guiLinker.selectedImage.enabled = value;
		}

		public void gevSelect()
		{
			if (Singleton<Account>.instance.activeAvatar.currentLevel < this._raidTemplate.level_min)
			{
				return;
			}
			this.guiLinker.selectedImage.enabled = this.guiLinker.toggle.value;
			this.raidButtonSelected(this._raidTemplate.raidCode);
		}
	}
}
