/*
 * Shows a PvP reward popup for either a league reward or a rank reward. setData stores the result
 * and calls updateContents, which passes it to the league part (grade name and icon) and to the
 * reward list, then calls setRank to show or hide the rank label. The reward list has a fixed set
 * of item slots: each update hides them all, then fills slots for positive amounts and drops any
 * beyond the slot count. gevConfirm closes the popup by destroying its game object.
 */
using Rs2;
using Rs2.Protocol;
using System;
using UnityEngine;

namespace Rs2
{
	public class PvPRewardPopup : MonoBehaviour
	{
		/// <summary>
		/// Both overloads set the grade name and icon from the result's league; rankTitle is filled
		/// only by setRank.
		/// </summary>
		[Serializable]
		private struct GUIPvPRewardLeague
		{
			public UISprite leagueIcon;

			public UILabel leagueTitle;

			public UILabel rankTitle;

			public void updateContents(PvPReward result)
			{
				this.leagueTitle.text = ContentHelper.PvP.getGradeName((int)result.league);
				this.leagueIcon.spriteName = ContentHelper.PvP.getGradeSpriteName((int)result.league);
			}

			public void updateContents(PvPRankReward result)
			{
				this.leagueTitle.text = ContentHelper.PvP.getGradeName((int)result.league);
				this.leagueIcon.spriteName = ContentHelper.PvP.getGradeSpriteName((int)result.league);
			}
		}

		[Serializable]
		private struct GUIPvPRewardItem
		{
			public GameObject root;

			public UISprite itemIcon;

			public UISprite itemBG;

			public UILabel itemAmount;

			/// <summary>
			/// Maps a currency type to its item code, and any type other than Gold, Cash or SubCash
			/// stays Invalid. The uint amount is cast to int for display.
			/// </summary>
			public void updateContents(ConsumableItemType.Value rewardType, uint amount)
			{
				DataCode.Value mcode = DataCode.Value.Invalid;
				if (rewardType == ConsumableItemType.Value.Gold)
				{
					mcode = PropertyTable.goldCode;
				}
				else if (rewardType == ConsumableItemType.Value.Cash)
				{
					mcode = PropertyTable.cashCode;
				}
				else if (rewardType == ConsumableItemType.Value.SubCash)
				{
					mcode = PropertyTable.subCashCode;
				}
				this.updateContents(mcode, (int)amount);
			}

			public void updateContents(DataCode.Value itemCode, int amount)
			{
				// A zero or negative amount leaves the slot untouched, which after resetContents
				// means hidden.
				if (0 >= amount)
				{
					return;
				}
				this.root.SetActive(true);
				Schemas.consumable_item_t consumableItemEntry = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(itemCode).entry;
				this.itemIcon.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas(consumableItemEntry.atlas_name);
				this.itemIcon.spriteName = consumableItemEntry.icon_name;
				this.itemBG.spriteName = ContentHelper.Item.getGradeSpriteName(itemCode);
				string text;
				text = string.Format("{0} x{1}", ContentHelper.Item.getItemName(itemCode), L10n.toIntString<int>(amount));
				this.itemAmount.text = text;
			}
		}

		[Serializable]
		private struct GUIPvPRewardItemInfo
		{
			public UIGrid grid;

			public UIScrollView scroll;

			public PvPRewardPopup.GUIPvPRewardItem[] rewardItems;

			public void resetContents()
			{
				int length = this.rewardItems.Length;
				for (int i = 0; i < length; i++)
				{
					this.rewardItems[i].root.SetActive(false);
				}
			}

