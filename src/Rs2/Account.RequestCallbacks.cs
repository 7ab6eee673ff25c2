/*
 * Handle the server's replies for the Account singleton. Each handler first checks the result code
 * with SessionManager.isOK. On failure it passes the code and the retry action to
 * requestErrorAction. On success it copies the reply into account state and then usually runs an
 * optional completion callback. Some handlers chain a second request and resume the caller only
 * when that one finishes.
 */
using Rs2.Protocol;
using System;
using System.Collections.Generic;

namespace Rs2
{
    public partial class Account : Singleton<Account>
    {
        /// <summary>
        /// The completion callback sits outside the if/else, so it runs after either the error
        /// handler or the state update. This differs from most handlers below, which call it only
        /// on success.
        /// </summary>
        private void OnReqGetShopBonusInfoResult(RequestResultCode requestResultCode, ShopBonusInfo value, Action retryCallback, Action callback)
        {
          if (!SessionManager.isOK(requestResultCode))
          {
            MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
          }
          else
          {
            // Both mileage maxima are fixed at 100 and set before the point values from the reply
            // are applied.
            this.setNormalMileageMax(100);
            this.setPremiumMileageMax(100);
            this.setNormalMileagePoint(value.normalMileage);
            this.setPremiumMileagePoint(value.premiumMileage);
            this.normalSupporterCouponTimeInterval = value.normalSupporterCouponTimeInterval;
            this.premiumSupporterCouponTimeInterval = value.premiumSupporterCouponTimeInterval;
            // The buy times are recorded under the free supporter summon property keys, one for
            // normal and one for premium.
            this.addShopBonusReceivedTime(PropertyTable.freeNormalSupporterSummon, value.normalBuyTime);
            this.addShopBonusReceivedTime(PropertyTable.freePremiumSupporterSummon, value.premiumBuyTime);
          }
          if (callback == null)
            return;
          callback();
        }

        /// <summary>
        /// On success the stored season event shop list is replaced by the reply's list. No
        /// completion callback is taken.
        /// </summary>
        private void OnReqGetSeasonEventShopInfo(RequestResultCode requestResultCode, SeasonEventCommonList value, Action retryCallback)
        {
            if (!SessionManager.isOK(requestResultCode))
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
            else
                this.seasonEventShopInfo = value.list;
        }

        /// <summary>
        /// A successful reward reply only clears the shouldCBTSurvey flag. The reward payload
        /// itself is not read here.
        /// </summary>
        private void OnReqEnqueteRewardResult(RequestResultCode requestResultCode, EnqueteReward result, Action retryCallback)
        {
            if (!SessionManager.isOK(requestResultCode))
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
            else
                this.shouldCBTSurvey = false;
        }

        /// <summary>
        /// updateRouletteTime runs before the new roulette info is stored. Like the shop bonus
        /// handler, the callback runs on both the failure and success paths.
        /// </summary>
        private void OnReqGetAccountRouletteInfoResult(RequestResultCode requestResultCode, AccountRouletteInfo value, Action retryCallback, Action callback)
        {
          if (!SessionManager.isOK(requestResultCode))
          {
            MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
          }
          else
          {
            this.updateRouletteTime();
            this._rouletteInfo = value;
          }
          if (callback == null)
            return;
          callback();
        }

        private void OnReqSetRepresentativeSupporter(RequestResultCode requestResultCode, RepresentSupporterInfo result, Action retryCallback, Action callback)
        {
          if (!SessionManager.isOK(requestResultCode))
          {
            MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
          }
          else
          {
            RepresentSupporterInfo r = result;
            // The supporter code is built from the reply's supporterId and grade. The same code is
            // used for the lookup below.
            this.setRepresentativeSupporter(NpcCode.getDataCode(r.supporterId, r.grade), r.experience);
            // If supporters are loaded, the choice is also pushed to the server along with the
            // supporter's base battle power. The callback then waits for that second request to
            // succeed. With no supporters loaded, the callback runs immediately.
            if (this._supporters.Count > 0)
            {
                Supporter unitAvatarParameter = this.getSupporter(NpcCode.getDataCode(r.supporterId, r.grade));
                if (unitAvatarParameter != null)
                {
                    DataCode.Value dataCode = unitAvatarParameter.dataCode;
                    int battlePower = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(unitAvatarParameter);
                    // Errors from this second request go through requestErrorAction with their own
                    // retry action, and the callback is not run.
                    MonoSingleton<SessionManager>.instance.setRepresentSupporter(this.id, dataCode, battlePower, (Action<RequestResultCode, PublicResult, Action>)((requestResultCode2, result2, retryCallback2) =>
                    {
                      if (!SessionManager.isOK(requestResultCode2))
                        MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode2, retryCallback2);
                      else if (callback != null)
                        callback();
                    }));
                }
            }
            else
            {
              if (callback == null)
                return;
              callback();
            }
          }
        }

