/*
 * Fills one challenger slot's widgets from data tables. setChallengerInfo looks up the target
 * template for a slot index and the reward item it names, then sets the difficulty, reward amount
 * and reward icon. The name is set separately, either from a player account or from a bot
 * difficulty. Taps reach gevOpenChallengerPopup, which passes the stored index to whatever
 * listener is attached.
 */
using UnityEngine;
using Rs2.Protocol;
using Rs2;

namespace Rs2{
public class TotalWarChallengerIcon : MonoBehaviour{
	[SerializeField]TotalWarChallengerInfo guiLinker;

	public delegate void dSelectChallenger(int index);

	public dSelectChallenger selectChallenger;
	int _index;

	public void setChallengerInfo (int index){
		TotalWarTargetTemplate targetTemplate;
		DataCode.Value targetCode;

		ConsumableItemTemplate itemTemplate;

		// The index is kept so gevOpenChallengerPopup can report which slot was chosen; until this
		// runs, a tap reports 0.
		_index = index;


		targetCode = TotalWarTargetCode.makeCode(_index);
		targetTemplate = BaseDataTable<TotalWarTargetTable, TotalWarTargetTemplate, DataCode.Value>.instance.getTemplate(targetCode);

		guiLinker.difficultyIcon.spriteName = targetTemplate.targetDifficultyIcon;
		guiLinker.difficultyLabel.text = targetTemplate.targetDifficultyLabel;
		guiLinker.rewardAmount.text = targetTemplate.winRewardAmount.ToString();

		// The reward item is found by the code stored in the target template, and its atlas is
		// loaded before the sprite name is set so the name resolves against it.
		itemTemplate = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(targetTemplate.winRewardItem);
		guiLinker.rewardIcon.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas(itemTemplate.atlasName);
		guiLinker.rewardIcon.spriteName = itemTemplate.entry.icon_name;
	}

	public void setChallengerName(TotalwarAccountInfo accountInfo){
		guiLinker.name.text = accountInfo.nickname;
	}

	public void setChallengerBotName(byte difficulty){
		uint groupIndex;
		DataCode.Value groupCode;

		groupIndex = BaseDataTable<TotalWarBotGroupTable, TotalWarBotGroupTemplate, DataCode.Value>.instance.getGroupIndexByDiffuculty(difficulty);
		// The bot name is the localized name of a group code built from the group index found for
		// this difficulty and a fixed 1.
		groupCode = TotalWarBotGroupCode.getTotalWarBotGroupCode(groupIndex, 1);

		guiLinker.name.text = L10n.getDataCodeName(groupCode);
	}
	
	public void gevOpenChallengerPopup(){
		// With no listener attached, a tap does nothing.
		if(selectChallenger != null){
			selectChallenger(_index);
		}
	}
}
}