			/// <summary>
			/// Currencies fill slots in the order cash, subCash, gold, and index advances only for
			/// positive amounts, so slots stay packed: with cash 0, subCash 5 and gold 100, subCash
			/// takes slot 0 and gold slot 1.
			/// </summary>
			public void updateContents(PvPReward result)
			{
				this.resetContents();
				int index = 0;
				if (result.cash > 0u)
				{
					this.setItem(index++, ConsumableItemType.Value.Cash, result.cash);
				}
				if (result.subCash > 0u)
				{
					this.setItem(index++, ConsumableItemType.Value.SubCash, result.subCash);
				}
				if (result.gold > 0u)
				{
					this.setItem(index++, ConsumableItemType.Value.Gold, result.gold);
				}
				// The grid is laid out again after slots are shown or hidden; the scroll view is
				// optional and is reset only if linked.
				this.grid.Reposition();
				if (this.scroll != null)
				{
					this.scroll.ResetPosition();
				}
			}

			public void updateContents(PvPRankReward result)
			{
				this.resetContents();
				// Each list item keeps its own index, so a non-positive count leaves a hidden slot
				// at that position instead of moving later items forward.
				for (int i = 0; i < result.itemList.Count; i++)
				{
					ItemBase itemBase = result.itemList[i];
					this.setItem(i, (DataCode.Value)((int)itemBase.itemCode), itemBase.itemCount);
				}
			}

			private void setItem(int index, ConsumableItemType.Value itemType, uint amount)
			{
				if (0u >= amount)
				{
					return;
				}
				if (this.rewardItems.Length > index)
				{
					// The struct copy refers to the same UI components as the array element, so
					// updating it changes the visible slot. Indices past the last slot are
					// dropped.
					PvPRewardPopup.GUIPvPRewardItem gUIPvPRewardItem = this.rewardItems[index];
					gUIPvPRewardItem.updateContents(itemType, amount);
				}
			}

			private void setItem(int index, DataCode.Value itemCode, int amount)
			{
				if (0 >= amount)
				{
					return;
				}
				if (this.rewardItems.Length > index)
				{
					PvPRewardPopup.GUIPvPRewardItem gUIPvPRewardItem = this.rewardItems[index];
					gUIPvPRewardItem.updateContents(itemCode, amount);
				}
			}
		}

		[Serializable]
		private struct GUIPvPRewardPopup
		{
			public PvPRewardPopup.GUIPvPRewardLeague leagueInfo;

			public PvPRewardPopup.GUIPvPRewardItemInfo rewardInfo;
		}

		[SerializeField]
		private PvPRewardPopup.GUIPvPRewardPopup guiLinker;

		private PvPReward _rewards;

		private PvPRankReward _rankRewards;

		public void setData(PvPReward result)
		{
			this._rewards = result;
			this._rankRewards = null;
			this.updateContents(this._rewards);
		}

		public void setData(PvPRankReward result)
		{
			this._rankRewards = result;
			this.updateContents(this._rankRewards);
		}

		public void updateContents(PvPReward result)
		{
			this.guiLinker.leagueInfo.updateContents(result);
			this.guiLinker.rewardInfo.updateContents(result);
			// setRank reads the stored _rankRewards, not the argument, so a direct updateContents
			// call shows the rank that setData last stored.
			this.setRank();
		}

		public void updateContents(PvPRankReward result)
		{
			this.guiLinker.leagueInfo.updateContents(result);
			this.guiLinker.rewardInfo.updateContents(result);
			this.setRank();
		}

		private void setRank()
		{
			if (this.guiLinker.leagueInfo.rankTitle == null)
			{
				return;
			}
			UILabel rankTitle = this.guiLinker.leagueInfo.rankTitle;
			// The label is hidden whenever the game's PvP limited-contents version is below
			// PropertyTable.limitContentPvPNewVersion.
			if ((long)PropertyTable.limitContentPvPNewVersion > MonoSingleton<GameManager>.instance.getLimitedContentsVersion(LimitedContentsType.PvP))
			{
				rankTitle.enabled = false;
				return;
			}
			// A popup filled from a PvPReward has no rank reward, so the label is hidden.
			if (this._rankRewards == null)
			{
				rankTitle.enabled = false;
				return;
			}
			rankTitle.text = string.Format(L10n.getText("txt_ui_pvp_rank_ordinal"), this._rankRewards.leagueRank);
			rankTitle.enabled = true;
		}

		public void gevConfirm()
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
