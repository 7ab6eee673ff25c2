/*
 * Keeps the account's settings object in step with the copy SessionManager stores as JSON text
 * under the account id. load replaces setting and sets isLoaded only on success. On failure it
 * logs the error and still runs the callback, so callers must check isLoaded. save serializes
 * whatever setting holds and only logs failures.
 */
using System;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2
{
	public class AccountSettingManager : Singleton<AccountSettingManager>
	{
		public AccountSetting setting;

		public bool isLoaded
		{
			get;
			private set;
		}

		public void load(Action callback = null)
		{
			// Cleared first so a failed reload leaves it false even after an earlier success.
			this.isLoaded = false;
			MonoSingleton<SessionManager>.instance.loadSetting(Singleton<Account>.instance.id, delegate(RequestResultCode requestResultCode, SettingResult result, Action retryCallback)
			{
				if (SessionManager.isOK(requestResultCode))
				{
					if (result.values != null)
					{
						if (result.values != string.Empty)
						{
							// fromJson returns null for unparsable text, which leaves setting null
							// and makes save return early.
							this.setting = JsonUtil.fromJson<AccountSetting>(result.values);
						}
						else
						{
							this.setting = new AccountSetting();
						}
					}
					else
					{
						this.setting = new AccountSetting();
					}
					this.isLoaded = true;
					if (callback != null)
					{
						callback();
					}
				}
				else
				{
					MonoSingleton<SessionManager>.instance.logErrorMessage(requestResultCode);
					if (callback != null)
					{
						callback();
					}
				}
			});
		}

		public void save(bool shouldLockUI = false)
		{
			if (this.setting == null)
			{
				return;
			}
			string text = JsonUtil.toJson(this.setting);
			MonoSingleton<SessionManager>.instance.saveSetting(Singleton<Account>.instance.id, text, delegate(RequestResultCode requestResultCode, PublicResult result, Action retryCallback)
			{
				if (!SessionManager.isOK(requestResultCode))
				{
					MonoSingleton<SessionManager>.instance.logErrorMessage(requestResultCode);
				}
			}, shouldLockUI);
		}
	}
}
