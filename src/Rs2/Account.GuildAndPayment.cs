/*
 * Holds the account's guild state, guild coin and currency balances, and answers whether the
 * player can pay for something. Guild request methods pass this account's id, and the current
 * guild id where one is needed, to the SessionManager singleton. Each reply arrives in a lambda
 * that filters on the result code and forwards to the class's result handlers before calling the
 * caller's callback. Currency methods clamp their values: increases stop at a PropertyTable
 * maximum and decreases stop at zero. gain, use, hasEnoughPayment and notEnoughPaymentMessage map
 * a consumable type or payment method to the matching per-currency method or message.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using Rs2;
using Rs2.Protocol;


namespace Rs2
{
public partial class Account : Singleton<Account>
{
    #region Guild
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void setGuildAttendance(DateTime sTime)
    {
        // Does nothing when there is no guild or no member list; only the first member whose
        // accountId equals this account's id gets the new time, after which the loop returns.
        if (null != guild && null != guild.guildMembers)
        {
            List<GuildMemberInfo> memberList = guild.guildMembers;
            for (int i = 0; i < memberList.Count; i++)
            {
                GuildMemberInfo memberInfo = memberList[i];
                if (memberInfo.accountId == id)
                {
                    memberInfo.updateTime = sTime;
                    return;
                }
            }
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void reqGetMyGuildInfo(System.Action callback, bool shouldLockUI)
    {
        // The lambda adds shouldLockUI and the caller's callback to the reply's result, info and
        // act values, so OnReqMyGuildInfoResult receives all five.
        MonoSingleton<SessionManager>.instance.getMyGuildInfo
            (
                id,
                (result, info, act) => OnReqMyGuildInfoResult(result, info, act, shouldLockUI, callback),
                shouldLockUI
            );
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void reqGetGuildObjectAll(bool shouldLockUI, System.Action callback = null)
    {
        // Reads guild.guildId directly, so guild must be set before this is called; the optional
        // callback is passed on to OnReqGetObjectAllResultResult, not invoked here.
        MonoSingleton<SessionManager>.instance.getObjectAll
            (
                id,
                guild.guildId,
                (result, objectInfo, act) => OnReqGetObjectAllResultResult(result, objectInfo, act, callback),
                shouldLockUI
            );
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void reqJoinRequestedGuilds(System.Action callback)
    {
        // The list is created up front so that the Count check below cannot fail on null.
        if (null == joinRequestedGuildList)
        {
            joinRequestedGuildList = new List<GuildSimpleInfo>();
        }

        // A non-empty list acts as a cache: the callback runs at once and no request is sent. An
        // empty list, whether never fetched or fetched with no entries, sends a new request on
        // every call.
        if (0 < joinRequestedGuildList.Count)
        {
            if (null != callback)
            {
                callback();
            }
            return;
        }

        MonoSingleton<SessionManager>.instance.getApplylistPersonal(
            id,
            (result, requestJoinResult, act) =>
            {
                switch (result)
                {
                    case RequestResultCode.none_error:
                        {
                            // The null check is repeated because the list is read again when the
                            // reply arrives, not when the request was sent.
                            if (null == joinRequestedGuildList)
                            {
                                joinRequestedGuildList = new List<GuildSimpleInfo>();
                            }
                            // The handler gets a null callback here, so the caller's callback runs
                            // only once, below, after the invalid entries are removed.
                            OnReqMyGuildJoinRequestListResult(result, requestJoinResult, act, null);

                            // Entries whose isValid() is false are removed in place. Decrementing
                            // i after RemoveAt re-checks the index the next element shifts into:
                            // with [valid, invalid, invalid], i=1 removes the first invalid entry,
                            // i returns to 1, and the second invalid entry is checked and removed
                            // as well.
                            for (int i = 0; i < joinRequestedGuildList.Count; i++)
                            {
                                if (!joinRequestedGuildList[i].isValid())
                                {
                                    joinRequestedGuildList.RemoveAt(i);
                                    --i;
                                }
                            }
                        }
                        break;
                }

                // The callback runs for every result code, errors included, so it does not tell
                // the caller whether the list was refreshed.
                if (null != callback)
                {
                    callback();
                }
            }
        );
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void reqGetRequestJoinUserList(System.Action callback)
    {
        // Like reqGetGuildObjectAll, this reads guild.guildId and needs guild to be non-null.
        MonoSingleton<SessionManager>.instance.getApplyListGuild(
            id,
            guild.guildId,
            (result, requestList, act) =>
            {
                // Only none_error calls the handler and the callback; for any other result code
                // the callback is never invoked, so callers waiting on it do not continue.
                switch (result)
                {
                    case RequestResultCode.none_error:
                        OnReqApplicantListResult(result, requestList, act, null);
                        if (null != callback)
                        {
                            callback();
                        }
                        break;
                }
            }
        );
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public GuildMemberInfo getGuildMemberInfo(GuildHistory.HistoryType type, ulong accountId)
    {
        // Returns null when there is no guild, the guild is not valid, the history type is not
        // handled, or no account matches.
        if (null == guild)
        {
            return null;
        }

        if (!guild.isValid)
        {
            return null;
        }

        // For Join the account is searched among the applicants in joinRequestUserList. For the
        // five membership-change types it is searched in guild.guildMembers. Every other type
        // returns null.
        if (type == GuildHistory.HistoryType.Join)
        {
			if (null != joinRequestUserList)
			{
				for (int i = 0; i < joinRequestUserList.Count; ++i)
				{
					GuildMemberInfo memberInfo = joinRequestUserList[i];
					if (memberInfo.accountId == accountId)
					{
						return memberInfo;
					}
				}
			}

			return null;
		}
		else if (type == GuildHistory.HistoryType.Leave
			|| type == GuildHistory.HistoryType.Deport
			|| type == GuildHistory.HistoryType.AppointManager
			|| type == GuildHistory.HistoryType.AppointSubManager
			|| type == GuildHistory.HistoryType.ReleaseSubManager)
		{
			List<GuildMemberInfo> members = guild.guildMembers;
			if (null == members)
			{
				return null;
			}

			for (int i = 0; i < guild.guildMembers.Count; ++i)
			{
				if (members[i].accountId == accountId)
				{
					return members[i];
				}
			}

			return null;
		}
        
        return null;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    long currentlyGuildHistoryIdx()
    {
        // The result is the idx of the last history entry, or 0 when the list is null or empty.
        // Each pass assigns the same last element, so three entries with idx 4, 7, 9 give 9. guild
        // must be non-null.
        long histroyIndex = 0;

        List<GuildHistory> histories = guild.guildHistories;
        if (null != histories)
        {
            for (int i = 0; i < histories.Count; ++i)
            {
                histroyIndex = histories[histories.Count - 1].idx;
            }
        }

        return histroyIndex;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void setGuildCoin(uint n)
    {
        // Values above countMaxGuildCoin are stored as the cap. For example, with a cap of 1000,
        // setGuildCoin(1500) stores 1000.
        if (n <= PropertyTable.countMaxGuildCoin)
        {
            guildCoin = n;
        }
        else
        {
            guildCoin = PropertyTable.countMaxGuildCoin;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void increaseGuildCoin(uint n)
    {
        // Reaching or passing the cap stores the cap. With a cap of 1000 and 900 held, adding 100
        // gives 1000 through the else branch, and adding 50 gives 950.
        if (guildCoin + n < PropertyTable.countMaxGuildCoin)
        {
            guildCoin += n;
        }
        else
        {
            guildCoin = PropertyTable.countMaxGuildCoin;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void decreaseGuildCoin(uint n)
    {
        // Never goes below zero. Asking for more than is held sets the balance to 0 and drops the
        // shortfall, so 30 held minus 50 leaves 0. Callers that must not allow partial payment
        // check hasEnoughGuildCoin first.
        if (hasEnoughGuildCoin(n))
        {
            guildCoin -= n;
        }
        else
        {
            guildCoin = 0;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool hasEnoughGuildCoin(uint n)
    {
        return guildCoin >= n;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void setGuildTotalWarCompeteRewardTime(DateTime date)
    {
        guildTotalWarCompeteRewardDate = date;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void checkGuildName(ulong guildId, string guildName, System.Action callback)
    {
        // Uses the singleton's id, not a parameter. The callback runs only when findGuild reports
        // not_found; any other result, including a found guild, produces no callback.
        MonoSingleton<SessionManager>.instance.findGuild(Singleton<Account>.instance.id,
                    guildName, (result, info, act) => {

                        switch (result)
                        {
                            case RequestResultCode.not_found:
                                {
                                    if (null != callback)
                                    {
                                        callback();
                                    }
                                }
                                break;
                        }
                    });
    }
    #endregion

    #region Equip Management
    /// <summary>
    /// Gets the equipable current member.
    /// </summary>
    /// <returns>The equipable member.</returns>
    /// <param name="item">Item.</param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public List<AvatarBase> getEquipableCurrentMember(EquipmentItem item)
    {
        // activeAvatar is used without a null check, unlike the two supporters. Results follow the
        // order active avatar, main supporter, sub supporter. Each candidate must pass both
        // canEquip and CheckLevel at its current level.
        List<AvatarBase> equipableMember = new List<AvatarBase>();
        if (item.canEquip(activeAvatar) && item.CheckLevel(activeAvatar.currentLevel))
        {
            equipableMember.Add(activeAvatar);
        }

        if (mainSupporter != null && item.canEquip(mainSupporter) && item.CheckLevel(mainSupporter.currentLevel))
        {
            equipableMember.Add(mainSupporter);
        }

        if (subSupporter != null && item.canEquip(subSupporter) && item.CheckLevel(subSupporter.currentLevel))
        {
            equipableMember.Add(subSupporter);
        }

        return equipableMember;
    }

    /// <summary>
    /// Gets the equipable member.
    /// </summary>
    /// <returns>The equipable member.</returns>
    /// <param name="item">Item.</param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public List<Supporter> getEquipableSupporters(EquipmentItem item)
    {
        List<Supporter> equipableSupporters = new List<Supporter>();
        // Walks every value of _supporters, not only the two assigned supporters, and keeps those
        // passing the same two checks in enumeration order.
        var supporterEnumertor = _supporters.GetEnumerator();
        while (supporterEnumertor.MoveNext())
        {
            var supporter = supporterEnumertor.Current.Value;
            if (!item.canEquip(supporter) || !item.CheckLevel(supporter.currentLevel))
                continue;

            equipableSupporters.Add(supporter);
        }

        return equipableSupporters;
    }
    #endregion

	#region Currency
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void gain(ConsumableItemType.Value type, uint amount)
    {
        // Types without a case are ignored. Shoes changes the active avatar's fatigue rather than
        // an account balance.
        switch (type)
        {
            case ConsumableItemType.Value.Shoes:
                activeAvatar.increaseFatigue(amount);
                break;
            case ConsumableItemType.Value.RaidTicket:
                increaseRaidTicket(amount);
                break;
            case ConsumableItemType.Value.Gold:
                increaseGold(amount);
                break;
            case ConsumableItemType.Value.Cash:
                increaseCash(amount);
                break;
            case ConsumableItemType.Value.SubCash:
                increaseSubCash(amount);
                break;
            case ConsumableItemType.Value.TotalwarTicket:
                increaseTotalwarTicket(amount);
                break;
            case ConsumableItemType.Value.CashPoint:
                increaseCashPoint(amount);
                break;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void use(ConsumableItemType.Value type, uint amount)
    {
        // Handles fewer types than gain: TotalwarTicket and CashPoint have no case here and are
        // ignored.
        switch (type)
        {
            case ConsumableItemType.Value.Shoes:
                activeAvatar.decreaseFatigue(amount);
                break;
            case ConsumableItemType.Value.RaidTicket:
                decreaseRaidTicket(amount);
                break;
            case ConsumableItemType.Value.Gold:
                decreaseGold(amount);
                break;
            case ConsumableItemType.Value.Cash:
                decreaseCash(amount);
                break;
            case ConsumableItemType.Value.SubCash:
                decreaseSubCash(amount);
                break;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool hasEnoughPayment(PaymentMethod payment, uint amount)
    {
        // The TotalTicket check does not take the amount into account.
        switch (payment)
        {
            case PaymentMethod.Gold:
                return hasEnoughGold(amount);
            case PaymentMethod.Cash:
                return hasEnoughCash(amount);
            case PaymentMethod.SubCash:
                return hasEnoughSubCash(amount);
            case PaymentMethod.WeaponShard:
                return hasEnoughWeaponShard(amount);
            case PaymentMethod.ArmorShard:
                return hasEnoughArmorShard(amount);
            case PaymentMethod.AccessoryShard:
                return hasEnoughAccessoryShard(amount);
            case PaymentMethod.AdventureCoin:
                return hasEnoughAdventurCoin(amount);
            case PaymentMethod.RaidTicket:
                return hasEnoughRaidTicket(amount);
            case PaymentMethod.TotalTicket:
                return hasEnoughTotalWarTicket();
            case PaymentMethod.GuildCoin:
                return hasEnoughGuildCoin(amount);
            case PaymentMethod.RaidCoin:
                return hasEnoughRaidCoin(amount);
            case PaymentMethod.ReflectingShard:
                return hasEnoughReflectingShard(amount);
        }

        // A method with no case whose int value is strictly between 100 and 500 is treated as fish
        // and checked with the method itself. For example, 250 goes to hasEnougFish, while 100 and
        // 500 do not. Anything else returns true, so an unrecognised method never blocks payment.
        if (100 < (int)payment && 500 > (int)payment)
        {
            return hasEnougFish(payment, amount);
        }

        return true;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void notEnoughPaymentMessage(PaymentMethod payment, System.Action<MessageBoxAction> callback = null)
    {
        // Methods with no case here, such as RaidTicket and TotalTicket, reach default. They get
        // the fish message only if their value lies in 101–499; otherwise no box is shown and the
        // callback is never called.
        switch (payment)
        {
            case PaymentMethod.Gold:
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_gold"), callback);
                break;
            case PaymentMethod.Cash:
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_cash"), callback);
                break;
            case PaymentMethod.SubCash:
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_subcash"), callback);
                break;
            case PaymentMethod.WeaponShard:
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_weapon_manashard"), callback);
                break;
            case PaymentMethod.ArmorShard:
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_armor_manashard"), callback);
                break;
            case PaymentMethod.AccessoryShard:
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_accessory_manashard"), callback);
                break;
            case PaymentMethod.AdventureCoin:
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_adventurecoin"), callback);
                break;
            case PaymentMethod.GuildCoin:
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_guildcoin"), callback);
                break;
            case PaymentMethod.RaidCoin:
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_raidcoin"), callback);
                break;
            case PaymentMethod.ReflectingShard:
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_reflectingshard"), callback);
                break;
            default:
                if (100 < (int)payment && 500 > (int)payment)
                {
                    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_fish"), callback);
                }
                break;
        }
    }

    #region Gold
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void setGold(uint n)
    {
        // Unlike setGuildCoin, this stores n without clamping to countMaxGold.
        gold = n;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void increaseGold(uint n)
    {
        // The test subtracts n from the cap instead of adding n to gold. With a cap of 1000, 950
        // held and n of 100, 950 < 900 is false, so gold becomes 1000.
        if (gold < PropertyTable.countMaxGold - n)
        {
            gold += n;
        }
        else
        {
            gold = PropertyTable.countMaxGold;
        }
        // Quest progress and the platform achievement are updated after every increase with the
        // new total, even when gold was already at the cap.
        questMgr.updatedQuestInfo(new QuestUpdateInfo(QuestTargetType.OwnGoldAmount, false, gold));
        platformGameService.updateAchievement(new[] { PlatformAchievementType.GoldCount });
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void decreaseGold(uint n)
    {
        // Floors at zero as decreaseGuildCoin does, and sends no quest or achievement update.
        if (hasEnoughGold(n))
        {
            gold -= n;
        }
        else
        {
            gold = 0;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool hasEnoughGold(uint n)
    {
        return gold >= n;
    }
    #endregion

    #region Cash
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void setCash(uint n)
    {
        // Stored without clamping to countMaxCash.
        cash = n;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void increaseCash(uint n)
    {
        // Same cap test as increaseGold, but no quest or achievement update follows.
        if (cash < PropertyTable.countMaxCash - n)
        {
            cash += n;
        }
        else
        {
            cash = PropertyTable.countMaxCash;
        }
    }
	#endregion
    #endregion
}
}
