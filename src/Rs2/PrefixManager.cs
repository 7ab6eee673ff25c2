/*
 * Drives the panel for one selected prefix scroll. Awake fills the fixed labels and caches the
 * animation event handler from the effect animation's GameObject. init resets the slot to an empty
 * placeholder with a disabled attach button. updateData and updateCatalogData store a PrefixData
 * and repaint the slot, either as an owned prefix with buff text and attach/detach state, or as a
 * catalog entry. showAttachEffect and showDetachEffect play an effect clip and hand a callback to
 * the cached handler.
 */
using System;
using UnityEngine;

namespace Rs2
{
	public class PrefixManager : MonoBehaviour
	{
		public SelectedPrefixSlot selectedSlot;
		private PrefixData prefixData;
		private GuiAnimationEventHandler animationEventHandler;

		private void Awake()
		{
			// The detach cost is read from PropertyTable once here and is not refreshed by later
			// updates.
			selectedSlot.detachPriceLabel.text = PropertyTable.prefixDetachCost.ToString();
			selectedSlot.detachBtnLabel.text = L10n.getText("txt_prefix_detach");
			selectedSlot.attachBtnLabel.text = L10n.getText("txt_prefix_attach");
			// Cached so that both show*Effect methods can assign their callback to the handler on
			// the effect animation's object.
			this.animationEventHandler = selectedSlot.effectAnimation.gameObject.GetComponent<GuiAnimationEventHandler>();
		}

		public bool isEffectPlaying()
		{
			return selectedSlot.effectAnimation.isPlaying;
		}

		public void showAttachEffect(GuiAnimationEventHandler.dAnimationFunc func)
		{
			// A request made while a clip is running is dropped, so the callback already
			// registered for that clip is kept; callers can check isEffectPlaying first.
			if (selectedSlot.effectAnimation.isPlaying)
			{
				return;
			}
			selectedSlot.effectAnimation.Play("Prefix_EnchantAni_N");
			// Stores the callback on the handler, replacing whatever an earlier effect registered.
			this.animationEventHandler.animationEvent = func;
		}

		public void showDetachEffect(GuiAnimationEventHandler.dAnimationFunc func)
		{
			if (selectedSlot.effectAnimation.isPlaying)
			{
				return;
			}
			selectedSlot.effectAnimation.Play("Prefix_ExtractionAni_N");
			this.animationEventHandler.animationEvent = func;
		}

		public void updateData(PrefixData data)
		{
			// Both update methods overwrite the stored data; they differ only in how the slot is
			// repainted.
			this.prefixData = data;
			this.updateContents();
		}

		public void updateCatalogData(PrefixData data)
		{
			this.prefixData = data;
			this.updateCatalogContents();
		}

		public void init()
		{
			// Shows the empty scroll placeholder and clears the grade, name and option text.
			selectedSlot.prefixIcon.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas("etcitem");
			selectedSlot.prefixIcon.spriteName = "PrefixScrollEmpty";
			selectedSlot.prefixGrade.gameObject.SetActive(false);
			selectedSlot.prefixName.text = string.Empty;
			selectedSlot.prefixGradeLabel.text = string.Empty;
			selectedSlot.detachIcon.SetActive(false);
			selectedSlot.blessedIcon.gameObject.SetActive(false);
			selectedSlot.prefixOptionLabel.text = string.Empty;
			selectedSlot.attachBtnLabel.gameObject.SetActive(true);
			selectedSlot.attachBtnBg.normalSprite = this.selectedSlot.diableButtonSprite;
			// Disabling the collider blocks clicks on the button until updateContents enables it
			// again.
			selectedSlot.attachBtnBg.gameObject.GetComponent<BoxCollider>().enabled = false;
		}

		private void updateContents()
		{
			this.selectedSlot.prefixIcon.atlas = ContentHelper.Item.getAtlas(this.prefixData.prefixCode);
			this.selectedSlot.prefixIcon.spriteName = ContentHelper.Item.getIconName(this.prefixData.prefixCode);
			this.selectedSlot.prefixGrade.spriteName = ContentHelper.Item.getGradeSpriteName(this.prefixData.prefixCode);
			// A blessedType of 0 shows the plain buff text and hides the blessed icon. Any other
			// value shows the blessed description and a blessed icon tinted by prefix code.
			if (this.prefixData.blessedType == 0)
			{
				this.selectedSlot.prefixOptionLabel.text = this.prefixData.getBuffdesc(this.prefixData.prefixCode);
				this.selectedSlot.blessedIcon.gameObject.SetActive(false);
			}
			else
			{
				this.selectedSlot.prefixOptionLabel.text = this.prefixData.getBlessedBuffDesc(this.prefixData.prefixCode);
				this.selectedSlot.blessedIcon.gameObject.SetActive(true);
				this.selectedSlot.blessedIcon.color = PrefixCode.getBlessedScrollColor(this.prefixData.prefixCode);
			}
			this.selectedSlot.prefixName.text = this.prefixData.getNameWithLevel();
			this.selectedSlot.prefixGrade.gameObject.SetActive(true);
			this.selectedSlot.prefixGradeLabel.text = Colors.makeColorNGUIText(this.prefixData.getPrefixGradeName(), PrefixCode.getGradeColor(this.prefixData.prefixCode));
			// For an equipped prefix, the detach icon is shown, the attach label is hidden and the
			// button background swaps to the detach sprite. Otherwise the attach look is restored.
			if (this.prefixData.isEquipped)
			{
				this.selectedSlot.detachIcon.SetActive(true);
				this.selectedSlot.attachBtnLabel.gameObject.SetActive(false);
				this.selectedSlot.attachBtnBg.normalSprite = this.selectedSlot.detachButtonSprite;
			}
			else
			{
				this.selectedSlot.detachIcon.SetActive(false);
				this.selectedSlot.attachBtnLabel.gameObject.SetActive(true);
				this.selectedSlot.attachBtnBg.normalSprite = this.selectedSlot.attachButtonSprite;
			}
			// Turns back on the collider that init disabled.
			this.selectedSlot.attachBtnBg.gameObject.GetComponent<BoxCollider>().enabled = true;
		}

		/// <summary>
		/// Leaves the blessed icon, detach icon and button untouched, so they keep whatever the
		/// previous call set.
		/// </summary>
		private void updateCatalogContents()
		{
			this.selectedSlot.prefixIcon.atlas = ContentHelper.Item.getAtlas(this.prefixData.prefixCode);
			this.selectedSlot.prefixIcon.spriteName = ContentHelper.Item.getIconName(this.prefixData.prefixCode);
			this.selectedSlot.prefixOptionLabel.text = L10n.getDataCodeSubDesc(this.prefixData.prefixCode);
			// Strips the level suffix from the name, e.g. "Fire Lv3" becomes "Fire". Only " Lv1"
			// to " Lv4" are removed, and Replace removes every occurrence of each.
			string text = this.prefixData.getNameWithLevel().Replace(" Lv1", string.Empty);
			text = text.Replace(" Lv2", string.Empty);
			text = text.Replace(" Lv3", string.Empty);
			text = text.Replace(" Lv4", string.Empty);
			this.selectedSlot.prefixName.text = text;
			this.selectedSlot.prefixGrade.spriteName = ContentHelper.Item.getGradeSpriteName(this.prefixData.prefixCode);
			this.selectedSlot.prefixGrade.gameObject.SetActive(true);
			this.selectedSlot.prefixGradeLabel.text = Colors.makeColorNGUIText(this.prefixData.getPrefixGradeName(), PrefixCode.getGradeColor(this.prefixData.prefixCode));
		}
	}
}
