/*
 * Loads a test-play setup stored as an asset and pushes it into the game's account and manager
 * singletons, so a scene can be played with local data. loadAndInitialize loads the asset once
 * into the static instance and runs initialize. initialize fills the account in a fixed order:
 * account id, pets, avatars, supporters, inventory, then money and tickets. setGameMode and the
 * get...UserInfo builders later read the same serialized arrays by index. In the supporter and pet
 * lookups, an out-of-range index becomes null rather than an error.
 */
using System.Collections.Generic;

using UnityEngine;

using Rs2;
using Rs2.Protocol;

namespace Rs2
{
	/// <summary>
	/// 테스트 플레이에서 사용할 데이터를 설정하기 위한 ScriptableObject 클래스.
	/// </summary>
	[System.Serializable]
	public class TestPlayData : ScriptableObject
	{
		/*****************************************************************/
		/* 멤버 변수 */
		/*****************************************************************/
		public StageType.Value stageType;
		/// <summary>
		/// Indexes into avatars, supporters and pets that decide the local player's active avatar,
		/// party members and pet slots.
		/// </summary>
		public TestAvatarInfo myAvatarInfo;
		/// <summary>
		/// Same index scheme, read only by getMultiPlayUserInfo.
		/// </summary>
		public TestAvatarInfo pvpAvatarInfo;
		public TestTotalWarInfo totalWarInfo; // 초대전 정보
		public TestGuildTotalWarInfo guildTotalWarInfo; // 길드전 정보
		/// <summary>
		/// Entries are changed in place by initAvatarInfo, so the asset's level, experience and
		/// fatigue values are overwritten at runtime.
		/// </summary>
		public AvatarInfo[] avatars;
		public SupporterInfo[] supporters;
		/// <summary>
		/// initPet overwrites each entry's petId with its position plus one, so pets[0] gets id 1.
		/// </summary>
		public PetInfo[] pets;
		/// <summary>
		/// Entries whose skillCode is 0 are ignored by initPetPassiveSkills.
		/// </summary>
		public TestPetPassiveSkill[] petPassiveSkills;
		public int hpPotionCount;
		public int cpPotionCount;
		public int gold;
		public int cash;
		public int raidTicket;
		public int fatigue;
		/// <summary>
		/// initInventory overwrites each entry's itemId with its list index, starting at 0.
		/// </summary>
		public List<ItemInfo> items;
		

		/*****************************************************************/
		/* 프라퍼티 */
		/*****************************************************************/
		public static TestPlayData instance
		{
			// Null until loadAndInitialize succeeds; set nowhere else in this class.
			get;
			private set;
		}
		

