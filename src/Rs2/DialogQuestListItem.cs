/*
 * Fills one row of a quest list, showing either a quest or a season bundle, using protocol data
 * and the matching table template. Each setItem overload stores its info and calls an update
 * routine. That routine shows the matching sub-panel, clears the highlight, and fills the emblem,
 * progress, reward and state widgets through the private setters. Which info field is non-null
 * decides the branch taken by selectItem and gevQuestItemPressed. The bundle overload nulls
 * questInfo so that bundle rows route correctly. Pressing the row raises questItemPressed or
 * bundleItemPressed with the row's code.
 */
using UnityEngine;
using System;
using Rs2.Protocol;

namespace Rs2
{
	public class DialogQuestListItem : MonoBehaviour
	{
		/// <summary>
		/// Handlers receive the pressed row's code and an enable flag, which gevQuestItemPressed
		/// sets to the opposite of the current highlight, so pressing a highlighted row asks for it
		/// to be turned off.
		/// </summary>
		public delegate void ItemPressedDelegate(DataCode.Value questCode, bool enable);
		/// <summary>
		/// questItemPressed is raised for quest rows and bundleItemPressed for bundle rows; the row
		/// kind comes from whether questInfo is set.
		/// </summary>
		public event ItemPressedDelegate questItemPressed;
		public event ItemPressedDelegate bundleItemPressed;
		/// <summary>
		/// The gui linker.
		/// </summary>
		[SerializeField] private GUIQuestListItem guiLinker;
		
		/// <summary>
		/// The info.
		/// </summary>
		private QuestInfo questInfo;
		/// <summary>
		/// Set by the bundle overload of setItem; while questInfo is null, selectItem and
		/// gevQuestItemPressed read their code from this field.
		/// </summary>
		private Rs2.Protocol.SeasonBundleInfo seasonBundleInfo;
		/// <summary>
		/// Updates the contents.
		/// </summary>
		private void updateContents()
		{
			// A null info returns before any widget is written, leaving the row as it was.
			if (questInfo == null)
			{
				return;
			}

			// Shows the quest panel, hides the bundle panel and clears the highlight; selectItem
			// turns the highlight back on.
			guiLinker.questObject.SetActive(true);
			guiLinker.bundelObject.SetActive(false);
			DataCode.Value questCode = questInfo.questCode;
			QuestTemplate template = BaseDataTable<QuestTable, QuestTemplate, DataCode.Value>.instance.getTemplate(questCode);
			
			guiLinker.questTitle.text = L10n.getDataCodeName(questCode);
			guiLinker.selectedEffect.enabled = false;
			
			setEmblem();
			// The target comes from the quest template and the current count from the live quest
			// info.
			setProgressBar(template.target_value, questInfo.currentCount);
			setRewardItems(template);
			setButtonState();
			setQuestStateLabel();
		}
		/// <summary>
		/// Updates the contents.
		/// </summary>
		private bool updateBundleContents()
		{
			// Returns false without writing any widget when no bundle info is set; setItem hands
			// this result back to its caller.
			if (seasonBundleInfo == null)
			{
				return false;
			}
			else
			{
			guiLinker.questObject.SetActive(false);
			guiLinker.bundelObject.SetActive(true);
			DataCode.Value questCode = seasonBundleInfo.bundleCode;
			SeasonBundleTemplate template = BaseDataTable<SeasonbundleTable, SeasonBundleTemplate, DataCode.Value>.instance.getTemplate(questCode);
			
			guiLinker.bundelTitleLabel.text = L10n.getDataCodeName(seasonBundleInfo.bundleCode);
			guiLinker.selectedEffect.enabled = false;
			
			// Bundle rows write their emblem into the same qusetEmblem sprite that quest rows use.
			setBundelEmblem(template);
			setBundelProgressBar();
			setBundleRewardItems(template);
			setBundleState();
			}
			return true;
		}
	
		/// <summary>
		/// Sets the emblem.
		/// </summary>
		private void setEmblem()
		{
			// The three job quest types share one sprite; an unlisted type leaves the sprite name
			// unchanged.
			switch (questInfo.questType)
			{
				case (byte)QuestType.TownQuest:
					guiLinker.qusetEmblem.spriteName = "Q_Society";
					break;
				case (byte)QuestType.EventQuest:
					guiLinker.qusetEmblem.spriteName = "Q_Event";
					break;
				case (byte)QuestType.JobQuest1:
					guiLinker.qusetEmblem.spriteName = "Q_JobChange";
					break;
				case (byte)QuestType.JobQuest2:
					guiLinker.qusetEmblem.spriteName = "Q_JobChange";
					break;
				case (byte)QuestType.JobQuest3:
					guiLinker.qusetEmblem.spriteName = "Q_JobChange";
					break;
				case (byte)QuestType.ChallengeQuest:
					guiLinker.qusetEmblem.spriteName = "Q_Challenge";
					break;
				default:
					break;
			}
        }

