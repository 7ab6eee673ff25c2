/*
 * Builds a Unity dialog that sells or disassembles many unlocked equipment items at once, filtered
 * by grade toggles and equipment-type toggles. open stores a completion callback and presets the
 * toggles, then updateContent scans the inventory, totals the gold and the weapon, armor and
 * accessory shard amounts for matching items, and writes them to labels. Toggle clicks rerun that
 * scan, so the totals fields always reflect the current filter. gevRecycle and gevSell check those
 * totals against caps, ask for confirmation, then send the same filters to the server. On success
 * they update the local inventory and invoke the stored callback.
 */
using UnityEngine;
using System;
using Rs2;
using System.Collections.Generic;

namespace Rs2
{
	public class DialogBundle : MonoBehaviour
	{
		public InventoryController inventoryController;
		/// <summary>
		/// Holds the toggles and labels; gradeButtons index i stands for grade i+1, and
		/// equipmentButtons 0, 1, 2 and 3 are read as weapon, gear, accessory and prefix options.
		/// </summary>
		public GUIBundle guiLinker;
        /// <summary>
        /// Set by open and invoked after a successful sell or recycle.
        /// </summary>
        private event Action _eventCallBack;
		/// <summary>
		/// Recomputed from zero by every updateContent call; the gev handlers read these totals
		/// rather than rescanning.
		/// </summary>
		uint totalAmountGold;
		uint totalAmountDefence;
		uint totalAmountWeaponry;
		uint totalAmountAccessories;
		/// <summary>
		/// Ids of items that passed the current filter, cleared on each recompute.
		/// </summary>
		List<ulong> _bundleItemid;

		void Awake()
		{
			// Created here so updateContent can call Clear on it.
			_bundleItemid = new List<ulong> ();
		}

		public void open(Action callback)
		{
			gameObject.SetActive (true);

            // Assignment replaces any callback stored by an earlier open.
            _eventCallBack = callback;
			init ();
		}

		void init()
		{
			// Grades 1 and 2 start selected and every higher grade starts deselected; null slots
			// are skipped.
			for (int i = 0; i < guiLinker.gradeButtons.Length; i++)
			{
				if(guiLinker.gradeButtons[i] != null)
				{
					if(i + 1 == 1 || i + 1 == 2)
					{
						guiLinker.gradeButtons[i].Set(true, true);
					}
					else
					{
						guiLinker.gradeButtons[i].Set(false, true);
					}
				}
			}

			// Every equipment button except the last is switched on; the last keeps its current
			// state.
			for(int j = 0; j < guiLinker.equipmentButtons.Length - 1; j++)
			{
				guiLinker.equipmentButtons[j].Set(true, true);
			}
					
			updateContent ();
		}
        
		uint getAmountGold (EquipmentItem item)
		{
			// Sale price depends only on the item's level and grade.
			return Singleton<Account>.instance.inventory.getSellGoldAmount (item.level, item.grade);
		}

		uint getAmountManashard (EquipmentItem item)
		{
			// Shard yield from disassembly, also keyed by level and grade.
			return Singleton<Account>.instance.inventory.getDisassembleAmount (item.level, item.grade);
		}

