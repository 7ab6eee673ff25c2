/*
 * Keeps the account's held companions in a dictionary keyed by data code. It also keeps a separate
 * map of which companions are new, the highest cleared region score and the showcase
 * (representative) companion. Server replies from reqSupporters go through setSupporters, which
 * rebuilds the dictionary with addSupporterInfo without raising new flags, while updateSupporter
 * and addSupporter change single entries. Lookups fall back from an exact code to a held companion
 * of the same NPC group, so other rarities of one companion resolve to the held one. The showcase
 * changes locally only after the server accepts setRepresentative, which then pushes the code and
 * level to the account's avatars.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2 {
	public partial class Account : Singleton<Account> {

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void updateClearedRegion(DataCode.Value sceneCode) {
			// Scenes whose index is below 7 don't count as clearing their region.
			if (SceneCode.getIndex(sceneCode) < 7)
				return;
			var nationCode = SceneCode.getNation(sceneCode);
			var regionCode = SceneCode.getRegion(sceneCode);
			// The nation is weighted by 256 above the region, e.g. nation 2, region 5 gives
			// 2*256+5 = 517; the stored value only ever rises, so revisiting an earlier region
			// never lowers it.
			var score = (int)nationCode * 256 + regionCode;
			if (clearedRegion < score)
				clearedRegion = score;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void revertSupporters(Dictionary<DataCode.Value, Supporter> supporters) {
			// Pairs with copySupporters: the given dictionary instance is adopted as is, and
			// _newSupporters is left untouched.
			_supporters = supporters;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<DataCode.Value, Supporter> copySupporters() {
			// A shallow copy: it snapshots which keys are held, but the Supporter objects are
			// shared, so later changes to them show in the copy too.
			return new Dictionary<DataCode.Value, Supporter>(_supporters, new DataCodeComparer());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Supporter findSupporterOfSameNpcGroup(DataCode.Value npcCode) {
			var npcGroupCode = NpcCode.getNpcGroupCode(npcCode);
			// Returns the first match in the dictionary's enumeration order; if several held codes
			// share a group, this code doesn't fix which one wins.
			foreach (var elem in _supporters) {
				Supporter supporter = elem.Value;
				if (NpcCode.getNpcGroupCode(supporter.dataCode) == npcGroupCode) {
					return supporter;
				}
			}
			return null;
		}

		/// <summary>
		/// 그룹 코드를 통해 npc 코드 찾기.(보유한 서포터 중에서 찾음.)
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DataCode.Value findNpcCodeByGroupCode(int groupCode) {
			foreach (var elem in _supporters) {
				Supporter supporter = elem.Value;
				if (NpcCode.getNpcGroupCode(supporter.dataCode) == groupCode) {
					return supporter.dataCode;
				}
			}
			return DataCode.Value.Invalid;
		}

		/// <summary>
		/// 그룹 코드를 통해 npc 찾기.(보유한 서포터 중에서 찾음.)
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Supporter findNpcByGroupCode(int groupCode) {
			var npcCode = findNpcCodeByGroupCode(groupCode);
			// A miss yields null; a hit goes through getSupporter, which tries the exact code
			// before the group search.
			if (npcCode != default(DataCode.Value))
				return getSupporter(npcCode);
			else
				return null;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void reqSupporters(bool shouldLockUI, Action callback) {
			MonoSingleton<SessionManager>.instance.getSupporters(id, (requestResultCode, value, retryCallback) => {
				// On failure the held companions stay as they were and the callback is not called.
				if (!SessionManager.isOK(requestResultCode)) {
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
					return;
				}

				// On success the server's list replaces the whole held set before the callback
				// runs.
				setSupporters(value.list);
				if (callback != null) {
					callback();
				}
			}, shouldLockUI);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setSupporters(List<Protocol.SupporterInfo> supporterInfo) {
			// Re-adding with applyNew false means a full reload never flags companions as new;
			// entries already in _newSupporters survive the clear.
			_supporters.Clear();
			for (int i = 0; i != supporterInfo.Count; ++i) {
				addSupporterInfo(supporterInfo[i], false);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void updateSupporters() {
			foreach (var elem in _supporters) {
				// Re-checks newness for every held companion, covering what setSupporters skipped.
				updateSupporterNewFlag(elem.Value);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void updateSupporter(Protocol.SupporterInfo supporterInfo) {
			Supporter supporter;
			// Matched by npcDataCode; a companion not already held is ignored here rather than
			// added.
			if (_supporters.TryGetValue(supporterInfo.npcDataCode, out supporter)) {
				supporter.update(supporterInfo);
			} else {
				supporter = null;
			}
			if (supporter != null) {
				updateSupporterNewFlag(supporter);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void addSupporterInfo(Protocol.SupporterInfo supporterInfo, bool applyNew = true) {
			var supporter = new Supporter(supporterInfo);
			// A duplicate code is dropped: the existing object stays, and neither the new flag nor
			// the achievement update runs.
			if (_supporters.ContainsKey(supporter.dataCode)) {
				return;
			}
			_supporters.Add(supporter.dataCode, supporter);
			if (applyNew) {
				updateSupporterNewFlag(supporter);
			}
			// Runs once per added companion, so a reload through setSupporters triggers it once
			// per list entry.
			platformGameService.updateAchievement(PlatformAchievementType.SupporterCount);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void addSupporter(DataCode.Value npcCode) {
			// A companion whose group is already held adds one card to the held entry instead;
			// only a new group creates an entry, built from a SupporterInfo carrying just npcCode.
			var findSupporter = findSupporterOfSameNpcGroup(npcCode);
			if (findSupporter != null) {
				findSupporter.increaseCardCount(1);
			} else {
				var supporterInfo = new Protocol.SupporterInfo();
				supporterInfo.npcCode = (uint)npcCode;
				addSupporterInfo(supporterInfo);
			}
		}

		/// <summary>
		/// 서포터를 찾아 반환. 다른 레어의 같은 서포터도 탐색.
		/// </summary>
		/// <param name="supporterCode">찾으려는 서포터 코드</param>
		/// <returns>지정된 서포터, null일 경우 찾는 서포터가 없음.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Supporter getSupporter(DataCode.Value supporterCode) {
			Supporter supporter = null;
			// The exact code wins; the group search runs only on a miss, so asking for another
			// rarity's code returns the held variant.
			_supporters.TryGetValue(supporterCode, out supporter);
			if (supporter == null) {
				supporter = findSupporterOfSameNpcGroup(supporterCode);
			}
			return supporter;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void updateSupporterNewFlag(Supporter supporter) {
			// Companions without an NPC template are never flagged.
			if (supporter.npcTemplate == null) {
				return;
			}
			// A code is judged only once: clearNewSupporters sets values to false but keeps the
			// keys, so a cleared companion is not flagged again.
			if (_newSupporters.ContainsKey(supporter.dataCode)) {
				return;
			}
			if (supporter.isNewbie()) {
				_newSupporters.Add(supporter.dataCode, true);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool hasNewSupporter() {
			foreach (var elem in _newSupporters) {
				if (elem.Value)
					return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void clearNewSupporters() {
			// Keys are copied to a list first so the map is not written to while its key
			// collection is being enumerated.
			var supporters = new List<DataCode.Value>(_newSupporters.Keys);
			var size = supporters.Count;
			for (int i = 0; i < size; ++i) {
				_newSupporters[supporters[i]] = false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool hasEvolSupporter() {
			foreach (var elem in _supporters) {
				var supporter = elem.Value;
				if (supporter.isEvolutionable()) {
					return true;
				}
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void evolveSupporter(DataCode.Value evolutionDataCode, DataCode.Value prevDataCode) {
			var supporterManager = Singleton<SupporterManager>.instance;
			// Members of normal parties, then raid parties, then the sorted member list switch
			// from the old code to the evolved one.
			foreach (var item in supporterManager.normalParties) {
				item.Value.evolveMember(evolutionDataCode, prevDataCode);
			}
			foreach (var item in supporterManager.raidParties) {
				item.Value.evolveMember(evolutionDataCode, prevDataCode);
			}

			var size = sortedPartyMembers.Count;
			for (int index = 0; index < size; ++index) {
				if (prevDataCode == sortedPartyMembers[index]) {
					sortedPartyMembers[index] = evolutionDataCode;
				}
			}

			// prevDataCode must be held, or the indexer throws; the same Supporter object moves to
			// the new key, while any _newSupporters entry keeps the old code.
			var supporter = _supporters[prevDataCode];
			_supporters.Remove(prevDataCode);
			_supporters[evolutionDataCode] = supporter;
		}

		public Supporter representativeSupporter {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				// Resolved through getSupporter, so a same-group companion stands in when the
				// exact code isn't held; null if none is.
				return getSupporter(representativeSupporterCode);
			}
		}

		private DataCode.Value _representativeSupporterCode;

		public DataCode.Value representativeSupporterCode {
			[MethodImpl(MethodImplOptions.NoInlining)] get { return _representativeSupporterCode; }
			[MethodImpl(MethodImplOptions.NoInlining)] private set { _representativeSupporterCode = value; }
		}

		// The battle power last sent to the server with the showcase companion.
		private int _representativeSupporterBattlePower;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isRepresentativeSupporter(Supporter supporter) {
			// Compares groups, not exact codes, so any rarity of the showcase companion counts.
			return NpcCode.getNpcGroupCode(representativeSupporterCode) == NpcCode.getNpcGroupCode(supporter.dataCode);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int getRepresentativeSupporterBonus() {
			int grade;
			int level;
			int packageUnit;
			if (representativeSupporterCode == default(DataCode.Value))
				return 0;
			grade = (int)NpcCode.getNpcGrade(representativeSupporterCode);
			level = (int)representativeSupporter.currentLevel;
			packageUnit = 25;
			// Level is counted in packages of 25, rounded up, times grade: grade 3 at level 26
			// gives ceil(26/25) = 2, so 2*3 = 6; level 25 gives 1*3 = 3.
			return Mathf.CeilToInt((float)level / packageUnit) * grade;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void checkUpdateRepresentativeSupporter(AvatarBase avatar, Action callback) {
			// Each early return still runs the callback; only the setRepresentative path defers it
			// until the server replies.
			if (avatar == null) {
				if (callback != null) {
					callback();
				}
				return;
			} else {
				if (avatar.isSupporter == false) {
					if (callback != null) {
						callback();
					}
					return;
				}
			}
			Supporter supporter = avatar as Supporter;

			if (isRepresentativeSupporter(supporter) == false) {
				if (callback != null) {
					callback();
				}
				return;
			}

			if (needUpdateRepresentativeSupporter(supporter) == false) {
				if (callback != null) {
					callback();
				}
				return;
			}

			setRepresentative(supporter, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool needUpdateRepresentativeSupporter(Supporter supporter) {
			// A resend is needed when the code differs or the battle power last sent no longer
			// matches this one's, such as after levelling.
			bool updateNeeded = (this.representativeSupporterCode != supporter.dataCode) || (_representativeSupporterBattlePower != GameManager.instance.getAvatarBaseBattlePower(supporter));
			return updateNeeded;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void getRepresentative(Action callback) {
			MonoSingleton<SessionManager>.instance.getRepresentSupporter(this.id, this.id, (requestResultCode, represntSupporterInfo, cb) => {
				if (!SessionManager.isOK(requestResultCode)) {
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, cb);
					return;
				}

				// The server's experience becomes a level inside setRepresentativeSupporter; the
				// stored battle power is not set here, so it keeps the last value this client sent
				// (zero if none yet).
				setRepresentativeSupporter(represntSupporterInfo.supporterNpcCode, represntSupporterInfo.experience);
				if (callback != null) {
					callback();
				}
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setRepresentative(Supporter supporter, Action callback) {
            DataCode.Value npcCode = supporter.dataCode;
			// Captured before the request so that exactly the value sent is the one stored on
			// success, keeping later comparisons in needUpdateRepresentativeSupporter against what
			// the server holds.
			int battlePower = GameManager.instance.getAvatarBaseBattlePower(supporter);
			// Unlike the early returns in checkUpdateRepresentativeSupporter, this one returns
			// without calling callback.
			if (needUpdateRepresentativeSupporter(supporter) == false) {
				return;
			}

			MonoSingleton<SessionManager>.instance.setRepresentSupporter(this.id, npcCode, battlePower, (requestResultCode, response, cb) => {
				if (!SessionManager.isOK(requestResultCode)) {
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, cb);
					return;
				}

				// Local state and party avatars change only once the server accepts.
				setRepresentativeSupporter(npcCode, (ulong)supporter.currentExperience);
				_representativeSupporterBattlePower = battlePower;
				foreach (AvatarBase avatar in Singleton<AvatarManager>.instance.getAvatarList(AvatarList.Party)) {
					avatar.checkRepresentativesSupporter();
				}
				if (callback != null) {
					callback();
				}
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void setRepresentativeSupporter(DataCode.Value supporterCode, ulong exp) {
			representativeSupporterCode = supporterCode;

			// The level comes from the exp table row that the table returns for this experience
			// and is narrowed to short for the avatars.
			ExpTemplate expTemplate = BaseDataTable<ExpTable, ExpTemplate, int>.instance.getTemplateByExp(exp);
            short level = (short)expTemplate.level;
			// Every avatar in _avatars receives the same code and level, so they all show the same
			// showcase companion.
			foreach (Avatar avatar in _avatars) {
				avatar.setRepresentativeSupporter(representativeSupporterCode, level);
			}
		}

		public List<FriendSupporterData> friendSupporterList {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _friendSupporterList; }
		}

		public FriendSupporterData friendSupporterData {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _friendSupporterData; }
		}

		private Supporter _friendSupporter;

		public Supporter friendSupporter {
			[MethodImpl(MethodImplOptions.NoInlining)] get { return _friendSupporter; }

			[MethodImpl(MethodImplOptions.NoInlining)] private set { _friendSupporter = value; }
		}
	}
} // namespace Rs2
