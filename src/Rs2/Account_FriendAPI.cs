/*
 * Keeps the account's three friend maps, all keyed by account id: current friends, requests
 * received and requests sent by this account. Public methods either start a server fetch through
 * SessionManager or edit a map directly after a single friend action. A fetch's reply comes back
 * to one of the on… handlers. Each handler passes a failed reply to requestErrorAction with its
 * retry callback. A successful reply is written through setFriends, setRequestedFriendList or
 * setFriendRequestListByMe. Full-list handlers other than onFriendListReloaded stamp an update
 * time from server time, while incremental handlers only merge.
 */
using Rs2;
using Rs2.Protocol;
using System;
using UnityEngine;

namespace Rs2
{
    public partial class Account : Singleton<Account>
    {
        // 전체 친구 리스트
        public void reqFriendList(System.Action callback = null)
        {
            // A full fetch runs when the list is empty or the refresh term has passed since the
            // last full fetch; otherwise only friends new since then are fetched and appended.
            if (0 >= _friends.Count || DateTimeUtil.isPassedMoreTime(friendUpdateTime, friendUpdateTerm))
                MonoSingleton<SessionManager>.instance.getFriendList(id, (requestResultCode, value, retryCallback) => onFriendList(requestResultCode, value, retryCallback, callback));
            else
                MonoSingleton<SessionManager>.instance.getNewFriendList(id, (requestResultCode, value, retryCallback) => onNextFriendList(requestResultCode, value, retryCallback, callback));
        }

        /// <summary>
        /// Fetches the whole friend list again, whatever the refresh term says.
        /// </summary>
        public void reqRefreshFriendList(System.Action callback = null)
        {
            // Its reply handler does not stamp friendUpdateTime, so a later reqFriendList still
            // measures the refresh term from the last full fetch that reqFriendList made. It also
            // runs the callback even after a failed reply.
            MonoSingleton<SessionManager>.instance.getFriendList(id, (requestResultCode, value, retryCallback) => onFriendListReloaded(requestResultCode, value, retryCallback, callback));
        }

        /// <summary>
        /// With replace the list holds only the given friends; otherwise they are added, an entry
        /// of an account already held replacing the old one.
        /// </summary>
        private void setFriends(System.Collections.Generic.List<Protocol.FriendAccountInfo> list, bool replace)
        {
            // Clearing first drops friends the server no longer returns. Keying by accountId means
            // a list holding the same id twice keeps the later entry; for example, [A, B, A']
            // leaves A' and B.
            if (replace)
                _friends.Clear();

            foreach (var friend in list)
                _friends[friend.accountId] = friend;
        }

        /// <summary>
        /// Follows the same replace-or-merge rule as setFriends, applied to requests received from
        /// other accounts.
        /// </summary>
        private void setRequestedFriendList(System.Collections.Generic.List<Protocol.FriendAccountInfo> list, bool replace)
        {
            if (replace)
                _requestedFriends.Clear();

            foreach (var friend in list)
                _requestedFriends[friend.accountId] = friend;
        }

        /// <summary>
        /// Unlike the other two setters this has no append mode, so every call rebuilds the map
        /// from the given list.
        /// </summary>
        private void setFriendRequestListByMe(System.Collections.Generic.List<Protocol.FriendAccountInfo> list)
        {
            _requestFriendsByMe.Clear();

            foreach (var friend in list)
                _requestFriendsByMe[friend.accountId] = friend;
        }

        public bool isFriend(ulong accountId)
        {
            return _friends.ContainsKey(accountId);
        }

        /// <summary>
        /// Null when no request from this account is held.
        /// </summary>
        public Protocol.FriendAccountInfo getRequestedFriend(ulong accountId)
        {
            Protocol.FriendAccountInfo info;
            _requestedFriends.TryGetValue(accountId, out info);
            return info;
        }

        /// <summary>
        /// An accepted request: the friend joins the friend list and leaves the requested list.
        /// A null info adds nothing.
        /// </summary>
        public void addFriend(Protocol.FriendAccountInfo info)
        {
            if (info == null)
                return;

            _friends[info.accountId] = info;
            _requestedFriends.Remove(info.accountId);
        }