        /// <summary>
        /// The caller supplies the supporter and its code. The experience comes from
        /// supporter.currentExperience, and the PublicResult payload is not read.
        /// </summary>
        private void OnReqSetRepresentativeSupporterEx(RequestResultCode requestResultCode, PublicResult result, DataCode.Value npcCode, Supporter supporter, Action retryCallback, Action callback)
        {
          if (!SessionManager.isOK(requestResultCode))
          {
            MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
          }
          else
          {
            this.setRepresentativeSupporter(npcCode, supporter.currentExperience);
            if (callback == null)
              return;
            callback();
          }
        }

        private void OnReqGetRepresentativeSupporterList(RequestResultCode requestResultCode, RepresentSupporterList result, Action retryCallback, Action callback)
        {
            if (!SessionManager.isOK(requestResultCode))
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
            else
            {
                // The friend supporter list is rebuilt from scratch on each reply. It is created
                // on first use and cleared on later replies.
                if (this._friendSupporterList == null)
                    this._friendSupporterList = new List<FriendSupporterData>();
                else
                    this._friendSupporterList.Clear();
                int count = result.list.Count;
                for (int i = 0; i < count; ++i)
                {
                  RepresentSupporterListInfo p = result.list[i];
                  // An entry is kept only if its account id is nonzero, its representative
                  // supporter id is nonzero, and the account is in _friends. For example, with
                  // three entries where one has account id 0 and one is not a friend, only one
                  // entry is added.
                  if (!(p.accountId == 0UL) && (int) p.representSupporterId != 0 && this._friends.ContainsKey(p.accountId))
                  {
                    FriendSupporterData friendSupporterData = new FriendSupporterData(p);
                    this._friendSupporterList.Add(friendSupporterData);
                  }
                }
              // Sorting happens once, after all entries are added, and before the callback runs.
              this.sortFriendSupporterList();
              if (callback != null)
                callback();
            }
        }

        private void OnReqMyGuildInfoResult(RequestResultCode result, MyGuildInfoResult value, Action retryCallback, bool shouldLockUI, Action callback)
        {
          if (!SessionManager.isOK(result))
          {
            MonoSingleton<SessionManager>.instance.requestErrorAction(result, retryCallback);
          }
          else
          {
            // A guildId of 0 means the account has no guild. In that case guildUpdateTime is reset
            // to DateTime.MinValue and the callback runs at once. Otherwise the update time is
            // stamped with server time, and the callback is handed on to reqGetGuildObjectAll.
            if (value.guildId != 0)
            {
              this.guildUpdateTime = TimeManager.serverTime;
              this.setMyGuildInfo(value);
              // The caller resumes only through the guild object request, so it waits for both
              // replies.
              this.reqGetGuildObjectAll(shouldLockUI, callback);
            }
            else
            {
              this.guildUpdateTime = DateTime.MinValue;
              this.setMyGuildInfo(value);
              if (callback == null)
                return;
              callback();
            }
          }
        }

        private void OnReqGetObjectAllResultResult(RequestResultCode requestResultCode, GetObjectAllResult result, Action retryCallback, Action callback)
        {
          if (!SessionManager.isOK(requestResultCode))
          {
            MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
          }
          else
          {
            // A null reply or object list returns early without calling callback, so waiting
            // callers are not resumed; an empty list is stored as a guild with no objects.
            if (result == null)
              return;
            if (result.list == null)
              return;
            // The object list is written into the current guild's guildInfo, which is set by
            // setMyGuildInfo earlier.
            this.guild.guildInfo.setGuildObjectInfo(result.list);
            if (callback == null)
              return;
            callback();
          }
        }

        private void OnReqMyGuildJoinRequestListResult(
          RequestResultCode result,
          GuildSimpleList value,
          Action retryCallback,
          Action callback)
        {
            if (!SessionManager.isOK(result))
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(result, retryCallback);
            }
            else
            {
                // The reply's guilds are appended to joinRequestedGuildList. This handler does not
                // clear or create that list.
                this.joinRequestedGuildList.AddRange((IEnumerable<GuildSimpleInfo>)value.list);
                if (callback == null)
                  return;
                callback();
            }
        }

        private void OnReqApplicantListResult(
          RequestResultCode result,
          GuildMemberResult value,
          Action retryCallback,
          Action callback)
        {
          if (!SessionManager.isOK(result))
          {
            MonoSingleton<SessionManager>.instance.requestErrorAction(result, retryCallback);
          }
          else
          {
            // The applicant list is created on first use and cleared otherwise, so it holds only
            // the latest reply's members.
            if (this.joinRequestUserList == null)
              this.joinRequestUserList = new List<GuildMemberInfo>();
            else
              this.joinRequestUserList.Clear();
            this.joinRequestUserList.AddRange((IEnumerable<GuildMemberInfo>)value.memberList);
            if (callback == null)
              return;
            callback();
          }
        }
    }
}
