using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Rs2.Protocol;

namespace Rs2
{
	public partial class Account : Singleton<Account>
	{
		/// <summary>
		/// 로컬에 저장하지 않고, 항상 신규 친구에 대하여 최초 1 회만 팝업을 띄운다
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private bool _newFriend;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private bool _skipTutorialSave;

		public int clearedRegion
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _clearedRegion;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (_clearedRegion < value)
				{
					_clearedRegion = value;
				}
			}
		}

		public Dictionary<ulong, FriendAccountInfo> friends { [MethodImpl(MethodImplOptions.NoInlining)] get { return _friends; } }
		public Dictionary<ulong, FriendAccountInfo> requestedFriends { [MethodImpl(MethodImplOptions.NoInlining)] get { return _requestedFriends; } }
		public Dictionary<ulong, FriendAccountInfo> requestFriendsByMe { [MethodImpl(MethodImplOptions.NoInlining)] get { return _requestFriendsByMe; } }

		public bool newFriend { [MethodImpl(MethodImplOptions.NoInlining)] get { return _newFriend; } [MethodImpl(MethodImplOptions.NoInlining)] set { _newFriend = value; } }
		public bool hasFriendReqeust { [MethodImpl(MethodImplOptions.NoInlining)] get { return 0 < _requestedFriends.Count; } }
		public bool sendableFatigueToFriends
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				foreach (var kvp in _friends)
				{
					var friend = kvp.Value;
					if (true == DateTimeUtil.isPassedMoreADay(friend.sendTime))
					{
						return true;
					}
				}

				return false;
			}
		}

		public bool skipTutorialSave { [MethodImpl(MethodImplOptions.NoInlining)] get { return _skipTutorialSave; } [MethodImpl(MethodImplOptions.NoInlining)] set { _skipTutorialSave = value; } }

		/// <summary>
		/// 서버로 부터 튜토리얼 정보를 획득 후, 호출해준다
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setTutorial(Int64 value)
		{
			_tutorial = value;
			if (isPlayedTutorial(TutorialCategory.stageEnter) && !isPlayedTutorial(TutorialCategory.stageClear))
			{
				skipTutorialSave = true;
				_tutorial = 0;

				for (var i = 1; i < 3; ++i)
				{
					completeTutorial((TutorialCategory)(byte)i);
				}
			}
			else
			{
				skipTutorialSave = false;
			}

			completeTutorial(TutorialCategory.prefixAttach);
			completeTutorial(TutorialCategory.prefixComposite);
			completeTutorial(TutorialCategory.bonfire);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void completeTutorial(TutorialCategory category)
		{
			_tutorial |= (Int64)1 << (Byte)category;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool enableTutorial(TutorialCategory category)
		{
			if (TutorialCategory.Basic != category)
			{
				if (TutorialCategory.Boundary > category)
				{
					if (!isPlayedTutorial((TutorialCategory)((Byte)category - (Byte)1)))
					{
						return false;
					}
				}
			}
			else
			{
				return true;
			}

			return (_tutorial & ((Int64)1 << (Byte)category)) == 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isPlayedTutorial(TutorialCategory category)
		{
			if (TutorialCategory.Basic >= category)
			{
				return true;
			}

			if (!MonoSingleton<GameManager>.instance.isOnline)
			{
				return true;
			}

			return (_tutorial & ((Int64)1 << (Byte)category)) != 0;
		}

		public DailyDungeonData dailyDungeonData
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _dailyDungeonData;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				_dailyDungeonData = value;
			}
		}

		public TimeSpan friendUpdateTerm
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (TimeSpan.MinValue == _friendUpdateTerm)
				{
					_friendUpdateTerm = new TimeSpan(0, (Int32)PropertyTable.getUint32("time.force.friend.refresh.term.min"), 0);
				}

				return _friendUpdateTerm;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_friendUpdateTerm = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void reset()
		{
			_avatars.Clear();

			newFriend = false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void addAvatar(Avatar avatar)
		{
			_avatars.Add(avatar);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void deleteAvatar(ulong avatarId)
		{
			for (int i = 0, count = _avatars.Count; i < count; ++i)
			{
				var avatar = _avatars[i];
				if (avatar.id == avatarId)
				{
					_avatars.RemoveAt(i);

					if (selectedAvatarId == avatarId)
					{
						if (0 < _avatars.Count)
						{
							selectedAvatarId = _avatars[0].id;
						}
						else
						{
							selectedAvatarId = 0;
						}
					}

					break;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void selectAvatar(ulong avatarId)
		{
			selectedAvatarId = avatarId;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<Avatar> sortAvatarsForSelect()
		{
			_avatars.Sort(delegate (Avatar a1, Avatar a2)
			{
				if (null != a1.database && null != a2.database)
				{
					if (a1.database.priority < a2.database.priority)
					{
						return 1;
					}
					else if (a1.database.priority > a2.database.priority)
					{
						return -1;
					}
				}

				if (a1.currentLevel < a2.currentLevel)
				{
					return 1;
				}
				else if (a1.currentLevel > a2.currentLevel)
				{
					return -1;
				}

				return string.Compare(a1.name, a2.name);
			});

			return _avatars;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Avatar getAvatar(int index)
		{
			if (0 == _avatars.Count)
			{
				return null;
			}
			else if (index >= _avatars.Count)
			{
#if UNITY_EDITOR || LOG_VIEW
				{
					ClientLog.info("Failed to find avatar from index : " + index);
				}
#endif
				return null;
			}

			return _avatars[index];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Avatar findAvatarFromCode(DataCode.Value value)
		{
			if (false == DataCode.isValid(value))
			{
				return null;
			}

			for (var i = 0; i < _avatars.Count; ++i)
			{
				var avatar = _avatars[i];

				if (avatar.dataCode == value)
				{
					return avatar;
				}
			}

#if UNITY_EDITOR || LOG_VIEW
			{
				ClientLog.info("Failed to find Avatar : " + DataCode.ToString(value));
			}
#endif

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Avatar findAvatarFromID(ulong avatarId)
		{
			for (var i = 0; i < _avatars.Count; ++i)
			{
				var avatar = _avatars[i];

				if (avatar.id == avatarId)
				{
					return avatar;
				}
			}

#if UNITY_EDITOR || LOG_VIEW
			{
				ClientLog.info("Failed to find Avatar from index");
			}
#endif

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int findAvatarIndexFromID(ulong avatarId)
		{
			for (var i = 0; i < _avatars.Count; ++i)
			{
				var avatar = _avatars[i];

				if (avatar.id == avatarId)
				{
					return i;
				}
			}

#if UNITY_EDITOR || LOG_VIEW
			{
				ClientLog.info("Failed to find Avatar from index");
			}
#endif
			return -1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MultiPlayUserInfo makeMultiPlayUserInfo(StageType.Value stageType)
		{
			var account = Account.instance;

			//! Player 정보 동기화	(AccountState.)					
			var userInfo = new MultiPlayUserInfo();
			userInfo.nickname = account.accountNick;

			//! Player.
			{
				var avatar = account.activeAvatar;

				//! Player Basic Info.
				var baseAvatarInfo = new BaseAvatarInfo();
				{
					baseAvatarInfo.name = avatar.name;
					baseAvatarInfo.avatarId = avatar.avatarId;
					baseAvatarInfo.accountId = id;
					baseAvatarInfo.playerCode = (UInt32)avatar.dataCode;
					baseAvatarInfo.level = (UInt16)avatar.currentLevel;
					baseAvatarInfo.experience = avatar.currentExperience;

					//! Equipments.
					{
						baseAvatarInfo.equipments = new List<ItemInfo>();
						var equipmentSlotMax = 10;

						for (var i = 0; i < equipmentSlotMax; ++i)
						{
							var itemData = avatar.getEquippedItem((EquipSlot.Value)i);
							if (null == itemData)
							{
								continue;
							}

							var itemInfo = new ItemInfo(itemData, i);
							baseAvatarInfo.equipments.Add(itemInfo);
						}
					}

					//! Skills
					{
						baseAvatarInfo.skills = avatar.makeSkillInfoList();
					}
				}

				userInfo.avatarInfo = baseAvatarInfo;

				//! Costume.
				{
					var itemData = avatar.currentCostumeItem;
					if (null == itemData)
					{
#if UNITY_EDITOR || LOG_VIEW
						{
							ClientLog.info(avatar.name + " has no costume item.");
						}
#endif
					}
					else
					{
						var costumeInfo = new ItemInfo(itemData.itemCode, 1);
						userInfo.costumeInfo = costumeInfo;

						var prefix = itemData.prefixSlot.prefix[0];
						if (null != prefix)
						{
							costumeInfo.prefixCode1 = prefix.prefixCode;
							costumeInfo.blessed1 = prefix.blessedType;
						}

						prefix = itemData.prefixSlot.prefix[1];
						if (null != prefix)
						{
							costumeInfo.prefixCode2 = prefix.prefixCode;
							costumeInfo.blessed2 = prefix.blessedType;
						}
					}

					userInfo.isCostumeVisible = !avatar.isCostumeHide;
				}

				userInfo.achievementRecord = avatar.achievementRecord;
			}

			userInfo.representSupporter = (Int32)representativeSupporterCode;
			// An account that has chosen no representative supporter (a new one) shows level 0.
			userInfo.level = (Int16)(representativeSupporter == null ? 0 : representativeSupporter.currentLevel);

			if (StageType.canSpawnSupporters(stageType))
			{
				//! Supporter 1.
				var supporter = account.mainSupporter;
				if (null != supporter)
				{
					var baseSupporterInfo = new BaseSupporterInfo();
					{
						baseSupporterInfo.npcCode = (UInt32)supporter.dataCode;
						baseSupporterInfo.level = (UInt16)supporter.currentLevel;
						baseSupporterInfo.experience = supporter.currentExperience;
						baseSupporterInfo.skillLevel = (UInt16)supporter.activeSkill.level;

						//! Equipments
						{
							baseSupporterInfo.equipments = new List<ItemInfo>();
							var equipmentSlotMax = 10;

							for (var i = 0; i < equipmentSlotMax; ++i)
							{
								var itemData = supporter.getEquippedItem((EquipSlot.Value)i);
								if (null == itemData)
								{
									continue;
								}

								var itemInfo = new ItemInfo(itemData, i);
								baseSupporterInfo.equipments.Add(itemInfo);
							}
						}
					}

					userInfo.isValidSupporter1 = true;
					userInfo.supporter1 = baseSupporterInfo;
				}

				//! Supporter 2.
				supporter = account.subSupporter;
				if (null != supporter)
				{
					var baseSupporterInfo = new BaseSupporterInfo();
					{
						baseSupporterInfo.npcCode = (UInt32)supporter.dataCode;
						baseSupporterInfo.level = (UInt16)supporter.currentLevel;
						baseSupporterInfo.experience = supporter.currentExperience;
						baseSupporterInfo.skillLevel = (UInt16)supporter.activeSkill.level;

						//! Equipments
						{
							baseSupporterInfo.equipments = new List<ItemInfo>();
							var equipmentSlotMax = 10;

							for (var i = 0; i < equipmentSlotMax; ++i)
							{
								var itemData = supporter.getEquippedItem((EquipSlot.Value)i);
								if (null == itemData)
								{
									continue;
								}

								var itemInfo = new ItemInfo(itemData, i);
								baseSupporterInfo.equipments.Add(itemInfo);
							}
						}
					}

					userInfo.isValidSupporter2 = true;
					userInfo.supporter2 = baseSupporterInfo;
				}
			}

			//! Pets.
			if (StageType.canSpawnPets(stageType))
			{
				var mainPet = account.ingameMainPet;
				var subPet = account.ingameSubPet;

				if (null != mainPet || null != subPet)
				{
					if (null != userInfo.pets)
					{
						userInfo.pets.Clear();
					}
					else
					{
						userInfo.pets = new List<PetInfo>(2);
					}

					if (null != userInfo.petSkills)
					{
						userInfo.petSkills.Clear();
					}
					else
					{
						userInfo.petSkills = new List<PetPassiveSkill>();
					}
				}

				//! Main Pet.
				if (null != mainPet)
				{
					userInfo.pets.Add(mainPet.toPetInfo());

					//! Pet Skill
					{
						var passiveSkills = mainPet.getPetPassiveSkills();

						for (int i = 0, count = passiveSkills.Count; i < count; ++i)
						{
							userInfo.petSkills.Add(passiveSkills[i]);
						}
					}
				}

				//! Sub Pet.
				if (null != subPet)
				{
					userInfo.pets.Add(subPet.toPetInfo());

					//! Pet Skill
					{
						var passiveSkills = subPet.getPetPassiveSkills();

						for (int petSkillIndex = 0, petSkillCount = passiveSkills.Count; petSkillIndex < petSkillCount; ++petSkillIndex)
						{
							userInfo.petSkills.Add(passiveSkills[petSkillIndex]);
						}
					}
				}
			}

			return userInfo;
		}
	}
}