		void updateContent()
		{
			totalAmountGold = 0;
			totalAmountWeaponry = 0;
			totalAmountDefence = 0;
			totalAmountAccessories = 0;

			_bundleItemid.Clear ();

			InventoryItem[] items = Singleton<Account>.instance.inventory.getItems ();

			for (int i = 0; i < items.Length; i++)
			{
				// The cast yields null for non-equipment items, which are skipped. Grade 0 is
				// clamped onto toggle 0, so it follows the grade-1 toggle.
				var equipItem = items [i] as EquipmentItem;
				//우선 검색하는 범위에 장비 아이템을 찾는다
				if (equipItem != null)
				{
					//장착 상태 파악
					if(equipItem.lockState != 0) continue;

					//잠겨 있지 않은 장비라면
					//그레이드 옵션 파악(index는 0부터지만 grade는 1부터)
					//선택한 그레이드 장비라면
					if (guiLinker.gradeButtons[Mathf.Max(0, (int)equipItem.grade - 1)].value)
					{
						//접두사 파악
						//접두사 옵션이 선택되지 않았다면 0번, 1번 접두사 슬롯이 비어 있는 장비만 포함한다
						if (!guiLinker.equipmentButtons [3].value)
						{
							// With the prefix option off, an item with either of its first two
							// prefix slots filled is left out of the bundle.
							if (equipItem.prefixSlot.isPrefixSlotIsFilled (0) || equipItem.prefixSlot.isPrefixSlotIsFilled (1))
								continue;
						}

						//장비의 종류 파악
                   		EquipPart.Value eDataCode = EquipCode.getEquipPart(equipItem.itemCode);
						//무기라면
						if (EquipPart.isWeapon (eDataCode))
						{
							//무기 옵션이 선택되어 있지 않다면 제외
							if (!guiLinker.equipmentButtons [0].value)
								continue;

							//수량 계산
							totalAmountWeaponry += getAmountManashard(equipItem);
						}
						//방어구라면
						else if (EquipPart.isGear (eDataCode))
						{
							//기어 옵션이 선택되어 있지 않다면 제외
							if (!guiLinker.equipmentButtons [1].value)
								continue;

							//수량 계산
							totalAmountDefence += getAmountManashard(equipItem);
						}
						//장신구라면
						else if (EquipPart.isAccessories (eDataCode))
						{
							//악세서리 옵션이 선택되어 있지 않다면 제외
							if (!guiLinker.equipmentButtons [2].value)
								continue;

							//수량 계산
							totalAmountAccessories += getAmountManashard(equipItem);
						}

						// Gold is counted for every item that reaches here, including one whose
						// part is none of the three types and so adds no shards.
						totalAmountGold += getAmountGold(equipItem);
						_bundleItemid.Add (equipItem.itemId);
					}
				}
			}

			guiLinker.amountGoldLable.text = totalAmountGold.ToString ();
			guiLinker.amountWeaponrLable.text = totalAmountWeaponry.ToString ();
			guiLinker.amountDefenceLable.text = totalAmountDefence.ToString ();
			guiLinker.amountAccessoriesLable.text = totalAmountAccessories.ToString ();
		}

		string checkGrade()
		{
			string output = string.Empty;

			return output;
		}

