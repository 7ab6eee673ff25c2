/*
 * Keeps the account's tower key counts and decides when to ask the server to refresh them. A free
 * key's next recharge time is the last update time plus a recharge term, read lazily from the
 * property table. reqUpdateTowerKeyCounts checks enableUpdateTowerFreeKey unless forced, then
 * fetches counts and passes them to updateKeys, which writes them into Account.
 */
using System;
using UnityEngine;
using Rs2;
using Rs2.Protocol;


namespace Rs2
{
	public class TowerKeyManager :MonoSingleton<TowerKeyManager> 
	{
		Coroutine _updateCoroutine;
		float _rechargeTerm = 0;

		public bool enableUseFreeKey
		{
			get { return Singleton<Account>.instance.towerFreeKeyCount > 0; }
		}

		public bool enableUseChargedKey
		{
			get { return Singleton<Account>.instance.towerChargedKeyCount > 0; }
		}

		public bool isFullFreeTowerKey
		{
			get 
			{ 
				var account = Singleton<Account>.instance;
				return account.towerMaxFreeKeyCount <= account.towerFreeKeyCount;
			}
		}

		public float rechargeTerm
		{
			get 
			{
				// Zero means the value has not been loaded yet, so the table is read on first use.
				if(Mathf.Approximately(_rechargeTerm, 0))
				{
					_rechargeTerm = PropertyTable.getUint32("tower.free.ticket.recharge.time.seconds");		
				}

				return _rechargeTerm;
			}
		}

		public TimeSpan getRestTimeToUpdate()
		{
			return Singleton<Account>.instance.towerFreeKeyUpdateTimeUTC.AddSeconds(rechargeTerm) - Rs2.TimeManager.serverTimeUTC;
		}

		public void updateKeys(TowerKey keys)
		{
			var account = Singleton<Account>.instance;

			var prev = account.towerFreeKeyCount;
			account.setTowerChargedKeyCount(keys.blueKey);
			account.setTowerFreeKeyCount(keys.redKey);
			account.setTowerMaxFreeKeyCount(keys.maxRedKey);
			account.setTowerFreeKeyUpdateTime(keys.redKeyUpdateTimeUTC);

			// A lower free-key count than before means a key was spent, so a local notification is
			// scheduled.
			if(account.towerFreeKeyCount < prev)
			{
				MonoSingleton<NotificationService>.instance.scheduleLocalNotification(NotificationType.FiveTowerKeyAlarm);		
			}
		}

		public bool enableUpdateTowerFreeKey()
		{
			var account = Singleton<Account>.instance;
			if( account.towerMaxFreeKeyCount <= account.towerFreeKeyCount) return false;

			var restTime = getRestTimeToUpdate();
			if (restTime.TotalSeconds <= 0) return true;
			// This is also true when the update time lies ahead of server time. For example, with
			// a 600-second term and an update time 10 s ahead, the rest time is 610.
			if(restTime.TotalSeconds >= rechargeTerm) return true; 

			return false;
		}

		public void reqUpdateTowerKeyCounts(Action callback = null , bool force = false)
		{
			// With force set, the fetch happens even when free keys are full or the recharge has
			// not yet elapsed.
			if(force == false && enableUpdateTowerFreeKey() == false) 
			{
				return;
			}

			SessionManager.instance.getTowerKey(Account.instance.id, (resultCode, result, retryCallback) => 
				{
					if(SessionManager.isOK(resultCode))
					{
						updateKeys(result);
						if(callback != null)
						{
							callback();	
						}
					}
					else
					{
						// On failure the callback is not invoked. The error handler receives the
						// retry callback instead.
						SessionManager.instance.requestErrorAction(resultCode, retryCallback);
					}
				});
		}
	}
}