		/*****************************************************************/
		/* 퍼블릭 메서드 */
		/*****************************************************************/
		public static void loadAndInitialize()
		{
			// Repeat calls do nothing, so the account is filled only once per loaded instance.
			if (instance != null)
			{
				return;
			}
			// The path is relative to a Resources folder, as Resources.Load requires.
			instance = Resources.Load<TestPlayData>("test/TestPlayData");
			instance.initialize();
		}
		
		
		/// <summary>
		/// Each step writes into Singleton&lt;Account&gt;, and the account id is set before any
		/// avatar, pet or supporter is added.
		/// </summary>
		public void initialize()
		{
			initAccount();
			initPet();
			initAvatar();
			initSupporter();
			initInventory();
			initMoneyAndTicket();
		}
		
		
		public void setGameMode()
		{
			// In job preview the scene manager's template and stage type are left untouched.
			if (MonoSingleton<SceneManager>.instance.isJobPreview)
			{
				return;
			}
			// Only the stage types listed here are kept as they are.
			bool isTestableStage = stageType == StageType.Value.Dual
				|| stageType == StageType.Value.Raid
				|| stageType == StageType.Value.Tower
				|| stageType == StageType.Value.TotalWar
				|| stageType == StageType.Value.GuildTotalWar
				|| stageType == StageType.Value.MultiPlayDual
				|| stageType == StageType.Value.MultiPlayFriendly
				|| stageType == StageType.Value.MultiPlayRaid
				|| stageType == StageType.Value.Tutorial
				|| stageType == StageType.Value.DailyDungeon;
			if (!isTestableStage)
			{
				// This overwrites the serialized field itself, so later reads of stageType also
				// see Mission.
				stageType = StageType.Value.Mission;
			}
			// The template for the currently loaded scene, or a fixed fallback when the scene is
			// not in the table.
			SceneTemplate sceneTemplate = getCurrentSceneTemplate();
			MonoSingleton<SceneManager>.instance.setSceneTemplate(sceneTemplate, stageType);
		}
		
	
		public MultiPlayUserInfo getMultiPlayUserInfo()
		{
			MultiPlayUserInfo userInfo = new MultiPlayUserInfo();
			// avatarIndex is read directly and must be a valid index into avatars.
			userInfo.avatarInfo = avatars[pvpAvatarInfo.avatarIndex];
			// An invalid supporter index leaves the slot null.
			userInfo.supporter1 = getSupporterInfo(pvpAvatarInfo.mainSupporterIndex);
			userInfo.supporter2 = getSupporterInfo(pvpAvatarInfo.subSupporterIndex);
			// Handles both a null list and one already set by the constructor, so the list always
			// starts empty.
			if (userInfo.pets == null)
			{
				userInfo.pets = new List<PetInfo>(2);
			}
			else
			{
				userInfo.pets.Clear();
			}
			// Main pet goes first, then sub pet, so the list holds 0 to 2 entries; invalid indices
			// are left out instead of being added as null.
			PetInfo mainPetInfo = getPetInfo(pvpAvatarInfo.mainPetIndex);
			if (mainPetInfo != null)
			{
				userInfo.pets.Add(mainPetInfo);
			}
			PetInfo subPetInfo = getPetInfo(pvpAvatarInfo.subPetIndex);
			if (subPetInfo != null)
			{
				userInfo.pets.Add(subPetInfo);
			}
			return userInfo;
		}
		
	
		public TotalWarUserInfo getAllyTotalWarUserInfo()
		{
			TotalWarUserInfo userInfo = new TotalWarUserInfo();
			// The local account id; the enemy builder uses this id plus one so the two sides
			// differ.
			userInfo.accountId = Singleton<Account>.instance.id;
			userInfo.nickname = "아군";
			// Every team gets the same supporters, and the index array's length sets the count.
			// getSupporterInfo returns null for an invalid index, and that null is added as is.
			userInfo.teamMembers1 = new List<BaseSupporterInfo>(5);
			userInfo.teamMembers2 = new List<BaseSupporterInfo>(5);
			userInfo.teamMembers3 = new List<BaseSupporterInfo>(5);
			for (int i = 0, length = totalWarInfo.allySupporterIndice.Length; i < length; i++)
			{
				SupporterInfo supporterInfo = getSupporterInfo(totalWarInfo.allySupporterIndice[i]);
				userInfo.teamMembers1.Add(supporterInfo);
				userInfo.teamMembers2.Add(supporterInfo);
				userInfo.teamMembers3.Add(supporterInfo);
			}
			return userInfo;
		}
		
	
		public TotalWarUserInfo getEnemyTotalWarUserInfo()
		{
			TotalWarUserInfo userInfo = new TotalWarUserInfo();
			userInfo.accountId = Singleton<Account>.instance.id + 1;
			userInfo.nickname = "적군";
			userInfo.teamMembers1 = new List<BaseSupporterInfo>(5);
			userInfo.teamMembers2 = new List<BaseSupporterInfo>(5);
			userInfo.teamMembers3 = new List<BaseSupporterInfo>(5);
			// Mirrors the ally builder but reads enemySupporterIndice.
			for (int i = 0, length = totalWarInfo.enemySupporterIndice.Length; i < length; i++)
			{
				SupporterInfo supporterInfo = getSupporterInfo(totalWarInfo.enemySupporterIndice[i]);
				userInfo.teamMembers1.Add(supporterInfo);
				userInfo.teamMembers2.Add(supporterInfo);
				userInfo.teamMembers3.Add(supporterInfo);
			}
			return userInfo;
		}
		
