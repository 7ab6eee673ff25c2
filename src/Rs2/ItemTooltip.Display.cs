/*
 * Fills and shows a tooltip panel for an inventory item, a costume, a compose slot or a catalog
 * entry. Each display overload first stores the callbacks, source, character and avatar it
 * receives in fields. It activates the GameObject only when there is something to show, wipes the
 * previous text through clearInfo, and then branches on the item's code type to a consumable,
 * equipment or costume renderer. For equipment, checkEquipableSupporters decides whether the
 * battle-power icon list is shown; when it is, the plain equipment renderer is not called from
 * display. The fields set here stay in place after the call returns.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


namespace Rs2
{
public partial class ItemTooltip : MonoBehaviour
{
	public GUIItemTooltip info;
	public GUISmallItemTooltip infoSmall;
	PrefixController _prefixController;
	GameObject _prefixControllerObject;
	public GameObject disableObjectWhenTooltipClose;
	public DialogGameInfoUI gameInfoUI;
	public GameObject normalItemTooltip;
	public GameObject smallItemTooltip;
	public GameObject mythOption;
	public GameObject mythOptionButton;
	public GameObject mythEffect;
	public Animation mythOptionEffect;
	Coroutine _mythOptionCoroutine;
	public GameObject mythEffectDim;
	[SerializeField] ItemTooltipLevelSlider levelSlider;

	[NonSerialized] GameObject _itemEnhanceObject;
	[NonSerialized] ItemEnhance _itemEnhance;
	[NonSerialized] CostumeEnhance _costumeEnhance;
	[NonSerialized] GameObject _mythUpgradeObject;
	[NonSerialized] DialogMythUpgradePopup _mythUpgrade;
	[NonSerialized] GameObject _mythOptionObject;
	[NonSerialized] DialogMythOptionPopup _mythOption;
	[NonSerialized] GameObject _sellDisassmbleObject;
	[NonSerialized] SellDisassembleTootip _sellDisassmble;
	[NonSerialized] GameObject _equipLevelupObject;
	[NonSerialized] DialogEquipItemLevelupCouponPopup _levelupCouponPopup;

	TooltipSource _tooltipSource;
	public TooltipSource tooltipSource
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		get
		{
			return _tooltipSource;
		}
	}

	InventoryItem _displayItem;
	EquipSlot.Value _targetEquipSlot;
	CompareType _compareType;
	string _attributeValue;
	Action _characterSlotUpdate;
	Action<bool> actionSlotUpdate;
	Action<ulong> actionRemoveItem;
	Action actionWhenTooltipClose;
	Action actionAfterEquip;
	Action<string> updateItemIconNameWhenTooltipClose;
	Action<ulong> composeRegistration;
	Action<ulong> composeRelease;
	Action composeCloseTooltip;
	ItemComposeOption _composeOption;
	public dOpenPrefixController openPrefixController;
	public dOpenItemEnhance openItemEnhance;
	public dOpenCostumeEnhance openCostumeEnhance;

	int _catalogEnchant;
	int _catalogLevel;
	bool setLevelByBtn;
	EquipTemplate _catalogTemplate;

	public dDisplayCompare compareRings;
	public InventoryItem rightItem;
	public AvatarBase _avatarBase;
	BaseCharacter _baseCharacter;
	bool _myInfo;
	int _beforeBattlePower;
	GameObject _anotherTooltip;
	[SerializeField] GameObject[] _selection;
	[SerializeField] AvatarBattlePowerIconList avatarBattlePowerIconList;
	DialogItemboxGotcha _itemBoxGotcha;
	[SerializeField] GameObject resultMenuDim;
	ClearResultMenu _clearResultMenu;

	#region public
	int _maxEquipmentLevelInCatalog;
	UIButton unitforumButton;
	void Awake()
	{
		// The closeEvent hook is set only when a GUIDepthObject is present; without one, gevClose
		// is not wired from here.
		GUIDepthObject depth = base.gameObject.GetComponent<GUIDepthObject>();

		if (depth != null)
		{
			depth.closeEvent = new Action(gevClose);
		}

		// Integer division, so a maxAvatarLevel of 100 gives 20 and 104 also gives 20.
		_maxEquipmentLevelInCatalog = PropertyTable.maxAvatarLevel / 5;

		if (info.unitforumButton != null)
		{
			unitforumButton = info.unitforumButton.GetComponent<UIButton>();
		}
	}

    /// <summary>
    /// Order is effect first, then status text, then prefixes; every display path calls this before
    /// writing new text, so stale values from a previous item are not left behind.
    /// </summary>
    void clearInfo()
    {
        stopOptionEffect();
        clearStatuInfo();
        clearPrefixInfo();
    }

    /// <summary>
    /// Only battlePower is null-checked; every other label and each entry of info.option is
    /// dereferenced directly, so they must be assigned. _attributeValue is reset along with the
    /// visible text.
    /// </summary>
    void clearStatuInfo()
    {
        info.name.text = string.Empty;
        info.attribute.text = string.Empty;
        info.attributeValue.text = string.Empty;
        info.grade.text = string.Empty;
        info.equipType.text = string.Empty;
        info.needLevel.text = string.Empty;

        for (int i = 0, count = info.option.Length; i < count; i++)
        {
            info.option[i].text = string.Empty;
        }

        info.message.text = string.Empty;

        if (info.battlePower != null)
        {
            info.battlePower.text = string.Empty;
        }

        _attributeValue = string.Empty;
    }

    /// <summary>
    /// Empties both prefix panels and calls effectSelection(false), so no selection highlight
    /// carries over to the next item.
    /// </summary>
    void clearPrefixInfo()
    {
        GuiItemPrefix firstPrefix = info.getPrefixFirst();
        firstPrefix.clearPrefixInfo();

        GuiItemPrefix secondPrefix = info.getPrefixSecond();
        secondPrefix.clearPrefixInfo();

        effectSelection(false);
    }

	public void setItemBoxGotcha(DialogItemboxGotcha itemBoxGotcha)
	{
		_itemBoxGotcha = itemBoxGotcha;
	}

    public void setCharacterSlotAction(Action characterSlotUpdate)
    {
        _characterSlotUpdate = characterSlotUpdate;
    }

    /// <summary>
    /// Holds a single callback; calling again replaces the earlier one rather than adding to it.
    /// The same holds for the other setters here.
    /// </summary>
    public void doSomethingWhenTooltipClose(Action doSomething)
    {
        actionWhenTooltipClose = doSomething;
    }

    public void doSomethingAfterEquip(Action doSomething)
    {
        actionAfterEquip = doSomething;
    }

    public void updateItemIconWhenTooltipClose(Action<string> doSomething)
    {
        updateItemIconNameWhenTooltipClose = doSomething;
    }

    /// <summary>
    /// Only switches the dim on; nothing in this part turns it off again.
    /// </summary>
    public void setResultMenuDim()
    {
        resultMenuDim.SetActive(true);
    }

	public void setClearResultMenu(ClearResultMenu clearResultMenu)
	{
		_clearResultMenu = clearResultMenu;
	}

    /// <summary>
    /// Clears _avatarBase to null, so checkEquipableSupporters later passes DataCode.Value.Invalid.
    /// A null item only hides the object and leaves _displayItem unchanged.
    /// </summary>
    public void display(InventoryItem item, BaseCharacter character, Avatar avatar, TooltipSource source)
    {
        _tooltipSource = source;
        _baseCharacter = character;
        _avatarBase = null;

        bool isDisplayItem = item != null;

        base.gameObject.SetActive(isDisplayItem);

        if (isDisplayItem == true)
        {
			clearInfo();

            CodeType.Value codeType = DataCode.getCodeType(item.itemCode);

            if (codeType == CodeType.Value.ConsumableItem)
            {
                displayConsumableItem(item as ConsumableItem);
            }
            else if (codeType == CodeType.Value.Equipment)
            {
                EquipmentItem equipItem = item as EquipmentItem;

                // The slot starts as the item's own slot; only the LeftRing case is then
                // reconsidered against the passed avatar's two equipped rings.
                setTargetEquipSlot(equipItem.getEquipSlot());

                if (_targetEquipSlot == EquipSlot.Value.LeftRing)
                {
                    EquipmentItem leftRingItem = avatar.getEquippedItem(EquipSlot.Value.LeftRing);
                    EquipmentItem rightRingItem = avatar.getEquippedItem(EquipSlot.Value.RightRing);

                    // With the left ring slot empty the left slot is used; with only the right one
                    // empty the right slot is filled, so a free slot is taken before anything is
                    // replaced.
                    if (leftRingItem == null)
                    {
                        setTargetEquipSlot(EquipSlot.Value.LeftRing);
                    }
                    else if (rightRingItem == null)
                    {
                        setTargetEquipSlot(EquipSlot.Value.RightRing);
                    }
                    else if (Account.instance.activeAvatar.compareRingsBattlePower(character, equipItem) >= 0)
                    {
                        // Both rings are occupied: a compareRingsBattlePower result of zero or
                        // more targets the left ring, and a negative one targets the right ring.
                        setTargetEquipSlot(EquipSlot.Value.LeftRing);
                    }
                    else
                    {
                        setTargetEquipSlot(EquipSlot.Value.RightRing);
                    }
                }

                // When supporters or members can equip the item, the icon list is shown and
                // displayEquipmentItem is skipped. The render uses Account.instance.activeAvatar,
                // not the avatar argument, with myInfo true.
                if (checkEquipableSupporters(equipItem) == false)
                {
                    displayEquipmentItem(equipItem, Account.instance.activeAvatar, true);
                }
            }

            // Assigned after rendering, so the renderers called above still see the previous
            // _displayItem.
            _displayItem = item;
        }
    }

    /// <summary>
    /// Returns true for any EXP item, for ManaShard items that are ExpMovement, ExpExchange or have
    /// an index of 501 or more, and for the Shoes addInventory type. For example, a ManaShard with
    /// index 501 returns true, while index 500 returns true only if it equals one of the two named
    /// shard types.
    /// </summary>
    bool isUseItem(ConsumableItem item)
    {
        ConsumableItemType.Value toolType = item.itemTemplate.itemType;

        int index = ConsumableItemCode.getIndex(item.itemCode);

        if (toolType == ConsumableItemType.Value.EXP)
        {
            return true;
        }
        else if (toolType == ConsumableItemType.Value.ManaShard)
        {
            // The item code's index is reinterpreted as the sub-enum of the matching item type.
            ConsumableItemType.ManaShardType manaShardinex = (ConsumableItemType.ManaShardType)index;

            if ((manaShardinex == ConsumableItemType.ManaShardType.ExpMovement||
               manaShardinex == ConsumableItemType.ManaShardType.ExpExchange))
            {
                return true;
            }

            if ((int)manaShardinex >= 501)
            {
                return true;
            }
        }
        else if (toolType == ConsumableItemType.Value.Shoes)
        {
            ConsumableItemType.ShoesType shoesType = (ConsumableItemType.ShoesType)index;

            if (shoesType == ConsumableItemType.ShoesType.addInventory)
            {
                return true;
            }
        }

        return false;
    }

    bool checkEquipableSupporters(EquipmentItem equipItem)
    {
        Account account;
        List<AvatarBase> avatarList;
        List<Supporter> supporterList;

        // The normal panel is turned on and the small one off before the checks, so this happens
        // even when the method returns false.
        normalItemTooltip.SetActive(true);
        smallItemTooltip.SetActive(false);

        account = Account.instance;

        switch (_composeOption)
	    {
	    // In Result mode the current members are not considered, so only supporters can make the
	    // count non-zero.
	    case ItemComposeOption.Result:
	        avatarList = new List<AvatarBase>();
	        break;
	    default:
            avatarList = account.getEquipableCurrentMember(equipItem);
            break;
        }

        supporterList = account.getEquipableSupporters(equipItem);

        // With no candidate at all, the icon list is hidden, and false tells the caller to render
        // the plain equipment view itself.
        if (avatarList.Count + supporterList.Count == 0)
        {
            avatarBattlePowerIconList.gameObject.SetActive(false);
            return false;
        }

        // Moves the tooltip to x = -233 while keeping its current y and forcing z to 0, which
        // gives room for the icon list.
        UnityEngine.Vector3 localPosition = new Vector3(-233f, base.transform.localPosition.y, 0f);

        base.transform.localPosition = localPosition;

        avatarBattlePowerIconList.gameObject.SetActive(true);

        // Passes the avatar's data code when one was stored by the caller, otherwise
        // DataCode.Value.Invalid.
        if (_avatarBase == null)
        {
            avatarBattlePowerIconList.openSupportersAndGetItemBattlePower(equipItem, avatarList, supporterList, DataCode.Value.Invalid);
        }
        else
        {
            avatarBattlePowerIconList.openSupportersAndGetItemBattlePower(equipItem, avatarList, supporterList, _avatarBase.dataCode);
        }

        return true;
    }

    /// <summary>
    /// No code-type branch: the costume is always rendered by displayCostumeItem. _displayItem is
    /// set before rendering, unlike in the first overload.
    /// </summary>
    public void display(CostumeItem costume, BaseCharacter character, AvatarBase avatarBase, Action<bool> callbackSlotUpdate, dOpenPrefixController callbackOpenPrefixController, dOpenCostumeEnhance callbackOpenCostumeEnhance,
	                    TooltipSource source)
    {
        actionSlotUpdate = callbackSlotUpdate;
        openPrefixController = callbackOpenPrefixController;
        openCostumeEnhance = callbackOpenCostumeEnhance;

        _tooltipSource = source;
        _baseCharacter = character;
        _avatarBase = avatarBase;

        bool isDisplayItem = costume != null;

        base.gameObject.SetActive(isDisplayItem);

        if (isDisplayItem)
        {
            clearInfo();
            _displayItem = costume;
            displayCostumeItem(costume, avatarBase);
        }
    }

    /// <summary>
    /// An empty ring slot still shows the tooltip, with an empty-slot view. That path returns
    /// before clearInfo runs and before _compareType is set. _myInfo is only updated for ring
    /// slots.
    /// </summary>
    public void display(EquipSlot.Value equipSlot, InventoryItem item, CompareType type, BaseCharacter character, AvatarBase avatarBase, bool myInfo, Action<bool> callbackSlotUpdate, Action<ulong> callbackRemoveItem, dOpenPrefixController callbackOpenPrefixController, dOpenItemEnhance callbackOpenItemEnhance,
	                    TooltipSource source, GameObject another = null)
    {
        actionSlotUpdate = callbackSlotUpdate;
        actionRemoveItem = callbackRemoveItem;
        openPrefixController = callbackOpenPrefixController;
        openItemEnhance = callbackOpenItemEnhance;

        _tooltipSource = source;
        _baseCharacter = character;
        _avatarBase = avatarBase;

        // A null argument keeps any previously stored tooltip instead of clearing it.
        if (another != null)
        {
            _anotherTooltip = another;
        }

        if (EquipSlot.isSlotRing(equipSlot))
        {
            _myInfo = myInfo;
            if (item == null)
            {
                base.gameObject.SetActive(true);
                setTargetEquipSlot(equipSlot);
                displayEmptySlot(equipSlot);
                return;
            }
        }

        bool isDisplayItem = item != null;

        base.gameObject.SetActive(isDisplayItem);

        _compareType = type;

        if (isDisplayItem == true)
        {
            clearInfo();

            CodeType.Value codeType = DataCode.getCodeType(item.itemCode);

            _displayItem = item;

            setTargetEquipSlot(equipSlot);

            if (codeType == CodeType.Value.ConsumableItem)
            {
                displayConsumableItem(item as ConsumableItem);
            }
            else if (codeType == CodeType.Value.Equipment)
            {
                EquipmentItem equipItem = item as EquipmentItem;

                // Only an uncompared item opened from the inventory can show the supporter icon
                // list. Every other combination renders the equipment directly and hides the list.
                if (type == CompareType.None && source == TooltipSource.Inventory)
                {
                    if (checkEquipableSupporters(equipItem) == false)
                    {
                        displayEquipmentItem(equipItem, avatarBase, myInfo);
                    }
                }
                else
                {
                    displayEquipmentItem(equipItem, avatarBase, myInfo);

                    avatarBattlePowerIconList.gameObject.SetActive(false);
                }
            }
        }
    }

	/// <summary>
	/// Unlike the display overloads, this always activates the object and assumes an equipment
	/// item. _baseCharacter and _avatarBase are cleared, so no avatar data code is passed on.
	/// </summary>
	public void displayCompose(InventoryItem item, EquipSlot.Value equipSlot, TooltipSource source, ItemComposeOption option,
	                           Action<ulong> callbackRegistration, Action<ulong> callbackRelease, Action callbackCloseTooltip, dOpenPrefixController callbackOpenPrefixController, dOpenItemEnhance callbackOpenItemEnhance)
    {
		_composeOption = option;
		composeRegistration = callbackRegistration;
		composeRelease = callbackRelease;
		composeCloseTooltip = callbackCloseTooltip;
		openPrefixController = callbackOpenPrefixController;
		openItemEnhance = callbackOpenItemEnhance;

        _tooltipSource = source;
		_baseCharacter = null;
		_avatarBase = null;

        base.gameObject.SetActive(true);

        _compareType = CompareType.None;

		clearInfo();

		CodeType.Value codeType = DataCode.getCodeType(item.itemCode);

		_displayItem = item;

		setTargetEquipSlot(equipSlot);

		EquipmentItem equipItem = item as EquipmentItem;

		// Short-circuit: for any option other than Result the icon list is hidden without checking
		// supporters. For Result, checkEquipableSupporters runs with an empty member list, and the
		// list is hidden only when no supporter can equip the item.
		if (_composeOption != ItemComposeOption.Result || checkEquipableSupporters(equipItem) == false)
		{
			avatarBattlePowerIconList.gameObject.SetActive(false);
		}

		// Runs in every case, whether or not the icon list is visible.
		displayComposeEquipmentItem(equipItem, null, _composeOption);
    }

	/// <summary>
	/// Status text is cleared before the statusController check, so a missing controller leaves the
	/// panel blank. A null template also leaves it blank, and the previous _catalogTemplate is
	/// kept.
	/// </summary>
	public void displayCatalog(EquipTemplate template, bool owned)
	{
		clearStatuInfo();

		if (null == levelSlider.statusController)
		{
			return;
		}

		if (template != null)
		{
			_catalogTemplate = template;
			// Stores the template first so that the level setup and any later slider change refer
			// to the current entry.
			setCatalogItemLevel(_catalogTemplate, owned);

			DataCode.Value equipCode = template.equipCode;

			info.setCatalogEquipmentnfo(template, owned);

			info.setItemEquipState(ItemState.Equipable);

			// An item that is not owned shows grade-coloured question marks for its name and plain
			// question marks for the first option line. Options two and three are always empty.
			info.name.text = owned == false ? ContentHelper.Item.gradeColoredQuestionMarks(equipCode)
				                            : ContentHelper.Item.getItemName(equipCode);

			info.option[0].text = owned == false ? ContentHelper.Item.questionMarks() : L10n.getDataCodeSubDesc(equipCode);
			info.option[1].text = string.Empty;
			info.option[2].text = string.Empty;
			info.grade.text = Colors.makeColorNGUIText(string.Format("{0} {1}", ItemGrade.getText(template.itemGrade), EquipType.getString(template.equipType)),
			                                           Colors.getGradeColor(template.itemGrade));
			info.equipType.text = string.Empty;

			displayItemDescAndInfoForCatalog(equipCode, owned);

			if (null != levelSlider.statusController)
			{
				// The level controls and the unit forum button are enabled only for owned entries.
				levelSlider.statusController.SetActive(owned);
			}
			
			if(null != unitforumButton)
			{
				unitforumButton.isEnabled = owned;
			}
		}
	}

#endregion
}
}