        public void removeFriend(ulong accountId)
        {
            _friends.Remove(accountId);
        }

        public void removeRequestedFriend(ulong accountId)
        {
            _requestedFriends.Remove(accountId);
        }

        /// <summary>
        /// Records a request this account sent. A repeated id overwrites the earlier entry, and
        /// null is ignored.
        /// </summary>
        public void addFriendRequestListByMe(Protocol.FriendAccountInfo info)
        {
            if (info == null)
                return;

            _requestFriendsByMe[info.accountId] = info;
        }

        public void removeFriendRequestByMe(ulong accountId)
        {
            _requestFriendsByMe.Remove(accountId);
        }

        private void onFriendList(RequestResultCode requestResultCode, Protocol.FriendListInfo value, System.Action retryCallback, System.Action callback)
        {
            // On failure the list and friendUpdateTime stay as they were, the callback does not
            // run, and the retry callback is handed to requestErrorAction.
            if (!SessionManager.isOK(requestResultCode))
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                return;
            }

            // The time is stamped only on this full fetch, so the refresh term checked in
            // reqFriendList counts from here and incremental fetches never extend it.
            friendUpdateTime = TimeManager.serverTime;
            setFriends(value.list, true);

            // The callback runs only while a SquareManager instance exists or the multiplayer raid
            // manager reports a connection; otherwise the list is updated without notifying the
            // caller.
            if (MonoSingleton<SquareManager>.hasInstance() || MonoSingleton<MultiPlayRaidManager>.instance.isConnected)
            {
                if (callback != null)
                {
                    callback();
                }
            }
        }

        private void onNextFriendList(RequestResultCode requestResultCode, Protocol.FriendListInfo value, System.Action retryCallback, System.Action callback)
        {
            if (!SessionManager.isOK(requestResultCode))
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                return;
            }

            // The new friends are merged rather than replacing the list, and friendUpdateTime is
            // left unchanged.
            setFriends(value.list, false);

            if (MonoSingleton<SquareManager>.hasInstance() || MonoSingleton<MultiPlayRaidManager>.instance.isConnected)
            {
                if (callback != null)
                {
                    callback();
                }
            }
        }

        private void onFriendListReloaded(RequestResultCode requestResultCode, Protocol.FriendListInfo value, System.Action retryCallback, System.Action callback)
        {
            if (SessionManager.isOK(requestResultCode))
            {
                setFriends(value.list, true);
            }
            else
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
            }

            // The callback runs whether or not the reload succeeded, so callers continue even
            // after the error has been handed off.
            if (callback != null)
            {
                callback();
            }
        }

        private void onFriendRequestedList(RequestResultCode requestResultCode, Protocol.FriendListInfo value, System.Action retryCallback, System.Action callback)
        {
            if (!SessionManager.isOK(requestResultCode))
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                return;
            }

            // Stamped the same way as in onFriendList, but for the received-request list's own
            // update time.
            requestedFriendUpdateTime = TimeManager.serverTime;
            setRequestedFriendList(value.list, true);

            if (callback != null)
            {
                callback();
            }
        }

        private void onNextFriendRequestedList(RequestResultCode requestResultCode, Protocol.FriendListInfo value, System.Action retryCallback, System.Action callback)
        {
            if (!SessionManager.isOK(requestResultCode))
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                return;
            }

            // Adds to the held requests without touching requestedFriendUpdateTime.
            setRequestedFriendList(value.list, false);

            if (callback != null)
            {
                callback();
            }
        }

        private void onFriendRequestListByMe(RequestResultCode requestResultCode, Protocol.FriendListInfo value, System.Action retryCallback, System.Action callback)
        {
            if (!SessionManager.isOK(requestResultCode))
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                return;
            }

            // Only this full rebuild stamps requestFriendByMeUpdateTime.
            requestFriendByMeUpdateTime = TimeManager.serverTime;
            setFriendRequestListByMe(value.list);

            if (callback != null)
            {
                callback();
            }
        }
    }
}