		public GuildTotalWarUserInfo getGuildTotalWarUserInfo()
		{
			GuildTotalWarUserInfo userInfo = new GuildTotalWarUserInfo();
			userInfo.teamMembers1 = new List<TeamSupporterInfo>(5);
			userInfo.teamMembers2 = new List<TeamSupporterInfo>(5);
			userInfo.teamMembers3 = new List<TeamSupporterInfo>(5);
			// Each team uses its own index array, and slot is the position within that array.
			// Invalid indices are skipped without renumbering, so [0, -1, 2] yields slots 0 and 2.
			for (int i = 0, length = guildTotalWarInfo.supporterIndice1.Length; i < length; i++)
			{
				TeamSupporterInfo supporterInfo = getTeamSupporterInfo(guildTotalWarInfo.supporterIndice1[i], i);
				if (supporterInfo == null)
				{
					continue;
				}
				userInfo.teamMembers1.Add(supporterInfo);
			}
			for (int i = 0, length = guildTotalWarInfo.supporterIndice2.Length; i < length; i++)
			{
				TeamSupporterInfo supporterInfo = getTeamSupporterInfo(guildTotalWarInfo.supporterIndice2[i], i);
				if (supporterInfo == null)
				{
					continue;
				}
				userInfo.teamMembers2.Add(supporterInfo);
			}
			for (int i = 0, length = guildTotalWarInfo.supporterIndice3.Length; i < length; i++)
			{
				TeamSupporterInfo supporterInfo = getTeamSupporterInfo(guildTotalWarInfo.supporterIndice3[i], i);
				if (supporterInfo == null)
				{
					continue;
				}
				userInfo.teamMembers3.Add(supporterInfo);
			}
			return userInfo;
		}
		
		
		public Avatar getRandomAvatar()
		{
			// Re-runs initAvatarInfo on the chosen array entry. The new Avatar is not added to the
			// account.
			AvatarInfo avatarInfo = RandomUtil.selectRandomly<AvatarInfo>(avatars);
			initAvatarInfo(avatarInfo);
			Avatar avatar = new Avatar(avatarInfo, null);
			return avatar;
		}


		/*****************************************************************/
		/* 프라이빗 메서드 */
		/*****************************************************************/
		private void initAccount()
		{
			// Random.Range's upper bound is exclusive. Negative results wrap when cast to ulong,
			// so -1 becomes 18446744073709551615.
			Singleton<Account>.instance.id = (ulong) Random.Range(int.MinValue, int.MaxValue);
		}
		

		private void initAvatar()
		{
			// If the account already has avatars, only the active avatar's stats are recomputed;
			// avatar creation, selection and the stall setting are all skipped.
			if (Singleton<Account>.instance.hasAvatar)
			{
				Singleton<Account>.instance.activeAvatar.updateStats(null, false, false);
				return;
			}
			// 아바타 생성
			foreach (AvatarInfo avatarInfo in avatars)
			{
				initAvatarInfo(avatarInfo);
				Avatar avatar = new Avatar(avatarInfo, null);
				Singleton<Account>.instance.addAvatar(avatar);
			}
			int activeAvatarIndex = myAvatarInfo.avatarIndex;
			// An out-of-range index makes no selection here.
			if (0 <= activeAvatarIndex && activeAvatarIndex < avatars.Length)
			{
				AvatarInfo activeAvatarInfo = avatars[activeAvatarIndex];
				Singleton<Account>.instance.selectAvatar(activeAvatarInfo.asAvatarId);
			}
			Singleton<Account>.instance.setStall((DataCode.Value) 436207617);
		}

		
		private void initAvatarInfo(AvatarInfo avatarInfo)
		{
			// Level 0 becomes 1, so the experience table lookup never uses level 0.
			avatarInfo.level = (ushort) Mathf.Max(avatarInfo.level, 1);
			ExpTemplate expTemplate = ExpTable.instance.getTemplate(avatarInfo.level);
			// Puts the avatar one point short of the template's maxExp, e.g. a maxExp of 100 gives
			// 99.
			avatarInfo.experience = expTemplate.maxExp - 1;
			// Fatigue starts full, counted from the current server time.
			avatarInfo.fatigue = expTemplate.entry.max_fatigue;
			avatarInfo.fatigueUpdateTimeUTC = TimeManager.serverTimeUTC;
		}
		
		
		private void initSupporter()
		{
			for (int supporterIndex = 0; supporterIndex < supporters.Length; supporterIndex++)
			{
				SupporterInfo supporter = supporters[supporterIndex];
				initSupporterInfo(supporter);
				// Every configured supporter is added to the account before any party refers to it
				// by npcDataCode.
				Singleton<Account>.instance.addSupporterInfo(supporter, true);
			}

			RaidParty raidParty = Singleton<SupporterManager>.instance.getRaidParty(PartyType.RaidParty1);
			// Position i in partySupporterIndexes fills raid party slot i. An invalid index leaves
			// that slot as it was.
			for (int i = 0, length = myAvatarInfo.partySupporterIndexes.Length; i < length; i++)
			{
				int partySupporterIndex = myAvatarInfo.partySupporterIndexes[i];
				SupporterInfo partySupporterInfo = getSupporterInfo(partySupporterIndex);
				if (partySupporterInfo == null)
				{
					continue;
				}
				raidParty.setMember(i, partySupporterInfo.npcDataCode);
			}
			// Selected only after its members are set.
			Singleton<SupporterManager>.instance.selectRaidParty(PartyType.RaidParty1, null, "TestPlay");

			NormalParty normalParty = Singleton<SupporterManager>.instance.getNormalParty(PartyType.NormalParty1);
			// The main supporter goes to normal party slot 0 and the sub supporter to slot 1; each
			// is skipped when its index is invalid.
			SupporterInfo supporterInfo = getSupporterInfo(myAvatarInfo.mainSupporterIndex);
			if (supporterInfo != null)
			{
				normalParty.setMember(0, supporterInfo.npcDataCode);
			}

			supporterInfo = getSupporterInfo(myAvatarInfo.subSupporterIndex);
			if (supporterInfo != null)
			{
				normalParty.setMember(1, supporterInfo.npcDataCode);
			}
		}
		
		
		private void initSupporterInfo(SupporterInfo supporter)
		{
			supporter.level = (ushort) Mathf.Max(supporter.level, 1);
			ExpTemplate expTemplate = ExpTable.instance.getTemplate(supporter.level);
			// Same experience rule as avatars, but fatigue is not set.
			supporter.experience = expTemplate.maxExp - 1;
		}
		

