/*
 * Tracks a player's achievements: a dictionary of AchievementInfo objects keyed by achievement
 * code, filled from the achievement data table, plus a progress record of clear and kill counters
 * and stat bonuses. Gameplay events bump the record's counters. checkAchievementClearable compares
 * those counters, or avatar levels, against each achievement's target and sets isCompleted.
 * applyAchievementClear then marks an achievement rewarded and adds its template's bonus to the
 * record. Most methods dereference achievementRecord without a null check, so it must be set
 * before they run; checkAllAchievementClearable alone returns false when it is null.
 */
using System.Collections.Generic;
using Value = Rs2.DataCode.Value;

namespace Rs2
{
	public class AchievementManager
	{
		/// <summary>
		/// Entries are shared objects, so flags set on an info returned by getAchievementInfo or
		/// passed to checkAchievementClearable change the stored entry too.
		/// </summary>
		public Dictionary<Value, AchievementInfo> achievementList = new Dictionary<Value, AchievementInfo>();

		public Rs2.Protocol.AccountAchievementRecord achievementRecord
		{
			get;
			set;
		}

		public void initAchievements(HashSet<Value> clearedAchievements)
		{
			// Cleared first so entries loaded for an earlier call do not linger alongside the new
			// ones.
			this.achievementList.Clear();
			BaseDataTable<AchievementTable, AchievementTemplate, Value>.instance.getList(clearedAchievements, this.achievementList);
		}


		/// <summary>
		/// Returns the progress value for a target type. Counter types read the record, and
		/// CurrentLevel reads the active avatar. AvatarsLevelCount counts avatars at or above
		/// funcValue, while AvatarLevel_TowerFreeKey returns the highest level among those avatars.
		/// Any other type gives 0. Example: with levels 10, 25 and 40 and funcValue 20, the count
		/// is 2 and the highest level is 40.
		/// </summary>
		public int GetAchievementTypeValue(AchievementTargetType type, int funcValue = 0)
		{
			switch (type)
			{
				case AchievementTargetType.StageClearCount:
					return this.achievementRecord.stage;
				case AchievementTargetType.MinionKillCount:
					return this.achievementRecord.minion;
				case AchievementTargetType.BossKillCount:
					return this.achievementRecord.boss;
				case AchievementTargetType.RaidClearCount:
					return this.achievementRecord.raid;
				case AchievementTargetType.ExpeditionClearCount:
					return this.achievementRecord.expedition;
				case AchievementTargetType.GuildJoin:
					return this.achievementRecord.guildJoin;
				case AchievementTargetType.GuildRaidClearCount:
					return this.achievementRecord.guildRaid;
				case AchievementTargetType.CurrentLevel:
					return Singleton<Rs2.Account>.instance.activeAvatar.currentLevel;
			}
			List<Avatar> activeAvatarList;
			int result;
			if (type != AchievementTargetType.AvatarLevel_TowerFreeKey)
			{
				if (type != AchievementTargetType.AvatarsLevelCount)
				{
					result = 0;
					return result;
				}
				activeAvatarList = Singleton<Rs2.Account>.instance.avatars;
				int levelCount = 0;
				int avatarCount = activeAvatarList.Count;
				for (int i = 0; i < avatarCount; i++)
				{
					if (activeAvatarList[i].currentLevel >= funcValue)
					{
						levelCount++;
					}
				}
				result = levelCount;
			}
			else
			{
				activeAvatarList = Singleton<Rs2.Account>.instance.avatars;
				int highestLevel = 0;
				int count = activeAvatarList.Count;
				for (int i = 0; i < count; i++)
				{
					int currentLevel = activeAvatarList[i].currentLevel;
					// Levels below funcValue are ignored, so if no avatar reaches funcValue the
					// result stays 0.
					if (currentLevel >= funcValue && currentLevel > highestLevel)
					{
						highestLevel = currentLevel;
					}
				}
				result = highestLevel;
			}
			return result;
		}

