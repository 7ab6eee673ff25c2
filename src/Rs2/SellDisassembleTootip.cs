/*
 * Tooltip that offers to sell or disassemble one equipment item. open stores the item and two
 * callbacks. It then works out the gold price and the shard yield for the item's part category and
 * shows them in the linked labels. The button handlers gevSell and gevRecycle check the account's
 * caps and ask for confirmation in a message box. On Yes they pass the item id to the matching
 * callback and hide the tooltip. open must run before either handler, because both read the stored
 * item and totals.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Rs2 {
public class SellDisassembleTootip : MonoBehaviour {

	public GUISellDisassemble guiLinker;

	private EquipmentItem		_tooltipItem;
	private Action<ulong>		_sellCallBack;
	private Action<ulong>		_disassembleCallBack;
	private uint				totalAmountGold;
	private uint				totalAmountDefence;
	private uint				totalAmountWeaponry;
	private uint				totalAmountAccessories;

	private void Awake() {
		guiLinker.sellButtonLabel.text			= L10n.getText("txt_ui_sell");
		guiLinker.disassembleButtonLabel.text	= L10n.getText("txt_ui_disassemble");
	}	
	
	public void open(EquipmentItem item, Action<ulong> sellcallback, Action<ulong> disassemblecallback) {
		this.gameObject.SetActive(true);

		this._tooltipItem			= item;
		this._sellCallBack			= sellcallback;
		this._disassembleCallBack	= disassemblecallback;

		this.init();
	}

	private void init() {
		this.updateContent();
	}
	
	private uint getAmountGold(EquipmentItem item) {
		return Singleton<Account>.instance.inventory.getSellGoldAmount(item.level, item.grade);
	}
	
	private uint getAmountManashard(EquipmentItem item) {
		return Singleton<Account>.instance.inventory.getDisassembleAmount(item.level, item.grade);
	}

	private void updateContent(){
		this.totalAmountGold = this.getAmountGold(this._tooltipItem);

		this.guiLinker.amountGoldLable.text = this.totalAmountGold.ToString();

		// All three totals are reset on each update, since only one category receives the item's
		// disassemble yield and the other two labels must show 0.
		this.totalAmountWeaponry	= 0;
		this.totalAmountDefence		= 0;
		this.totalAmountAccessories = 0;

		// A part that is not a weapon, gear or accessory leaves every shard total at 0.
		EquipPart.Value part = EquipCode.getEquipPart(this._tooltipItem.itemCode);
		if(EquipPart.isWeapon(part)) {
			this.totalAmountWeaponry	+= this.getAmountManashard(this._tooltipItem);
		} else if(EquipPart.isGear(part)) {
			this.totalAmountDefence		+= this.getAmountManashard(this._tooltipItem);
		} else if(EquipPart.isAccessories(part)) {
			this.totalAmountAccessories += this.getAmountManashard(this._tooltipItem);
		}
		
		this.guiLinker.amountWeaponrLable.text		= this.totalAmountWeaponry.ToString();
		this.guiLinker.amountDefenceLable.text		= this.totalAmountDefence.ToString();
		this.guiLinker.amountAccessoriesLable.text	= this.totalAmountAccessories.ToString();
	}
	
	public void gevRecycle() {
		// Each cap is checked against the current shard count plus this item's yield; with a cap
		// of 999, owning 990 and gaining 10 gives 1000 and blocks the recycle.
		int weaponryShard		= Singleton<Account>.instance.weaponShardCount()		+ (int)this.totalAmountWeaponry;
		int armorShard			= Singleton<Account>.instance.armorShardCount()		+ (int)this.totalAmountDefence;
		int accessoryShard		= Singleton<Account>.instance.accessoryShardCount()		+ (int)this.totalAmountAccessories;
		
		bool isMaxWeaponryAmount = weaponryShard >= PropertyTable.maxConsumableAmount;
		bool isMaxDefenceAmount  = armorShard >= PropertyTable.maxConsumableAmount;
		bool isMaxAccessoryAmount = accessoryShard >= PropertyTable.maxConsumableAmount;
		
		// If any one category would reach its cap, the whole disassembly is refused with a single
		// full-stack message.
		if ( isMaxWeaponryAmount || isMaxDefenceAmount || isMaxAccessoryAmount) { 
           	MonoSingleton<CommonMessageBox>.instance.showOk( L10n.getText("txt_msg_full_stack"), null);
		} else  {
			MonoSingleton<CommonMessageBox>.instance.showYesNo( string.Format(L10n.getText("txt_msg_recycle_item_inventory"), this.totalAmountWeaponry, this.totalAmountDefence, this.totalAmountAccessories) , L10n.getText("txt_ui_disassemble"), string.Empty ,messagebox_recycle);
		}
	}
	
	public void gevSell() {
		// Selling is refused only when gold would go above the cap; landing exactly on it is still
		// allowed.
		if(this.totalAmountGold + Singleton<Account>.instance.gold > PropertyTable.countMaxGold) {
			MonoSingleton<CommonMessageBox>.instance.showOk( L10n.getText("txt_msg_full_gold"), null);
		} else {
			// sendSell is handed to checkMaxAmountAllProperties, which decides when the sell
			// confirmation appears.
			Singleton<Account>.instance.checkMaxAmountAllProperties(sendSell);			
		}
	}
	
	public void gevclose() {
		this.gameObject.SetActive(false);
	}


	/// <summary>
	/// Only a Yes answer acts; any other answer leaves the tooltip open.
	/// </summary>
	private void messagebox_recycle(MessageBoxAction type) {
		if(type == MessageBoxAction.Yes) {
			this._disassembleCallBack(_tooltipItem.itemId);

			this.gameObject.SetActive(false);
		}
	}
	
	private void sendSell() {		
		MonoSingleton<CommonMessageBox>.instance.showYesNo( string.Format(L10n.getText("txt_prefix_sell"),this.totalAmountGold), L10n.getText("txt_ui_sell") , string.Empty, messagebox_sell);
	}
	
	private void messagebox_sell(MessageBoxAction type) {
		if(type == MessageBoxAction.Yes) {
			this._sellCallBack(_tooltipItem.itemId);

			this.gameObject.SetActive(false);
		}
	}
	
	
}
}
