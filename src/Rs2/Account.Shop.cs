/*
 * Account's shop side: chat notices for display, extra buffs, the cached shop catalogue and the
 * total-war ticket counters. Shop data comes from SessionManager callbacks and is sorted into
 * per-category lists by updateShopInfo. The two reqGetShopItems entry points share the
 * _shopItemUpdated timestamp, so a fetch by either one restarts the refresh window for both.
 * getChatNotice sorts the shared notice list in place and also sets minimumRemainTime as a side
 * effect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Rs2 {
public partial class Account : Singleton<Account>
{
    /// <summary>
    /// Builds up to three lines of unexpired notices, joined by newlines, after sorting by
    /// order_number and then end_at. It also lowers minimumRemainTime to the shortest remaining
    /// lifetime under 300 seconds. For example, a notice with 120 seconds left sets it to 120, and
    /// one with 400 seconds left leaves it at 300.
    /// </summary>
    public string getChatNotice()
    {
        string retValue;
        DateTime now = TimeManager.serverTimeUTC;
        int j = 0;

        if (_chatNoticeDataList == null)
        {
            return string.Empty;
        }
	    // Without a notice list the method returns before this reset, so minimumRemainTime keeps
	    // whatever value an earlier call left.
	    retValue = "";
	    _chatNoticeDataList.Sort(compareOrder);
	    minimumRemainTime = 300;
	    for(int i = 0; i < _chatNoticeDataList.Count; i++)
	    {
		    TimeSpan remainTime = _chatNoticeDataList[i].end_at_utc - now;
		    int remainSec = (int)remainTime.TotalSeconds;
		    if(remainSec <= 0)
		    {
			    continue;
		    }

		    // Once the limit starts at 300, the 3600 check can never decide the result, because
		    // any value under 300 is already under 3600.
		    if( remainSec < minimumRemainTime && remainSec < 3600 )
		    {
			    minimumRemainTime = remainSec;
		    }

            // The minimum is updated before this check, so the fourth live notice still counts
            // toward minimumRemainTime even though it is not shown. Notices after it are never
            // examined.
            if (j >= 3)//최대 3줄까지만
            {
                break;
            }

		    if(j > 0)
		    {
			    retValue += "\n";
		    }
		    retValue += _chatNoticeDataList[i].message;
		    j++;
	    }

	    return retValue;
    }

    /// <summary>
    /// Sort comparer that orders by ascending order_number and uses the end time only to break
    /// ties.
    /// </summary>
    private int compareOrder(Rs2.Protocol.chatNoticeData lhs, Rs2.Protocol.chatNoticeData rhs)
    {
        int retValue = lhs.order_number - rhs.order_number;
        if(retValue > 0)
        {
            return 1;
        }
        else if(retValue< 0)
        {
            return -1;
        }

        return compareEndTime(lhs, rhs);
    }

    /// <summary>
    /// Earlier end_at sorts first. The comparison uses end_at, while expiry in getChatNotice is
    /// measured against end_at_utc.
    /// </summary>
    private int compareEndTime(Rs2.Protocol.chatNoticeData lhs, Rs2.Protocol.chatNoticeData rhs)
    {
        long retValue = lhs.end_at.Ticks - rhs.end_at.Ticks;
        if (retValue > 0)
        {
            return 1;
        }
        else if (retValue < 0)
        {
            return -1;
        }

        return 0;
    }

    /// <summary>
    /// Cap used by increaseTotalwarTicket.
    /// </summary>
    const uint MAX_TOTALWAR_TICKET_COUNT = 999999;

    public DataCode.Value currentStallCode {get;private set;}
	public void setStall(DataCode.Value stallCode)
	{
        currentStallCode = stallCode;
	}

    /// <summary>
    /// Returns the same cached list on every call, cleared and refilled each time, so a caller
    /// holding an earlier result sees it change. The list gets avatar buffs plus buffs from enabled
    /// Buff-type game events. Codes with no BuffTable template are dropped, and duplicate codes are
    /// kept.
    /// </summary>
    public List<BuffTemplate> getExtraBuffs()
	{
        if(_extraBuffs != null)
        {
            _extraBuffs.Clear();
        }
        else
        {
            _extraBuffs = new List<BuffTemplate>(5);
        }


        Avatar actor = Singleton<Account>.instance.activeAvatar;
		List<int> lbuffList = new List<int>();

        List<Rs2.Protocol.BuffInfo> cBuffList = Singleton<Account>.instance.buffList;
        for(int i = 0, imax = cBuffList.Count; i < imax; i++)
        {
            // A buff with asAvatarId 0 applies to every avatar. When no avatar is active, every
            // buff is taken.
            if (actor != null && cBuffList[i].asAvatarId != 0 && cBuffList[i].asAvatarId != actor.id)
            {
                continue; 
            }

            lbuffList.Add(cBuffList[i].buffCode);
        }

        List<Rs2.Protocol.GameEvent> gameEventList = Singleton<Account>.instance.gameEventInfoList;
        for(int i = 0, iEnd = gameEventList.Count; i < iEnd; i++)
        {
            Rs2.Protocol.GameEvent gameEvent = gameEventList[i];
            if(gameEvent.getType != Rs2.Protocol.GameEventType.Buff)
            {
                continue;
            }

            if(gameEvent.isEnabled() == false)
            {
                continue;
            }

            lbuffList.Add( (int)gameEvent.buffDataCode );
        }

        for(int i = 0, imax = lbuffList.Count; i < imax; i++)
        {
            DataCode.Value codeValue = (DataCode.Value)lbuffList[i];
            BuffTemplate buffTemplate = BuffTable.instance.getTemplate(codeValue);
            if(buffTemplate != null)
            {
                _extraBuffs.Add(buffTemplate);
            }
        }

		return _extraBuffs;
	}


    /// <summary>
    /// Refetches the catalogue when none has been loaded (version 0) or when 15 minutes have passed
    /// since the last fetch. Otherwise it only runs the callback.
    /// </summary>
    public void reqGetShopItemsEnterLobby(Action callback = null)
    {
        if(shopVersion == 0 || 15d <= (TimeManager.serverTime-_shopItemUpdated).TotalMinutes)
        {
            // The timestamp is set before the request is sent. A failed request therefore still
            // blocks refetching until the window passes, and reqGetShopItems never calls the
            // callback on failure.
            _shopItemUpdated = TimeManager.serverTime;
            reqGetShopItems(callback);
        }
        else
        {
            if(callback != null)
            {
                callback();
            }
        }
    }

    /// <summary>
    /// Same as the lobby variant, but with a one-minute window.
    /// </summary>
    public void reqGetShopItemsEnterShopMenu(Action callback = null)
    {
        if (shopVersion == 0 || 1d <= (TimeManager.serverTime - _shopItemUpdated).TotalMinutes)
        {
            _shopItemUpdated = TimeManager.serverTime;
            reqGetShopItems(callback);
        }
        else
        {
            if(callback != null)
            {
                callback();
            }
        }
    }

    /// <summary>
    /// Rebuilds shopbuyItemList from the server. On failure the callback is not invoked, and
    /// SessionManager's error handling receives the retry callback.
    /// </summary>
    public void reqGetShopBuyInfos(System.Action callback)
    {
        MonoSingleton<SessionManager>.instance.reqGetShopBuyInfos((requestResultCode, value, retryCallback) =>
        {
            if (SessionManager.isOK(requestResultCode))
            {
                shopbuyItemList.Clear();

                if (null != value.list)
                {
                    List<Protocol.ShopBuyItemInfo> shopBuyItem = value.list;

                    for (int i = 0, count = shopBuyItem.Count; i < count; i++)
                    {
                        // When the server sends the same shop item code twice, the first entry
                        // wins.
                        if (shopbuyItemList.ContainsKey(shopBuyItem[i].shopItemDataCode))
                        {
                            continue;
                        }
                        else
                        {
                            shopbuyItemList.Add(shopBuyItem[i].shopItemDataCode, shopBuyItem[i]);
                        }
                    }
                }

                if (null == callback) return;
                callback.Invoke();
            }
            else
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
            }
        });
    }

    /// <summary>
    /// Sends the cached shopVersion to the server. A non-success result is dropped silently, and no
    /// callback runs.
    /// </summary>
    private void reqGetShopItems(Action callback = null)
    {
        MonoSingleton<SessionManager>.instance.getShopInfo(id, shopVersion, delegate(RequestResultCode result, Rs2.Protocol.ShopInfo shopInfo, Action ticketBuyAction) {
            if(result != RequestResultCode.Success)
            {
                return;
            }

            updateShopInfo(shopInfo.version, shopInfo.list);
            record.buyInfoList.refreshInfoList(shopInfo.shopBuyInfo);
            record.enableList = shopInfo.shopBuyInfo.enableList;

            if(callback != null)
            {
                callback();
            }
        });
	}
	
	public List<ShopCategory> shopMenuList
	{
		get { return _shopMenuList; }
	}

    /// <summary>
    /// Ignores data older than the cached version and rebuilds everything when the version is equal
    /// or newer. The menu is reset to six categories in this display order. Costume, equipment,
    /// raid equipment, supporter and pet items go to their own lists. Any other category is kept
    /// only when it appears in the menu.
    /// </summary>
    private void updateShopInfo(int version, List<Rs2.Protocol.ShopItemInfo> list)
    {
        if(shopVersion <= version)
        {
            shopVersion = version;

            _shopMenuList.Clear();
            _shopMenuList.Add(ShopCategory.Event);
            _shopMenuList.Add(ShopCategory.Cash);
            _shopMenuList.Add(ShopCategory.Gold);
            _shopMenuList.Add(ShopCategory.Item);
            _shopMenuList.Add(ShopCategory.ManaShard);
            _shopMenuList.Add(ShopCategory.ExpPotion);

            shopItemList.Clear();
            costumeList.Clear();
            normalEquipmentList.Clear();
            legendaryEquipmentList.Clear();
            petItemList.Clear();
            raidEquipmentList.Clear();
            supporterList.Clear();


            for(int i = 0, imax = list.Count; i < imax; i++)
            {
                DataCode.Value shopItemCode = list[i].shopItemDataCode;
                ShopItemTemplate t = ShopItemTable.instance.getTemplate(shopItemCode);
                // Entries whose code is missing from ShopItemTable are skipped entirely.
                if(t == null)
                {
                    continue;
                }

                ShopCategory category = t.shopCategoty;
                if (category == ShopCategory.Costume)
                {
                    costumeList.Add(list[i]);
                    continue;
                }
                else if (category == ShopCategory.Equipment)
                {
                    setEquipmentShopItems(list[i]);
                    continue;
                }
                else if (category == ShopCategory.RaidEquipment)
                {
                    setRaidEquipmentShopItems(list[i]);
                    continue;
                }
                else if (category == ShopCategory.Supporter)
                {
                    supporterList.Add(list[i]);
                    continue;
                }
                else if(category == ShopCategory.Pet)
                {
                    petItemList.Add(list[i]);
                    continue;
                }

                // A category outside the six menu entries is dropped here.
                if(_shopMenuList.Contains(category) == false)
                {
                    continue;
                }

                shopItemList[category].Add(list[i]);
			}
        }
    }



    /// <summary>
    /// True if any item in the category is currently inside its sale window or its discount window,
    /// using server UTC time.
    /// </summary>
    public bool hasEventItem(ShopCategory category)
    {
        int count = shopItemList[category].Count;
        DateTime now = TimeManager.serverTimeUTC;
        for(int i = 0; i < count; i++)
        {
            Rs2.Protocol.ShopItemInfo info = shopItemList[category][i];

            // An item with a sale window that is currently closed can still return true through an
            // active discount.
            if(info.hasStartEndTime)
            {
                if(info.isOnShop(now))
                {
                    return true;
                }
            }

            if(info.hasDiscount == false)
            {
                continue;
            }

            if(info.isOnDiscount(now))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns on the first item flagged new at the current server UTC time.
    /// </summary>
    public bool hasNewItem(ShopCategory category)
    {
        int count = shopItemList[category].Count;
        for(int i = 0; i < count; i++)
        {
            if (shopItemList[category][i].isNew(TimeManager.serverTimeUTC))
            {
                return true;
            }
        }

        return false;
    }

    public bool hasHotItem(ShopCategory category)
    {
        int count = shopItemList[category].Count;
        for(int i = 0; i < count; i++)
        {
            if(shopItemList[category][i].isHotItem)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Linear scan comparing the item's integer shopItemCode with the given code.
    /// </summary>
    public bool hasItem(ShopCategory category, DataCode.Value shopItemCode)
    {
        int imax = shopItemList[category].Count;
        for(int i = 0; i < imax; i++)
        {
            if(shopItemList[category][i].shopItemCode != (int)shopItemCode)
            {
                continue;
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// The code type is checked first, so the consumable table is only looked up for consumable
    /// codes.
    /// </summary>
    bool isManaShard(DataCode.Value itemCode)
    {
        if(DataCode.getCodeType(itemCode) != CodeType.Value.ConsumableItem)
        {
            return false;
        }

        var t = ConsumableItemTable.instance.getTemplate(itemCode);
        if(t == null)
        {
            return false;
        }

        return t.itemType == ConsumableItemType.Value.ManaShard;
    }

    /// <summary>
    /// Normal equipment goes to normalEquipmentList and everything else to legendaryEquipmentList.
    /// In both cases the item is grouped as weapon, sub-weapon, defence or accessory. An equip type
    /// that matches none of these four groups is not stored anywhere.
    /// </summary>
    void setEquipmentShopItems(Rs2.Protocol.ShopItemInfo info)
    {
        EquipType.Value t = ShopItemCode.getEquipType(info.shopItemDataCode);
        if(ShopItemCode.isNormalEquipment(info.shopItemDataCode))
        {
            if(EquipType.isMainWeapon(t))
            {
                normalEquipmentList.Add(EquipShopCategory.Weapon, info);
            }
            else if(EquipType.isSubWeapon(t))
            {
                normalEquipmentList.Add(EquipShopCategory.SubWeapon, info);
            }
            else if(EquipType.isGear(t))
            {
                normalEquipmentList.Add(EquipShopCategory.Defence, info);
            }
            else if(EquipType.isAccessary(t))
            {
                normalEquipmentList.Add(EquipShopCategory.Accessory, info);
            }
            return;
        }

        if (EquipType.isMainWeapon(t))
        {
            legendaryEquipmentList.Add(EquipShopCategory.Weapon, info);
        }
        else if (EquipType.isSubWeapon(t))
        {
            legendaryEquipmentList.Add(EquipShopCategory.SubWeapon, info);
        }
        else if (EquipType.isGear(t))
        {
            legendaryEquipmentList.Add(EquipShopCategory.Defence, info);
        }
        else if (EquipType.isAccessary(t))
        {
            legendaryEquipmentList.Add(EquipShopCategory.Accessory, info);
        }
    }

    /// <summary>
    /// Same four-way grouping as setEquipmentShopItems, without the normal/legendary split.
    /// </summary>
    void setRaidEquipmentShopItems(Rs2.Protocol.ShopItemInfo info)
    {
        EquipType.Value t = ShopItemCode.getEquipType(info.shopItemDataCode);
        if (EquipType.isMainWeapon(t))
        {
            raidEquipmentList.Add(EquipShopCategory.Weapon, info);
        }
        else if (EquipType.isSubWeapon(t))
        {
            raidEquipmentList.Add(EquipShopCategory.SubWeapon, info);
        }
        else if (EquipType.isGear(t))
        {
            raidEquipmentList.Add(EquipShopCategory.Defence, info);
        }
        else if (EquipType.isAccessary(t))
        {
            raidEquipmentList.Add(EquipShopCategory.Accessory, info);
        }
    }





    public uint adventureCoin { get;private set; }

    /// <summary>
    /// Stored in UTC and converted to local time on read. A value set here is converted back to
    /// UTC, so callers work in local time only.
    /// </summary>
    public DateTime totalwarTicketUseTime
	{
        get { return totalwarTicketUseTimeUTC.ToLocalTime(); }
        set { totalwarTicketUseTimeUTC = value.ToUniversalTime();}
	}
	
	public DateTime totalwarRefreshTime
	{
        get { return totalwarRefreshTimeUTC.ToLocalTime(); }
        set { totalwarRefreshTimeUTC = value.ToUniversalTime();}
	}

    public DateTime totalwarShopRefreshTime
    {
        get { return totalwarShopRefreshTimeUTC.ToLocalTime(); }
        set { totalwarShopRefreshTimeUTC = value.ToUniversalTime();}
    }

	/// <summary>
	/// Clamps to MAX_TOTALWAR_TICKET_COUNT after adding. For example, 999990 plus 20 ends at
	/// 999999.
	/// </summary>
	public void increaseTotalwarTicket(uint amount)
	{
		totalwarTicket += amount;

		if(totalwarTicket >= MAX_TOTALWAR_TICKET_COUNT)
		{
			totalwarTicket = MAX_TOTALWAR_TICKET_COUNT;
		}
	}

    /// <summary>
    /// Charge count is used up before the ticket count, so tickets only decrease once
    /// totalwarTicketChargeCount is zero.
    /// </summary>
    public void useTotalWarTicket()
    {
        if(totalwarTicketChargeCount > 0)
        {
            totalwarTicketChargeCount--;
            return;
        }

        totalwarTicket--;
    }

    /// <summary>
    /// Checks charges only; hasEnoughTotalWarTicket checks the ticket count separately.
    /// </summary>
    public bool hasEnoughTotalWarChargeCount()
    {
        return (totalwarTicketChargeCount > 0);
    }
	
    public bool hasEnoughTotalWarTicket()
    {
        return (totalwarTicket > 0);
    }

}
}