		private void initPet()
		{
			Account account = Singleton<Account>.instance;
			// Clears the pet inventory first, so it holds only the pets from this asset.
			account.petInventory.initPetInventory();
			List<PetPassiveSkill> petPassiveSkillList = initPetPassiveSkills();
			for (int i = 0, length = pets.Length; i < length; i++)
			{
				PetInfo petInfo = pets[i];
				petInfo.petId = (ulong) (i + 1);
				PetData petData = new PetData(petInfo);
				// Every pet gets the same list, which may be null. Each PetPassiveSkill carries
				// its own petId.
				petData.setPassiveSkills(petPassiveSkillList);
				ininitPetInfo(petData);
				account.petInventory.addPet(petData);
			}

			// Looked up in the inventory by the ids assigned in the loop above, so this must run
			// after it.
			PetData mainPetData = getPetData(myAvatarInfo.mainPetIndex);
			PetData subPetData = getPetData(myAvatarInfo.subPetIndex);
			// 테스트 데이터에서 육성 정보는 보이지 않으니 기본 정보로 설정해줍니다.
			if (mainPetData != null)
			{
				mainPetData.slot = 1;
			}
			if (subPetData != null)
			{
				subPetData.slot = 2;
			}
			
			// 펫 선택
			account.setInGamePetForTest(mainPetData, subPetData);
			
			// Logs each pet's code and the code rebuilt from its group code and grade, so the two
			// can be compared.
			PetData[] petInventoryPets = account.petInventory.getPets();
			for (int i = 0, length = petInventoryPets.Length; i < length; i++)
			{
				DataCode.Value petCode = petInventoryPets[i].getDataCode();
				int groupCode = PetCode.getPetGroupCode(petCode);
				int grade = PetCode.getGradeIndex(petCode);
				Debug.Log("<color=#ff9900> petCode : " + petCode + " groupCode : " + groupCode + " grade : " + grade + " petCode : " + PetCode.getDataCode((uint)groupCode, grade) + "</color>");
			}
		}
		
		private void ininitPetInfo(PetData petData)
		{
			petData.isNew = true;
		}
		
		
		private List<PetPassiveSkill> initPetPassiveSkills()
		{
			// Returns null rather than an empty list when nothing is configured.
			if (petPassiveSkills == null || petPassiveSkills.Length <= 0)
			{
				return null;
			}
			
			List<PetPassiveSkill> petPassiveSkillList = new List<PetPassiveSkill>();
			for (int i = 0, length = petPassiveSkills.Length; i < length; i++)
			{
				TestPetPassiveSkill testPetPassiveSkill = petPassiveSkills[i];
				if (testPetPassiveSkill.skillCode == 0)
				{
					continue;
				}
				
				PetPassiveSkill petPassiveSkill = new PetPassiveSkill();
				petPassiveSkill.petId = testPetPassiveSkill.petId;
				petPassiveSkill.slot = testPetPassiveSkill.slot;
				petPassiveSkill.skillCode = (DataCode.Value) testPetPassiveSkill.skillCode;
				petPassiveSkillList.Add(petPassiveSkill);
			}
			return petPassiveSkillList;
		}
		

