/*
 * Displays one entry of the equipment catalog together with the reward for collecting it.
 * updateContent derives three states from the ownership and reward flags. An unowned item sits
 * behind the blind with its name shown as question marks. An owned but unclaimed item shows the
 * new flag and effect and enables the reward button. A claimed item shows the complete mark. The
 * reward item is looked up through the equipment and consumable tables, and the gev methods pass
 * the index stored by the last updateContent to listeners through the two events.
 */
using UnityEngine;

namespace Rs2
{
	public class EquipmentCatalogItemIcon : MonoBehaviour {
	    #region Public members
	    [SerializeField] private UISprite itemImage;
	    [SerializeField] private UISprite itemGrade;
	    [SerializeField] private UILabel itemName;

	    [SerializeField] private GameObject selected;
	    [SerializeField] private GameObject itemBliend;

	    [SerializeField] private UISprite rewardItemBG;
	    [SerializeField] private UISprite rewardItem;
	    [SerializeField] private UILabel rewardAcount;
	    [SerializeField] private GameObject newFlag;

	    [SerializeField] private UIButton rewardButton;

	    [SerializeField] private GameObject rewardFx;
	    [SerializeField] private GameObject complete;
	    #endregion

	    #region Public members
	    /// <summary>
	    /// Delegate signature to integrate this icon into a collection display.
	    /// </summary>
	    /// <param name="index">The current index of an icon.</param>
	    public delegate void SelectItemDelegate(int index);

	    /// <summary>
	    /// Raised by gevSelectItem with this icon's index so a collection view can tell which entry
	    /// was tapped.
	    /// </summary>
	    public event SelectItemDelegate selectItem;

	    public delegate void ReceiveRewardDelegate(int index);
	    public event ReceiveRewardDelegate receiveReward;

	    public void select(bool isSelected) {
	        selected.SetActive(isSelected);
	    }

	    public void updateContent(int index, DataCode.Value itemCode, bool owned, bool receivedReward) {
	        itemIndex = index;

	        // For example, owned=true with receivedReward=false gives a new item, while
	        // receivedReward=true counts as claimed whatever owned says.
	        bool isNewItem = owned && !receivedReward;
	        itemImage.atlas = ContentHelper.Item.getAtlas(itemCode);
	        itemImage.spriteName = ContentHelper.Item.getIconName(itemCode);

	        if (null != itemBliend) {
	            itemBliend.SetActive(!(receivedReward || isNewItem));
	        }

	        itemGrade.spriteName = ContentHelper.Item.getGradeSpriteName(itemCode);

	        // Item name is color shifting "?" if the player doesn't have it in their inventory yet.
	        itemName.text = ((receivedReward || isNewItem) ? ContentHelper.Item.getItemName(itemCode) : ContentHelper.Item.gradeColoredQuestionMarks(itemCode));

	        // Render the catalog reward information for this item.
	        var equipItemTemplate = BaseDataTable<EquipTable, EquipTemplate, DataCode.Value>.instance.getTemplate(itemCode);

	        // The equipment entry's catalog_reward is converted through int to a DataCode.Value to
	        // find the consumable granted as the reward.
	        var rewardCode = (DataCode.Value)(int)equipItemTemplate.entry.catalog_reward;
	        var rewardItemTemplate = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(rewardCode);

	        rewardItemBG.spriteName = ContentHelper.Item.getGradeSpriteName(rewardCode);
	        rewardItem.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas(rewardItemTemplate.entry.atlas_name);
	        rewardItem.spriteName = rewardItemTemplate.entry.icon_name;
	        // A catalog_reward_value of 3 shows as "X 3".
	        rewardAcount.text = string.Format("X {0}", equipItemTemplate.entry.catalog_reward_value);

	        newFlag.SetActive(isNewItem);
	        rewardFx.SetActive(isNewItem);
	        // Only a new item can be claimed; claimed items show the complete mark instead.
	        rewardButton.isEnabled = isNewItem;
	        complete.SetActive(receivedReward);
	    }

	    public void gevSelectItem() {
	        selectItem(itemIndex);
	    }

	    public void gevReceiveNewReward() {
	        receiveReward(itemIndex);
	    }
	    #endregion

	    #region Private members
	    /// <summary>
	    /// Index in the parent collection, set by updateContent; it is 0 until the first call.
	    /// </summary>
	    private int itemIndex;
	    #endregion
	}
}
