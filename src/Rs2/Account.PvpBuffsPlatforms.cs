/*
 * Keeps part of the Account singleton's client-side state: received and sent friend requests, PvP
 * rank and ticket info, auto-play settings, lobby buffs and game events, linked login platforms,
 * push options, account withdrawal and chat notices. Most request methods call a SessionManager
 * method whose lambda stores the response in a private field, then runs the caller's callback and,
 * in several of them, the session's cb continuation afterwards. Some requests skip the server
 * while cached data is still fresh, judged by an update time plus friendUpdateTerm or by the PvP
 * ticket timer. Auto settings are forwarded to autoSkills, after a stage type is mapped to an
 * AutoValueType.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Rs2
{
	using Protocol;

	public partial class Account : Singleton<Account>
	{
		// 친구 요청 받은 목록
		public void reqFriendRequestedList( Action callback = null, bool force = false )
		{
			// A full reload happens when forced, when the cache is empty, or when friendUpdateTerm
			// has passed since the last update; otherwise only new requests are fetched and merged
			// into the cache.
			if ( force || 0 >= _requestedFriends.Count || DateTimeUtil.isPassedMoreTime( requestedFriendUpdateTime, friendUpdateTerm ) )
				MonoSingleton<SessionManager>.instance.getFriendRequestedList( id, (result, friends, cb) =>
					{
						if ( result == RequestResultCode.SUCCESS )
						{
							requestedFriendUpdateTime = friends.updateTime;
							// On a full reload the dictionary is created or cleared before
							// refilling, so requests the server no longer returns are removed.
							if ( _requestedFriends == null )
								_requestedFriends = new Dictionary<ulong, FriendAccountInfo>();
							else
								_requestedFriends.Clear();
							foreach ( var kv in friends.friendMap )
								_requestedFriends.Add( kv.Key, kv.Value );
						}

						// The caller's callback runs whether or not the request succeeded, and
						// always before the session's cb.
						if ( callback != null )
							callback();

						if ( cb != null )
							cb();
					});
			else
				MonoSingleton<SessionManager>.instance.getNewFriendRequestedList( id, (result, friends, cb) =>
					{
						if ( result == RequestResultCode.SUCCESS )
						{
							requestedFriendUpdateTime = friends.updateTime;
							// Indexer assignment overwrites entries with an existing key instead
							// of throwing, and keeps cached entries that are missing from this
							// partial response.
							foreach ( var kv in friends.friendMap )
								_requestedFriends[kv.Key] = kv.Value;
						}

						if ( callback != null )
							callback();

						if ( cb != null )
							cb();
					});
		}

		// 친구 요청을 보낸 목록
		public void reqFriendRequestListByMe( Action callback = null, bool force = false )
		{
			// Uses the same freshness rule as received requests, but when the cache is fresh no
			// request is sent and callback runs at once.
			if ( force || 0 >= _requestFriendsByMe.Count || DateTimeUtil.isPassedMoreTime( requestFriendByMeUpdateTime, friendUpdateTerm ) )
				MonoSingleton<SessionManager>.instance.getFriendRequestedListByMe( id, (result, info, cb) =>
					{
						// 보낸 요청 정보 갱신
						if ( result == RequestResultCode.SUCCESS )
						{
							// The cached map is replaced by the response's map object, not merged
							// into the old one.
							_requestFriendsByMe = info.friendMap;
							requestFriendByMeUpdateTime = info.updateTime;
						}

						if ( callback != null )
							callback();

						if ( cb != null )
							cb();
					});
			else if ( callback != null )
				callback();
		}
		/// <summary>
		/// Assigns sendTime only for keys in _friends that also appear in friends; ids that are not
		/// cached friends are ignored.
		/// </summary>
		public void updateFriendsSendFatigueTime( DateTime sendTime, HashSet<ulong> friends )
		{
			var kvIter = _friends.GetEnumerator();
			while ( kvIter.MoveNext() )
			{
				ulong key = kvIter.Current.Key;
				FriendAccountInfo value = kvIter.Current.Value;

				if ( friends.Contains( key ) )
					value.sendTime = sendTime;
			}
		}

		public bool isFullEquip()
		{
			return inventory.isFull();
		}

		public bool isFullPrefix()
		{
			return prefixInventory.isFull();
		}

		private PvPMyInfo _pvpRankInfo;

		// Pvp순위 정보
		public PvPMyInfo pvpRankInfo
		{
			get { return _pvpRankInfo; }
			set { _pvpRankInfo = value; }
		}

		// 보상 수령 가능 여부
		public bool hasPvpWinReward { get; private set; }

		public bool noticeAfterClearAnimation { get; private set; }

		// 이전 시즌의 pvp랭킹 보상
		public DataCode.Value prevPvpRankRewardCode { get; private set; }

		/// <summary>
		/// Tickets at 5 or more never trigger a refresh. For example, if the term were 30 minutes
		/// and ticketUpdateTimeUTC were 10:00, then at 10:30 server time or later the rest time is
		/// zero or less, and this returns true.
		/// </summary>
		public bool shouldUpdateTicketCount()
		{
			if ( pvpRankInfo.ticket < 5 )
			{
				var restTime = getRestTimeTicketUpdate();
				return restTime.TotalMilliseconds <= 0;
			}

			return false;
		}

		public TimeSpan getRestTimeTicketUpdate()
		{
			// The refill moment is the last ticket update plus PVP_TICKET_UPDATE_TERM minutes; the
			// result turns negative once that moment has passed.
			var end = pvpRankInfo.ticketUpdateTimeUTC.AddMinutes( Common.PVP_TICKET_UPDATE_TERM );
			var result = end - TimeManager.serverTimeUTC;
			return result;
		}

		// Pvp순위 정보 가져오기
		public void reqMyPvPRank( Action callback, bool force = false, bool noticeAfterClearAni = false )
		{
			// Outside PvP time no request is sent, but callback still runs so callers can
			// continue.
			if ( !TimeManager.isValidPvPTime )
			{
				if ( callback != null )
					callback();

				return;
			}

			// With cached info and no force, only the lighter mini request is made, and only when
			// a ticket refill is due; it patches just the ticket count and its update time.
			if ( force == false && pvpRankInfo != null )
			{
				if ( Account.instance.shouldUpdateTicketCount() )
				{
					Account account = Account.instance;
					MonoSingleton<SessionManager>.instance.getPvPInfoMini( account.id, account.activeAvatar.id, ( result, info, cb ) =>
					{
						if ( result == RequestResultCode.SUCCESS )
						{
							pvpRankInfo.ticket = info.ticket;
							pvpRankInfo.ticketUpdateTimeUTC = info.ticketUpdateTimeUTC;
						}

						if ( callback != null )
							callback();

						if ( cb != null )
							cb();
					} );
				}
				else
				{
					if ( callback != null )
						callback();
				}
			}
			else
			{
				// The full fetch runs when forced or when nothing is cached yet. On failure both
				// continuations run and the cached info stays unchanged.
				MonoSingleton<SessionManager>.instance.getPvPInfo( id, activeAvatar.id, (result, info, cb) =>
					{
						if ( result != RequestResultCode.SUCCESS )
						{
							if ( callback != null )
								callback();

							if ( cb != null )
								cb();

							return;
						}

						// The info, and the win bonus the server gave since the last one.
						onPvPMyInfo( result, info, cb, noticeAfterClearAni, callback );

						// cb is invoked here after onPvPMyInfo returns; onPvPMyInfo also receives
						// cb.
						if ( cb != null )
							cb();
					});
			}
		}

		// 자동 설정 변수 가져오기
		public bool isUseAutoSkill( AutoValueType valueType )
		{
			return autoSkills.isUseAutoSkill( valueType );
		}

		// 자동 설정 변수 저장하기
		public void saveAutoSkill( AutoValueType valueType, bool value )
		{
			autoSkills.saveAutoSkill( valueType, value );
		}

		/// <summary>
		/// TotalWar always reports auto-move, and stage types that map to Boundary have no
		/// auto-move setting, so they report false.
		/// </summary>
		public bool isUseAutoMove( StageType.Value stageType )
		{
			if ( stageType == StageType.Value.TotalWar )
				// 보스는 원정 자동설정을 통해 결정
				return true;

			var valueType = AutoValues.getAutoValueType( stageType );
			if ( valueType == AutoValueType.Boundary )
				return false;

			return isUseAutoMove( valueType );
		}

		public bool isUseAutoMove( AutoValueType valueType )
		{
			return autoSkills.isUseAutoMove( valueType );
		}

		/// <summary>
		/// Saving for a stage type that maps to Boundary is silently ignored.
		/// </summary>
		public void saveAutoMove( StageType.Value stageType, bool value )
		{
			var valueType = AutoValues.getAutoValueType( stageType );
			if ( valueType == AutoValueType.Boundary )
				return;

			saveAutoMove( valueType, value );
		}

		public void saveAutoMove( AutoValueType valueType, bool value )
		{
			autoSkills.saveAutoMove( valueType, value );
		}

		// 로비에서 보여지는 버프
		public List<BuffInfo> buffList { get { return _buffList; } }

		/// <summary>
		/// 로비에서 보여지는 버프 (스케쥴 클리어 포인트 버프)을 서버에서 받아오는 일을
		/// 패킷을 1개로 줄이기 위해서 GameEvent 패킷으로 합침
		/// </summary>
		public void reqGetAccountBuffs( BuffIconListInLobby buffIconList, Action callback = null )
		{
			// The result code is not checked, and the session's cb is not invoked here; a null
			// buffIconList skips only the icon refresh.
			MonoSingleton<SessionManager>.instance.getAccountBuffs( id, ( result, list, cb ) =>
			 {
				 _buffList = list.buffList;
				 if ( buffIconList != null )
					 buffIconList.initBuffList();

				 if ( callback != null )
					 callback();
			 } );
		}

		/// <summary>
		/// A linear search by buffCode that returns the first match, or null.
		/// </summary>
		BuffInfo getBuff( BuffInfo buff )
		{
			int count = _buffList.Count;
			for ( int i = 0; i < count; ++i )
				if ( _buffList[i].buffCode == buff.buffCode )
					return buffList[i];

			return null;
		}

		public void addBuff( BuffInfo buff )
		{
			// Buffs whose end time is at or before the current server time are dropped.
			var rest = buff.endTimeUTC.Subtract( TimeManager.serverTimeUTC );
			if ( rest.Ticks <= 0 )
				return;

			var current = getBuff( buff );
			// A buff with an already known code only updates endTime on the existing entry, so no
			// duplicate is added.
			if ( current != null )
				current.endTime = buff.endTime;
			else
				_buffList.Add( buff );

			// 버프 아이콘 알림 갱신
			if ( MonoSingleton<BuffIconListInLobby>.hasInstance() )
				MonoSingleton<BuffIconListInLobby>.instance.refreshBuffList();
		}

		/// <summary>
		/// 클리어 포인트 증가 이벤트 등 사용
		/// </summary>
		public List<GameEvent> gameEventInfoList { get { return _gameEventList; } }

		/// <summary>
		/// Like the buff request, this replaces _gameEventList without checking the result and does
		/// not invoke cb.
		/// </summary>
		public void reqGetGameEvents( BuffIconListInLobby buffIconList, Action callback = null )
		{
			MonoSingleton<SessionManager>.instance.getGameEvents( (result, list, cb) =>
			 {
				 _gameEventList = list.eventList;

				 if ( buffIconList != null )
					 buffIconList.initBuffList();

				 if ( callback != null )
					 callback();
			 });
		}

		public bool isRaidEvent()
		{
			// Disabled events are skipped; the first enabled event with a raid-event buff code
			// gives true.
			for ( int i = 0; i < _gameEventList.Count; ++i )
			{
				if ( ! _gameEventList[i].isEnabled() )
					continue;

				if ( ContentHelper.Etc.isRaidEventBuffCode( _gameEventList[i].buffDataCode ) )
					return true;
			}

			return false;
		}

		public List<Rs2AppInfo.PlatformCode> linkedPlatforms { get; private set; }

		public void setLinkedPlatforms( List<Rs2AppInfo.PlatformCode> platforms )
		{
			linkedPlatforms = platforms;
		}

		public void addLinkedPlatform( Rs2AppInfo.PlatformCode platform )
		{
			// Creates the list lazily and keeps it free of duplicates.
			if ( isPlatformLinked( platform ) == false )
			{
				if ( linkedPlatforms == null )
					linkedPlatforms = new List<Rs2AppInfo.PlatformCode>();

				linkedPlatforms.Add( platform );
			}
		}

		public Rs2AppInfo.PlatformCode getCurrentLinkedPlatform()
		{
			// Reads the auto-login platform from Settings rather than from linkedPlatforms.
			return Settings.getAutoLoginPlatform();
		}

		public bool isDefaultPlatformLinked()
		{
			// Counts as default-linked when either googlePlus or gameCenter is in the list.
			return isPlatformLinked( Rs2AppInfo.PlatformCode.googlePlus ) || isPlatformLinked( Rs2AppInfo.PlatformCode.gameCenter );
		}

		public bool isPlatformLinked( Rs2AppInfo.PlatformCode platform )
		{
			if ( linkedPlatforms == null )
				return false;

			return linkedPlatforms.FindIndex( ( p ) => p == platform ) >= 0;
		}

		public bool isAnyPlatformLinked()
		{
			return linkedPlatforms != null && linkedPlatforms.Count > 0;
		}

        public void withdrawAccount(Action callback)
        {
            // The outcome is not inspected and no local state is changed; callback runs first,
            // then cb.
            MonoSingleton<SessionManager>.instance.withdrawAccount(
                Account.instance.id,
                (result, publicResult, cb) =>
                {
                    if (callback != null)
                        callback();

                    if (cb != null)
                        cb();
                });
        }

		// 푸쉬 옵션
		public PushOptionInfo pushOptions { get; private set; }

		public void setPushOptions( PushOptionInfo optionInfo )
		{
			pushOptions = optionInfo;
		}

		public void reqChatNotice( Action callback = null )
		{
			MonoSingleton<SessionManager>.instance.getChatNotice( (result, list, cb) =>
			 {
				 // Both success codes update the notice list; any other result keeps the previous
				 // list, but callback still runs.
				 if ( result == RequestResultCode.SUCCESS || result == RequestResultCode.SUCCESS_AND_PUBLIC_INFOS )
				 {
					 _chatNoticeDataList = list.list;
				 }

				 if ( callback != null )
					 callback();
			 } );
		}

	}

}