		private void initInventory()
		{
			Inventory inventory = Singleton<Account>.instance.inventory;
			// Potions are created only for positive counts, with fixed item ids 10001 and 10002.
			if (hpPotionCount > 0)
			{
				ItemInfo itemInfo = new ItemInfo();
				itemInfo.itemId = 10001;
				itemInfo.itemDataCode = PropertyTable.hpPotionCode;
				itemInfo.itemCount = hpPotionCount;
				inventory.createItem(itemInfo);
			}
			if (cpPotionCount > 0)
			{
				ItemInfo itemInfo = new ItemInfo();
				itemInfo.itemId = 10002;
				itemInfo.itemDataCode = PropertyTable.cpPotionCode;
				itemInfo.itemCount = cpPotionCount;
				inventory.createItem(itemInfo);
			}
			for (int i = 0, length = items.Count; i < length; i++)
			{
				ItemInfo itemInfo = items[i];
				itemInfo.itemId = (ulong) i;
				Singleton<Account>.instance.inventory.createItem(itemInfo);
			}
		}
		

		private void initMoneyAndTicket()
		{
			// The values are cast to uint, so a negative gold of -1 becomes 4294967295.
			Singleton<Account>.instance.setGold((uint) gold);
			Singleton<Account>.instance.setCash((uint) cash);
			// Adds to the account's current raid tickets instead of setting the count.
			Singleton<Account>.instance.increaseRaidTicket((uint) raidTicket);
		}


		/*****************************************************************/
		/* Private 메서드 */
		/*****************************************************************/
		private SceneTemplate getCurrentSceneTemplate()
		{
			string sceneAssetName = SceneManager.getCurrentSceneName();
			// Falls back to a fixed scene asset name when the current scene has no template.
			SceneTemplate template = SceneTable.instance.getTemplateByAssetName(sceneAssetName);
			if (template == null)
			{
				template = SceneTable.instance.getTemplateByAssetName("dameld_1_01");
			}
			return template;
		}

		/// <summary>
		/// Returns the serialized array entry itself, or null for an invalid index.
		/// </summary>
		private SupporterInfo getSupporterInfo(int supporterIndex)
		{
			if (isValidSuppoterIndex(supporterIndex))
			{
				return supporters[supporterIndex];
			}
			return null;
		}
		
		
		private TeamSupporterInfo getTeamSupporterInfo(int supporterIndex, int slotIndex)
		{
			if (isValidSuppoterIndex(supporterIndex) == false)
			{
				return null;
			}
			BaseSupporterInfo supporter = supporters[supporterIndex];
			// Wraps the array entry in a new TeamSupporterInfo, which carries the slot from the
			// caller.
			TeamSupporterInfo teamSupporterInfo = new TeamSupporterInfo(supporter);
			teamSupporterInfo.slot = slotIndex;
			return teamSupporterInfo;
		}

		
		private PetInfo getPetInfo(int petIndex)
		{
			if (isValidPetIndex(petIndex))
			{
				return pets[petIndex];
			}
			return null;
		}
		
		
		/// <summary>
		/// Unlike getPetInfo, this returns the inventory's PetData found by the petId that initPet
		/// assigned.
		/// </summary>
		private PetData getPetData(int petIndex)
		{
			if (isValidPetIndex(petIndex))
			{
				ulong petId = pets[petIndex].petId;
				PetData petData = Singleton<Account>.instance.petInventory.getPetByPetId(petId);
				return petData;
			}
			return null;
		}
		
		
		private bool isValidSuppoterIndex(int index)
		{
			// A negative index such as -1 fails this check, so callers get null.
			return 0 <= index && index < supporters.Length;
		}
		
		
		private bool isValidPetIndex(int index)
		{
			return 0 <= index && index < pets.Length;
		}
	}
}