		private void setBundelEmblem(SeasonBundleTemplate template)
		{
			guiLinker.qusetEmblem.spriteName = template.bundleEmblem;
        }
		/// <summary>
		/// Sets the progress bar.
		/// </summary>
		/// <param name="targetValue">Target value.</param>
		/// <param name="currValue">Curr value.</param>
		private void setProgressBar(float targetValue, float currValue)
		{
			// When targetValue is zero, neither the bar nor the label is written.
			float progressValue = 0f;
			
			if (targetValue != 0)
			{
				// The ratio uses the unclamped count, so 12 of 10 gives 1.2, while the label uses
				// the count clamped to the target and reads 10 / 10.
				progressValue = currValue / targetValue;
				
				if (currValue > targetValue)
					currValue = targetValue;
			
				guiLinker.progressBar.value = progressValue;
				guiLinker.progressLabel.text = string.Format("{0} / {1}",L10n.toIntString (currValue), L10n.toIntString (targetValue));
			}

        }
		/// <summary>
		/// Sets the progress bar.
		/// </summary>
		private void setBundelProgressBar()
		{
			DateTime start = seasonBundleInfo.startTime;
			DateTime end = seasonBundleInfo.endTime;

			// An end of DateTime.MinValue marks a bundle with no end time, which gets a full bar
			// and an indefinite remaining-time label.
			if(end != DateTime.MinValue)
			{
				TimeSpan baseSpan = end - start;
				TimeSpan checkSpan = end - TimeManager.serverTime;

				// The bar shows the share of the window still left. With a start at day 0, an end
				// at day 10 and a server time of day 7, it is 3 / 10 = 0.3, shrinking toward zero
				// as the end nears.
				float progressValue = ((float)checkSpan.Ticks / (float)baseSpan.Ticks);

				guiLinker.bundelProgress.value = progressValue;
				// Shows the days, hours and minutes components of the remaining span, each through
				// its own localized template.
				guiLinker.bundelProgressLabel.text = string.Format("{0} : {1} {2} {3}", L10n.getText("txt_ui_remain_time")
					, string.Format(L10n.getText("txt_ui_timetype_day"),checkSpan.Days)
					, string.Format(L10n.getText("txt_ui_timetype_hour"),checkSpan.Hours)
					, string.Format(L10n.getText("txt_ui_timetype_min"),checkSpan.Minutes));
			}
			else
			{
				guiLinker.bundelProgress.value = 1;
				guiLinker.bundelProgressLabel.text = string.Format("{0} : {1}", L10n.getText("txt_ui_remain_time")
					, L10n.getText("txt_ui_Indefinite")); 						
			}
			
		}
		/// <summary>
		/// Sets the state of the bundle.
		/// </summary>
		private void setBundleState()
		{
			// Cleared bundles are dimmed, and their reward icon and completion object are hidden;
			// uncleared bundles leave these objects untouched.
			if (seasonBundleInfo.isCleared)
			{
				guiLinker.bundleDim.SetActive(true);
				guiLinker.bundelRewardImage.gameObject.SetActive(false);
				guiLinker.bundleComplate.SetActive(false);
			}
		}
		/// <summary>
		/// Sets the state of the quest.
		/// </summary>
		private void setQuestStateLabel()
		{
			QuestState state = questInfo.questState;
			
			// Each state turns on its own marker and Accepted turns on none; markers are only ever
			// activated here, never deactivated.
			if (state == QuestState.Default)
				guiLinker.newQuest.SetActive(true);
			else if (state == QuestState.HasReward)
				guiLinker.completeLabel.SetActive(true);
			else if (state == QuestState.Cleared)
			{
				// Cleared quests are dimmed and their reward icons hidden.
				guiLinker.clearQuestDim.SetActive(true);
				
				for (int i = 0; i < guiLinker.rewardLabels.Length; i++)
					guiLinker.rewardSprites[i].gameObject.SetActive(false);
			}
		}
		/// <summary>
		/// Sets the state of the complete.
		/// </summary>
		/// <param name="targetValue">Target value.</param>
		/// <param name="currValue">Curr value.</param>
		private void setCompleteLabel(float targetValue, float currValue)
		{
			GameObject completeLabel = guiLinker.completeLabel;
			
			// Shown only when the label object exists and the current count has reached the
			// target.
			if (completeLabel != null && targetValue <= currValue)
				completeLabel.SetActive(true);
		}
		