		/// <summary>
		/// An unknown code returns false and changes nothing. isCompleted is not checked here, so
		/// callers decide whether the achievement is ready to be claimed.
		/// </summary>
		public bool applyAchievementClear(Value achievementCode)
		{
			AchievementInfo achievementInfo;
			bool result;
			if (this.achievementList.TryGetValue(achievementCode, out achievementInfo))
			{
				achievementInfo.isRewarded = true;
				this.achievementList[achievementCode] = achievementInfo;
				// Must follow a successful lookup; the bonus is added once per call, so calling
				// twice for the same code adds it twice.
				this.updateAchievementRecord(achievementCode);
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Returns null for codes not loaded by initAchievements.
		/// </summary>
		public AchievementInfo getAchievementInfo(Value achievementCode)
		{
			AchievementInfo result;
			if (!this.achievementList.ContainsKey(achievementCode))
			{
				result = null;
			}
			else
			{
				result = this.achievementList[achievementCode];
			}
			return result;
		}

		/// <summary>
		/// Each call counts as one stage clear, however many kills it carries, and notifies the
		/// platform service of a StageClear.
		/// </summary>
		public void applyClearStage(int minionCount, int bossCount)
		{
			this.achievementRecord.stage++;
			this.achievementRecord.boss += bossCount;
			this.achievementRecord.minion += minionCount;
			Singleton<Rs2.Account>.instance.platformGameService.updateAchievement(new PlatformAchievementType[]
			{
				PlatformAchievementType.StageClear
			});
		}

		/// <summary>
		/// Only bumps the counter; unlike stage and expedition clears, no platform notification is
		/// sent.
		/// </summary>
		public void applyClearRaid()
		{
			this.achievementRecord.raid++;
		}

		public void applyClearExpedition()
		{
			this.achievementRecord.expedition++;
			Singleton<Rs2.Account>.instance.platformGameService.updateAchievement(new PlatformAchievementType[]
			{
				PlatformAchievementType.ExpeditionClear
			});
		}

		/// <summary>
		/// Only ever sets isCompleted to true, never back to false, and returns the flag even if it
		/// was set earlier. CurrentLevel never completes here. For the two avatar types,
		/// target_value is a level threshold and target_count the number of avatars needed.
		/// Example: with target_value 30, target_count 2 and levels 35, 31 and 12, two avatars
		/// qualify, so the achievement completes.
		/// </summary>
		public bool checkAchievementClearable(AchievementInfo info)
		{
			AchievementTargetType targetType = (AchievementTargetType)info.targetType;
			switch (targetType)
			{
				case AchievementTargetType.StageClearCount:
					if (this.achievementRecord.stage >= info.target_value)
					{
						info.isCompleted = true;
					}
					break;
				case AchievementTargetType.MinionKillCount:
					if (this.achievementRecord.minion >= info.target_value)
					{
						info.isCompleted = true;
					}
					break;
				case AchievementTargetType.BossKillCount:
					if (this.achievementRecord.boss >= info.target_value)
					{
						info.isCompleted = true;
					}
					break;
				case AchievementTargetType.RaidClearCount:
					if (this.achievementRecord.raid >= info.target_value)
					{
						info.isCompleted = true;
					}
					break;
				case AchievementTargetType.ExpeditionClearCount:
					if (this.achievementRecord.expedition >= info.target_value)
					{
						info.isCompleted = true;
					}
					break;
				case AchievementTargetType.GuildJoin:
					if (this.achievementRecord.guildJoin >= info.target_value)
					{
						info.isCompleted = true;
					}
					break;
				case AchievementTargetType.GuildRaidClearCount:
					if (this.achievementRecord.guildRaid >= info.target_value)
					{
						info.isCompleted = true;
					}
					break;
				case AchievementTargetType.CurrentLevel:
					break;
				case AchievementTargetType.AvatarsLevelCount:
				case AchievementTargetType.AvatarLevel_TowerFreeKey:
					{
						uint qualifiedCount = 0u;
						List<Avatar> avatars = Singleton<Rs2.Account>.instance.avatars;
						int count = avatars.Count;
						for (int i = 0; i < count; i++)
						{
							Avatar avatar = avatars[i];
							if (avatar.currentLevel >= info.target_value)
							{
								qualifiedCount += 1u;
							}
						}
						if (qualifiedCount >= info.target_count)
						{
							info.isCompleted = true;
						}
						break;
					}
			}
			return info.isCompleted;
		}

		/// <summary>
		/// Walks every entry without stopping early, so each isCompleted flag is refreshed. Returns
		/// true if any entry is completed, including entries already rewarded.
		/// </summary>
		public bool checkAllAchievementClearable()
		{
			if (this.achievementRecord == null)
			{
				return false;
			}
			bool result = false;
			Dictionary<Value, AchievementInfo>.Enumerator enumerator = this.achievementList.GetEnumerator();
			while (enumerator.MoveNext())
			{
				KeyValuePair<Value, AchievementInfo> keyValuePair = enumerator.Current;
				AchievementInfo info = keyValuePair.Value;
				if (this.checkAchievementClearable(info))
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// True when some achievement is completed but not yet rewarded, meaning a reward is
		/// waiting to be claimed.
		/// </summary>
		public bool isClearedAchievements()
		{
			if (this.achievementList.Count > 0)
			{
				foreach (KeyValuePair<Value, AchievementInfo> keyValuePair in this.achievementList)
				{
					AchievementInfo info = keyValuePair.Value;
					if (info.isCompleted && !info.isRewarded)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Looks up the template by code and adds its bonusValue to the record. Example: the all
		/// type with bonusValue 2 raises each of the nine stats by 2. addTowerKey and unlisted
		/// types leave the record unchanged.
		/// </summary>
		private void updateAchievementRecord(Value achievementCode)
		{
			AchievementTemplate template = BaseDataTable<AchievementTable, AchievementTemplate, Value>.instance.getTemplate(achievementCode);
			switch (template.bonusType)
			{
				case AchievementBonusType.all:
					this.achievementRecord.strength += template.bonusValue;
					this.achievementRecord.dexterity += template.bonusValue;
					this.achievementRecord.intelligence += template.bonusValue;
					this.achievementRecord.wisdom += template.bonusValue;
					this.achievementRecord.constitution += template.bonusValue;
					this.achievementRecord.charisma += template.bonusValue;
					this.achievementRecord.lucky += template.bonusValue;
					this.achievementRecord.maxHp += template.bonusValue;
					this.achievementRecord.maxCp += template.bonusValue;
					break;
				case AchievementBonusType.strength:
					this.achievementRecord.strength += template.bonusValue;
					break;
				case AchievementBonusType.dexterity:
					this.achievementRecord.dexterity += template.bonusValue;
					break;
				// The condition bonus type is applied to the constitution field.
				case AchievementBonusType.condition:
					this.achievementRecord.constitution += template.bonusValue;
					break;
				case AchievementBonusType.intelligence:
					this.achievementRecord.intelligence += template.bonusValue;
					break;
				case AchievementBonusType.wisdom:
					this.achievementRecord.wisdom += template.bonusValue;
					break;
				case AchievementBonusType.charisma:
					this.achievementRecord.charisma += template.bonusValue;
					break;
				case AchievementBonusType.lucky:
					this.achievementRecord.lucky += template.bonusValue;
					break;
				case AchievementBonusType.maxHp:
					this.achievementRecord.maxHp += template.bonusValue;
					break;
				case AchievementBonusType.maxCp:
					this.achievementRecord.maxCp += template.bonusValue;
					break;
				case AchievementBonusType.addTowerKey:
					break;
			}
		}
	}
}
