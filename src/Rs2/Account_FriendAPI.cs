using Rs2;
using Rs2.Protocol;
using System;
using UnityEngine;

namespace Rs2
{
    public partial class Account : Singleton<Account>
    {
        private void onFriendList(RequestResultCode requestResultCode, Protocol.FriendListInfo value, System.Action retryCallback, System.Action callback)
        {
            if (!SessionManager.isOK(requestResultCode))
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                return;
            }

            // The update time is stamped only on a full reload, not on later pages.
            friendUpdateTime = TimeManager.serverTime;
            // Passing true replaces the friend list; value is dereferenced without a null check.
            setFriends(value.list, true);

            // The callback runs only while a SquareManager exists or the raid multiplayer session
            // is connected. Otherwise the caller is never notified, even on success.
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

            // Passing false appends this page to the list stored by onFriendList.
            setFriends(value.list, false);

            if (MonoSingleton<SquareManager>.hasInstance() || MonoSingleton<MultiPlayRaidManager>.instance.isConnected)
            {
                if (callback != null)
                {
                    callback();
                }
            }
        }

        /// <summary>
        /// Reloads the whole list without touching friendUpdateTime, and always calls back, even
        /// after an error.
        /// </summary>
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

            // Only the first page refreshes the timestamp. onNextFriendRequestedList appends
            // without changing it.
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

            // This list is not paged, so each reply replaces it and resets the timestamp.
            requestFriendByMeUpdateTime = TimeManager.serverTime;
            setFriendRequestListByMe(value.list);

            if (callback != null)
            {
                callback();
            }
        }
    }
}