		/// <summary>
		/// Sets the reward items.
		/// </summary>
		/// <param name="template">Template.</param>
		private void setRewardItems(QuestTemplate template)
		{
			// The first reward slot is always filled from the template. Amounts use
			// culture-dependent thousands grouping, so 1500 becomes x1,500 under an English
			// culture.
			DataCode.Value itemCode1 = (DataCode.Value)template.rewardItem_1;
			guiLinker.rewardSprites[0].atlas = ContentHelper.Item.getAtlas(itemCode1);
			guiLinker.rewardSprites[0].spriteName = ContentHelper.Item.getIconName(itemCode1);
			guiLinker.rewardLabels[0].text = string.Format("x{0:N0}", template.rewardAmount_1);
			
			// A zero second item code means there is no second reward, so slot 1 is not written.
			if (template.rewardItem_2 != 0)
			{
				DataCode.Value itemCode2 = (DataCode.Value)template.rewardItem_2;
				guiLinker.rewardSprites[1].atlas = ContentHelper.Item.getAtlas(itemCode2);
				guiLinker.rewardSprites[1].spriteName = ContentHelper.Item.getIconName(itemCode2);
				guiLinker.rewardLabels[1].text = string.Format("x{0:N0}", template.rewardAmount_2);
			}
		}
		
		/// <summary>
		/// Sets the reward items.
		/// </summary>
		/// <param name="template">Template.</param>
		private void setBundleRewardItems(SeasonBundleTemplate template)
		{
			DataCode.Value itemCode1 = template.bundleItemCode;
			uint itemAmount = template.bundleItemCount;
			
			// A non-zero item code in the bundle info overrides both the template's reward item
			// and its count.
			if (seasonBundleInfo.itemCode != 0)
			{
				itemCode1 = (DataCode.Value)seasonBundleInfo.itemCode;
				itemAmount = (uint)seasonBundleInfo.itemCount; 
			}

			guiLinker.bundelRewardImage.atlas = ContentHelper.Item.getAtlas(itemCode1);
			guiLinker.bundelRewardImage.spriteName = ContentHelper.Item.getIconName(itemCode1);
			guiLinker.bundelRewardCount.text = string.Format("x{0:N0}", L10n.toIntString (itemAmount));
		}
		/// <summary>
		/// Sets the state of the button.
		/// </summary>
		private void setButtonState()
		{
			QuestState state = questInfo.questState;
			
			UIButton button = guiLinker.buttonSprite.GetComponent<UIButton>();
			// Re-enabling first lets a reused row that was Cleared become clickable again; only
			// the Cleared state disables the button.
			button.isEnabled = true;
			
			// Default offers accept, Accepted offers give up, HasReward offers receive, and
			// Cleared shows complete; any other state keeps the previous text and sprite.
			if (state == QuestState.Default)
			{
				guiLinker.buttonTitle.text = L10n.getText("txt_ui_accept");
				guiLinker.buttonSprite.spriteName = "REN_Main_BTN2";
			}
			else if (state == QuestState.Accepted)
			{
				guiLinker.buttonTitle.text = L10n.getText("txt_ui_give_up");
				guiLinker.buttonSprite.spriteName = "REN_Main_BTN3";
			}
			else if (state == QuestState.HasReward)
			{
				guiLinker.buttonTitle.text = L10n.getText("txt_ui_receive");
				guiLinker.buttonSprite.spriteName = "REN_Main_BTN1";
			}
			else if (state == QuestState.Cleared)
			{
				guiLinker.buttonTitle.text = L10n.getText("txt_ui_complete");
				guiLinker.buttonSprite.spriteName = "REN_Main_BTN4";
				
				button.isEnabled = false;
			}
		}

		/// <summary>
		/// Sets the item.
		/// </summary>
		/// <param name="info">Info.</param>
		public void setItem(QuestInfo info)
		{
			// seasonBundleInfo is left unchanged, but the non-null questInfo makes this behave as
			// a quest row.
			questInfo = info;
			updateContents();
		}
		/// <summary>
		/// Sets the item.
		/// </summary>
		/// <param name="info">Info.</param>
		public bool setItem(Rs2.Protocol.SeasonBundleInfo info)
		{
			// Clearing questInfo switches selection and press handling to the bundle branch.
			questInfo = null;
			seasonBundleInfo = info;

			if( !updateBundleContents())
			{
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Selects the item.
		/// </summary>
		/// <param name="questCode">Quest code.</param>
		public void selectItem(DataCode.Value questCode)
		{
			// The highlight is on only when the given code equals this row's own quest or bundle
			// code.
			if (questInfo == null)
				guiLinker.selectedEffect.enabled = questCode == seasonBundleInfo.bundleCode;
			else
				guiLinker.selectedEffect.enabled = questCode == questInfo.questCode;
		}
		
		/// <summary>
		/// Gevs the quest item pressed.
		/// </summary>
		public void gevQuestItemPressed()
		{
			// Raises the event for this row's kind with the inverse of the current highlight.
			if (questInfo != null)
				questItemPressed(questInfo.questCode, !guiLinker.selectedEffect.enabled);
			else
				bundleItemPressed(seasonBundleInfo.bundleCode, !guiLinker.selectedEffect.enabled);
		}
	}
}
