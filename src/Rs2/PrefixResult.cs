/*
 * Shows the result popup after a prefix promotion. updateData stores the PrefixData, replays the
 * scale and brightness tweens with a sound, then fills the icon, buff text, name and reroll price.
 * Three delegate fields let the owner handle close, confirm and reroll. The gev methods and the
 * depth object's close event forward to those fields.
 */
using UnityEngine;

namespace Rs2
{
	public class PrefixResult : MonoBehaviour
	{
		public delegate void dPrefixResultFunc();

		public PrefixResultSlot resultSlot;
		public PrefixResult.dPrefixResultFunc closePrefixResult;
		public PrefixResult.dPrefixResultFunc confirmPromotedPrefix;
		public PrefixResult.dPrefixResultFunc rerollPrefix;
		private PrefixData prefixData;

		private void Awake()
		{
			resultSlot.rerollLabel.text = L10n.getText("txt_prefix_reroll");

			GUIDepthObject depthObject = base.gameObject.GetComponent<GUIDepthObject>();
			// Closing through the depth object takes the same path as the close button.
			depthObject.closeEvent = () => this.gevClosePrefixResult();
		}

		private void popupEffect()
		{
			// Resetting before PlayForward makes the tweens start from the beginning each time the
			// popup is reused.
			resultSlot.scaleFX.ResetToBeginning();
			resultSlot.brightFX.ResetToBeginning();
			resultSlot.scaleFX.PlayForward();
			resultSlot.brightFX.PlayForward();
			// Any copy of this sound still playing is stopped first, so each result starts it
			// again.
			MonoSingleton<AudioManager>.instance.stopEffectSound("UI_Level up_Battle_001");
			MonoSingleton<AudioManager>.instance.playEffectSound("UI_Level up_Battle_001");
		}

		public void updateData(PrefixData data)
		{
			this.prefixData = data;
			this.popupEffect();
			this.updateContents();
		}

		private void updateContents()
		{
			this.resultSlot.prefixIcon.atlas = ContentHelper.Item.getAtlas(this.prefixData.prefixCode);
			this.resultSlot.prefixIcon.spriteName = ContentHelper.Item.getIconName(this.prefixData.prefixCode);
			this.resultSlot.prefixGrade.spriteName = ContentHelper.Item.getGradeSpriteName(this.prefixData.prefixCode);
			// The tint is always set, but the icon is only visible when blessedType is nonzero.
			this.resultSlot.blessedIcon.color = PrefixCode.getBlessedScrollColor(this.prefixData.prefixCode);
			if (this.prefixData.blessedType == 0)
			{
				this.resultSlot.prefixOption.text = this.prefixData.getBuffdesc(this.prefixData.prefixCode);
				this.resultSlot.blessedIcon.gameObject.SetActive(false);
			}
			else
			{
				this.resultSlot.prefixOption.text = this.prefixData.getBlessedBuffDesc(this.prefixData.prefixCode);
				this.resultSlot.blessedIcon.gameObject.SetActive(true);
			}
			this.resultSlot.prefixName.text = this.prefixData.getNameWithLevel();
			this.resultSlot.menuLabel.text = L10n.getText("txt_prefix_promote_succeed");
			this.resultSlot.confirmBtn.SetActive(true);
			this.resultSlot.confirmBtn_center.SetActive(false);
			// The price key is built from the grade, e.g. grade 2 reads "cost.prefix_reroll_2".
			uint rerollPrice = PropertyTable.getUint32("cost.prefix_reroll_" + this.prefixData.grade);
			this.resultSlot.rerollPriceLabel.text = rerollPrice.ToString();
			this.resultSlot.rerollBtn.SetActive(true);
		}

		public void gevClosePrefixResult()
		{
			// These forwarders invoke the delegates without a null check, so the owner must assign
			// them before any button or close event fires.
			this.closePrefixResult();
		}

		public void gevConfirmPromotedPrefix()
		{
			this.confirmPromotedPrefix();
		}

		public void gvalraLixllPrefix()
		{
			this.rerollPrefix();
		}
	}
}
