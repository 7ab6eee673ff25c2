/*
 * Tracks relationships loaded from the relationship data table, decides which ones the account can
 * activate, and applies a relationship's stat bonus when it is activated. initRelationships must
 * run first to fill the dictionary. checkAllRelationshipActivatable refreshes each entry's hasNpc
 * and isActivatable flags from the account's NPCs. hasActivatableRelationship only reads those
 * cached flags. activateRelationship marks an entry and adds its template bonus to the account's
 * achievement record.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Rs2 {
	public class RelationshipManager {

		/// <summary>
		/// Keyed by relationship code; every other method works only on the entries held here.
		/// </summary>
		public Dictionary<DataCode.Value, RelationshipInfo> relationships = new Dictionary<DataCode.Value, RelationshipInfo>();


		[MethodImpl(MethodImplOptions.NoInlining)]
		public void initRelationships(HashSet<DataCode.Value> activatedRelationships) {
			// Cleared before refilling so entries from an earlier call do not remain alongside the
			// new list.
			this.relationships.Clear();
			BaseDataTable<RelationshipTable, RelationshipTemplate, DataCode.Value>.instance.getList(activatedRelationships, this.relationships);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool hasActivatableRelationship() {
			if (this.relationships == null || this.relationships.Count <= 0) {
				return false;
			}
			// Reads the cached isActivatable flag without recomputing it, so the result reflects
			// the last checkAllRelationshipActivatable call; already activated entries are
			// skipped.
			foreach (var item in this.relationships) {
				RelationshipInfo info = item.Value;
				if (info.isActivated) {
					continue;
				}
				if (info.isActivatable) {
					return true;
				}
			}		
			return false;
		}

		/// <summary>
		/// 모든 관계의 활성화 가능 여부를 갱신하고, 하나라도 활성화 가능하면 true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool checkAllRelationshipActivatable() {
			bool isAll = false;
			if (this.relationships != null) {
				// No early exit: every entry must be visited so that all flags are refreshed, even
				// after one activatable entry is found.
				foreach (var item in this.relationships) {
					RelationshipInfo info = item.Value;
					if (this.checkRelationshipActivatable(info)) {
						isAll = true;
					}
				}
			} else {
				return false;
			}
			return isAll;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool activateRelationship(DataCode.Value relationshipCode) {
			RelationshipInfo info = null;
			if (this.relationships.TryGetValue(relationshipCode, out info)) {
				info.isActivated = true;
				this.relationships[relationshipCode] = info;
				// The bonus is added on every successful call for this code, using the template
				// looked up by the same key.
				this.updateRelationshipStatBonus(relationshipCode);
				return true;
			}
			// An unknown code changes nothing and reports false.
			return false;
		}
		/// <summary>
		/// 각 관계가 활성화 가능한지 검사합니다.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool checkRelationshipActivatable(RelationshipInfo info) {
			Account account = Singleton<Account>.instance;
			// Slot i counts as held only if the account has an NPC in group npcGroups[i] whose
			// group index is at least npcIndices[i]. For example, required 2 and owned 3 gives
			// true, while owned 1 gives false.
			for (int i = 0; i < info.npcCount; i++) {
				DataCode.Value npcCode = account.findNpcCodeByGroupCode(info.npcGroups[i]);
				if (DataCode.isValid(npcCode) && info.npcIndices[i] <= NpcCode.getNpcGroupIndex(npcCode)) {
					info.hasNpc[i] = true;
				} else {
					info.hasNpc[i] = false;
				}
			}
			// Activatable only when every slot is held; with npcCount of 0 the loop never runs and
			// the entry stays activatable.
			info.isActivatable = true;
			for (int j = 0; j < info.npcCount; j++) {
				if (info.hasNpc[j]) {
					continue;
				}
				info.isActivatable = false;
				break;
			}
			return info.isActivatable;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void updateRelationshipStatBonus(DataCode.Value relationshipCode) {
			var template = BaseDataTable<RelationshipTable, RelationshipTemplate, DataCode.Value>.instance.getTemplate(relationshipCode);
			Account account = Singleton<Account>.instance;			

			// The value is added on top of the existing record fields; the all case adds it to
			// nine fields, and condition maps to constitution. Bonus types not listed leave the
			// record unchanged.
			switch (template.bonusType) {
				case AchievementBonusType.maxCp:
					account.achieveMgr.achievementRecord.maxCp += template.bonusValue;
					break;
				case AchievementBonusType.maxHp:
					account.achieveMgr.achievementRecord.maxHp += template.bonusValue;
					break;
				case AchievementBonusType.wisdom:
					account.achieveMgr.achievementRecord.wisdom += template.bonusValue;
					break;
				case AchievementBonusType.intelligence:
					account.achieveMgr.achievementRecord.intelligence += template.bonusValue;
					break;
				case AchievementBonusType.all:
					account.achieveMgr.achievementRecord.strength += template.bonusValue;
					account.achieveMgr.achievementRecord.dexterity += template.bonusValue;
					account.achieveMgr.achievementRecord.constitution += template.bonusValue;
					account.achieveMgr.achievementRecord.charisma += template.bonusValue;
					account.achieveMgr.achievementRecord.intelligence += template.bonusValue;
					account.achieveMgr.achievementRecord.wisdom += template.bonusValue;
					account.achieveMgr.achievementRecord.lucky += template.bonusValue;
					account.achieveMgr.achievementRecord.maxHp += template.bonusValue;
					account.achieveMgr.achievementRecord.maxCp += template.bonusValue;
					break;
				case AchievementBonusType.lucky:
					account.achieveMgr.achievementRecord.lucky += template.bonusValue;
					break;
				case AchievementBonusType.charisma:
					account.achieveMgr.achievementRecord.charisma += template.bonusValue;
					break;
				case AchievementBonusType.strength:
					account.achieveMgr.achievementRecord.strength += template.bonusValue;
					break;
				case AchievementBonusType.dexterity:
					account.achieveMgr.achievementRecord.dexterity += template.bonusValue;
					break;
				case AchievementBonusType.condition:
					account.achieveMgr.achievementRecord.constitution += template.bonusValue;
					break;
			}
		}
	}
}