		/// <summary>
		/// Returns true when any non-null prefix with a nonzero code has a PrefixCode index above
		/// 2; a null item or an empty slot array gives false.
		/// </summary>
		bool checkHighGradePrefix(EquipmentItem item)
		{
			if (item != null)
			{
				for (int i = 0; i < item.prefixSlot.prefix.Length; i++)
				{
					if (item.prefixSlot.prefix [i] != null)
					{
						if(item.prefixSlot.prefix[i].prefixCode == 0)
							continue;

						if (PrefixCode.getIndex ((DataCode.Value)item.prefixSlot.prefix [i].prefixCode) > 2)						
							return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Converts selected toggles to grades; for example, toggles 0 and 2 on gives grades 1 and
		/// 3.
		/// </summary>
		List<ItemGrade.Value> checkItemGrade()
		{
			List<ItemGrade.Value> gradeList = new List<ItemGrade.Value> ();

			foreach(UIToggle gradeButton in guiLinker.gradeButtons)
			{
				if(gradeButton.value)
				{
					gradeList.Add ((ItemGrade.Value)System.Array.IndexOf(guiLinker.gradeButtons, gradeButton) + 1);
				}
			}

			return gradeList;
		}

		/// <summary>
		/// Button i becomes CategoryType i+1, and the last button is excluded, matching the range
		/// init switches on.
		/// </summary>
		List<CategoryType> checkSubType()
		{
			List<CategoryType> subTypeList = new List<CategoryType> ();

			for (int i = 0; i < guiLinker.equipmentButtons.Length-1; i++)
			{
				if (guiLinker.equipmentButtons [i].value)
				{
					subTypeList.Add ((CategoryType)i + 1);
				}
			}

			return subTypeList;
		}

		/// <summary>
		/// Sent to the server as 1 when the prefix option is on, else 0.
		/// </summary>
		int checkPrefix()
		{
			if (guiLinker.equipmentButtons [3].value)
				return 1;

			return 0;
		}

		void reqRecycleEquipments()
		{
			Account account = Singleton<Account>.instance;

			// The server picks the items from the same filters, so its result lists drive the
			// local removals.
			MonoSingleton<SessionManager>.instance.recycleEquipments (account.id, checkItemGrade (), checkSubType (), checkPrefix (), (requestResultCode, value, retryCallback) =>
			{
				if (SessionManager.isOK (requestResultCode)) 
				{
					account.inventory.AddManaShards (value.createdItems);

					for (int i = 0; i < value.recycleItemList.Count; i++) 
					{
						account.inventory.removeItem (value.recycleItemList [i].uid);
					}

					if(_eventCallBack != null)
						_eventCallBack();
				}
				else
				{
					// Error -309 with a nonempty type list still adds the created shards, but
					// removes no items and fires no callback; any other error goes to the shared
					// error handler with its retry.
					if (requestResultCode.errorCode == -309 && value.recycleTypeList.Count > 0) 
					{
						account.inventory.AddManaShards (value.createdItems);
					}
					else
						MonoSingleton<SessionManager>.instance.requestErrorAction (requestResultCode, retryCallback);
				}
			});	
		}
        
		void reqSellEquipment()
		{
			Account account = Singleton<Account>.instance;

			MonoSingleton<SessionManager>.instance.sellEquipmentByGrade (account.id, checkItemGrade (), checkSubType (), checkPrefix (), (requestResultCode, value, retryCallback) =>
			{
				if (SessionManager.isOK (requestResultCode)) 
				{
					MonoSingleton<ContentManager>.instance.pushGameConfig(ConsumableItemType.Value.Gold, value.gold);

					for (int i = 0; i < value.sellItemList.Count; i++) 
					{
						account.inventory.removeItem (value.sellItemList [i].uid);
					}

					if(_eventCallBack != null)
						_eventCallBack();
				}
				else
				{
					// Same -309 handling as recycling, crediting the returned gold without
					// removing items.
					if (requestResultCode.errorCode == -309 && value.gradeList.Count > 0) 
					{
						MonoSingleton<ContentManager>.instance.pushGameConfig(ConsumableItemType.Value.Gold, value.gold);
					}
					else
						MonoSingleton<SessionManager>.instance.requestErrorAction (requestResultCode, retryCallback);
				}
			});				
		}
        

		public void gevClickedToggle()
        {
            if (UIToggle.current != null) 
            {
				// Recalculates totals whenever a toggle fires this event.
				updateContent ();                
            }
        }

		public void gevRecycle()
        {
			uint totalAmountItem = totalAmountWeaponry + totalAmountDefence + totalAmountAccessories;
			
            // With no shards to gain, the click does nothing.
            if (totalAmountItem > 0)
            {
				// Blocks when the current count plus the pending amount would reach the cap; for
				// instance, with a cap of 1000, 990 held plus 10 pending gives 1000 and is
				// refused.
				bool isFullWeaponShard = Singleton<Account>.instance.weaponShardCount () + (int)totalAmountWeaponry >= PropertyTable.maxConsumableAmount;
				bool isFullArmorShard = Singleton<Account>.instance.armorShardCount () + (int)totalAmountDefence >= PropertyTable.maxConsumableAmount;
				bool isFullAccessoryShard = Singleton<Account>.instance.accessoryShardCount () + (int)totalAmountAccessories >= PropertyTable.maxConsumableAmount;

                if (isFullWeaponShard || isFullArmorShard || isFullAccessoryShard)
                {
                    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_full_stack"));
                    return;
                }

				MonoSingleton<CommonMessageBox>.instance.showYesNo(string.Format(L10n.getText("txt_msg_recycle_item_inventory"), totalAmountWeaponry, totalAmountDefence, totalAmountAccessories), L10n.getText("txt_ui_disassemble"), string.Empty, (type) =>
				{
                   // Only a Yes answer sends the request.
                   if(type == MessageBoxAction.Yes)
                   {
						reqRecycleEquipments();
                   }
                });
            }
        }

		public void gevSell()
        {
			// Unsigned, so this returns only when the total is exactly zero.
			if (totalAmountGold <= 0) 
			{
				return;
            }
            
			Account account = Singleton<Account>.instance;

			// Refuses a sale that would push the account's gold past the gold cap.
			if(totalAmountGold + account.gold > PropertyTable.countMaxGold)
			{
				MonoSingleton<CommonMessageBox>.instance.showOk (L10n.getText ("txt_msg_full_gold"));
				return;
			}

			// The confirmation is shown from inside the callback passed to
			// checkMaxAmountAllProperties.
			account.checkMaxAmountAllProperties (() =>
			{
				MonoSingleton<CommonMessageBox>.instance.showYesNo(string.Format(L10n.getText("txt_prefix_sell"), totalAmountGold), L10n.getText("txt_ui_sell"), string.Empty, (type) =>
				{
	               if(type == MessageBoxAction.Yes)
	               {
	                   reqSellEquipment();
	               }
	            });
			});
        }
        

		void recvBundle(RequestResultCode requestResultCode, Rs2.Protocol.SoldItemResult value)
		{
			// Invokes the stored callback when the request result is OK.
			if (SessionManager.isOK (requestResultCode)) 
			{
				_eventCallBack ();
			}
		}
	}//class
}//namespace
