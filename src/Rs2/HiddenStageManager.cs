/*
 * Keeps the active avatar's hidden stages in a dictionary keyed by scene code, plus a list of
 * scene codes that were added since the last full reload. reqHiddenStageList clears both
 * collections and refills them from the server's list. checkAndAddHiddenStage merges in a hidden
 * stage reported by a stage clear result. updateHiddenStageList removes entries from both
 * collections once their UTC expiry is behind server time. Both getters create their collection on
 * first use, so callers never see null.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System;

namespace Rs2
{
	public class HiddenStageManager
	{
		private Dictionary<DataCode.Value, Rs2.Protocol.HiddenStageInfo> _hiddenStages;
		private List<DataCode.Value> _newHiddenList;
		public Dictionary<DataCode.Value, Rs2.Protocol.HiddenStageInfo> hiddenStages
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (_hiddenStages == null)
				{
					// Keys are matched through DataCodeComparer rather than the default equality
					// of DataCode.Value.
					_hiddenStages = new Dictionary<DataCode.Value, Protocol.HiddenStageInfo>(new DataCodeComparer());
				}
				return _hiddenStages;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				if (_hiddenStages == null)
				{
					_hiddenStages = new Dictionary<DataCode.Value, Protocol.HiddenStageInfo>(new DataCodeComparer());
				}
				_hiddenStages = value;
			}
		}

		public List<DataCode.Value> newHiddenList
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (_newHiddenList == null)
				{
					_newHiddenList = new List<DataCode.Value>();
				}
				return _newHiddenList;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				if (_newHiddenList == null)
				{
					_newHiddenList = new List<DataCode.Value>();
				}
				_newHiddenList = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public HiddenStageManager()
		{
		}

		/// <summary>
		/// Both collections are cleared before the request goes out, so they stay empty until the
		/// response arrives. The optional callback runs after success and also after a failure,
		/// once requestErrorAction has been called.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void reqHiddenStageList(System.Action callback = null)
		{
			if (hiddenStages != null)
			{
				hiddenStages.Clear();
			}
			if (newHiddenList != null)
			{
				newHiddenList.Clear();
			}
			Account instance = Singleton<Account>.instance;
			// The request is scoped to the account id and the id of its active avatar.
			MonoSingleton<SessionManager>.instance.getHiddenStages(instance.id, instance.activeAvatar.id, delegate(RequestResultCode requestResultCode, Rs2.Protocol.HiddenStageList value, System.Action retryCallback)
			{
				if (SessionManager.isOK(requestResultCode))
				{
					if (hiddenStages == null)
					{
						hiddenStages = new Dictionary<DataCode.Value, Protocol.HiddenStageInfo>(new DataCodeComparer());
					}
					if (newHiddenList == null)
					{
						newHiddenList = new List<DataCode.Value>();
					}
					List<Rs2.Protocol.HiddenStageInfo> list = value.list;
					for (int i = 0; i < list.Count; i++)
					{
						Rs2.Protocol.HiddenStageInfo hiddenStageInfo = list[i];
						// Dictionary.Add throws on a repeated key, so each fromSceneCode in the
						// server list must be distinct.
						hiddenStages.Add(hiddenStageInfo.fromSceneCode, hiddenStageInfo);
						newHiddenList.Add(hiddenStageInfo.fromSceneCode);
					}
				}
				else
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
				}
				if (callback != null)
				{
					callback();
				}
			});
		}

		/// <summary>
		/// Returns true only when a new entry is created. It returns false for a null result, a
		/// hiddenStage of 0 or a derived code of 0. An existing entry is updated in place and also
		/// returns false, without being appended to newHiddenList again.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool checkAndAddHiddenStage(Rs2.Protocol.StageClearResult result, DataCode.Value sceneCode)
		{
			bool added = false;
			if (result == null)
			{
				return added;
			}
			if (result.hiddenStage == 0)
			{
				return added;
			}
			DataCode.Value value = SceneCode.makeSceneCodeHidden(sceneCode, result.hiddenStage);
			if ((int)value == 0)
			{
				return added;
			}
			// Expired entries are pruned first, so an expired stage with the same code is
			// recreated and reported as added.
			updateHiddenStageList();
			Rs2.Protocol.HiddenStageInfo hiddenStageInfo = null;
			if (hiddenStages.ContainsKey(value))
			{
				hiddenStageInfo = hiddenStages[value];
			}
			else
			{
				hiddenStageInfo = new Rs2.Protocol.HiddenStageInfo();
				added = true;
			}
			hiddenStageInfo.fromSceneCode = value;
			hiddenStageInfo.hiddenType = result.hiddenStage;
			hiddenStageInfo.expireTime = result.hiddenStageExpireTime;
			if (!hiddenStages.ContainsKey(value))
			{
				hiddenStages.Add(value, hiddenStageInfo);
				newHiddenList.Add(hiddenStageInfo.fromSceneCode);
			}
			return added;
		}

		/// <summary>
		/// Keys are collected first because removing from a dictionary while enumerating it throws
		/// InvalidOperationException. For each expired key, only its first occurrence in
		/// newHiddenList is removed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void updateHiddenStageList()
		{
			if (hiddenStages.Count <= 0)
			{
				newHiddenList.Clear();
				return;
			}
			List<DataCode.Value> list = new List<DataCode.Value>();
			foreach (KeyValuePair<DataCode.Value, Rs2.Protocol.HiddenStageInfo> current in hiddenStages)
			{
				if (current.Value.expireTimeUTC < TimeManager.serverTimeUTC)
				{
					list.Add(current.Key);
				}
			}
			for (int i = 0; i < list.Count; i++)
			{
				hiddenStages.Remove(list[i]);
				for (int j = 0; j < newHiddenList.Count; j++)
				{
					if (newHiddenList[j] == list[i])
					{
						newHiddenList.RemoveAt(j);
						break;
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Rs2.Protocol.HiddenStageInfo getHiddenStageInfo(DataCode.Value hStageCode)
		{
			if (hiddenStages.ContainsKey(hStageCode))
			{
				return hiddenStages[hStageCode];
			}
			return null;
		}

		/// <summary>
		/// Only the dictionary changes; newHiddenList keeps the code.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void removeWonHiddenStage(DataCode.Value hStageCode)
		{
			if (hiddenStages.ContainsKey(hStageCode))
			{
				hiddenStages.Remove(hStageCode);
			}
		}

		/// <summary>
		/// Expiry here comes from DateTimeUtil.isExpired on expireTime, not from the server-time
		/// comparison in updateHiddenStageList. Nothing is pruned.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool hasActiveHiddenStage()
		{
			if (0 >= hiddenStages.Count)
			{
				return false;
			}
			foreach (KeyValuePair<DataCode.Value, Rs2.Protocol.HiddenStageInfo> current in hiddenStages)
			{
				Rs2.Protocol.HiddenStageInfo hiddenStageInfo = current.Value;
				if (!DateTimeUtil.isExpired(hiddenStageInfo.expireTime))
				{
					return true;
				}
			}
			return false;
		}
	}
}
