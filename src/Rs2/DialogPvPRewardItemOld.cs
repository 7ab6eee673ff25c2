/*
 * Fills one PvP reward row in the old dialog: setData sets the grade sprite and localized grade
 * name from a PvPRewardTemplate, then passes each of its three item code and count pairs to
 * setRewardItem. That method writes into the serialized guiLinker arrays at the given slot index.
 */
using UnityEngine;
using ContentHelper;
using System;

namespace Rs2
{
	public class DialogPvPRewardItemOld : MonoBehaviour
	{
		[SerializeField]
		private GUIPvPRewardItem	guiLinker;		// GUI오브젝트 연결용 변수

		/// <summary>
		/// Slots 0 to 2 read itemCode_1 to itemCode_3, so each guiLinker array needs at least three
		/// entries.
		/// </summary>
		public void setData(PvPRewardTemplate template)
		{
			guiLinker.spriteGrade.spriteName = PvP.getGradeSpriteName(template.grade);
			guiLinker.grade.text = L10n.getDataCodeName(template.pvpRewardCode);
			
			// 제공 아이템
			setRewardItem(0, template.itemCode_1, template.itemCount_1);
			setRewardItem(1, template.itemCode_2, template.itemCount_2);
			setRewardItem(2, template.itemCode_3, template.itemCount_3);
		}

		private void setRewardItem(int rewardIndex, DataCode.Value itemCode, uint itemCount)
		{
			// An invalid code blanks the slot's icon, count and badge instead of leaving the
			// previous values.
			if(DataCode.isValid(itemCode))
			{
				// 아이템 아이콘
				if(null != guiLinker.sprRewardItem[rewardIndex])
				{
					guiLinker.sprRewardItem[rewardIndex].atlas		= Item.getAtlas(itemCode);
					guiLinker.sprRewardItem[rewardIndex].spriteName	= Item.getIconName(itemCode);
				}
				// 아이템 개수
				if(null != guiLinker.rewardAmount[rewardIndex])
				{
					guiLinker.rewardAmount[rewardIndex].text	= string.Format("x{0}", itemCount.toIntString());
				}
				// 등급 뱃지
				if(null != guiLinker.sprRewardGradeBG[rewardIndex])
				{
					guiLinker.sprRewardGradeBG[rewardIndex].spriteName = Item.getGradeSpriteName(itemCode);
				}
			}
			else
			{
				if(null != guiLinker.sprRewardItem[rewardIndex])
				{
                    guiLinker.sprRewardItem[rewardIndex].spriteName = string.Empty;
                }
				if(null != guiLinker.rewardAmount[rewardIndex])
				{
					guiLinker.rewardAmount[rewardIndex].text		= string.Empty;
				}
				if(null != guiLinker.sprRewardGradeBG[rewardIndex])
				{
					guiLinker.sprRewardGradeBG[rewardIndex].spriteName = string.Empty;
				}
            }
		}

		/// <summary>
		/// Set up in the Inspector; one array entry per reward slot.
		/// </summary>
		[Serializable]
		private struct GUIPvPRewardItem 
		{
			public UISprite	spriteGrade;
			public UILabel	grade;
			
			public UISprite[] sprRewardItem;
			public UISprite[] sprRewardGradeBG;
			public UILabel[]  rewardAmount;
		}
	}
}
