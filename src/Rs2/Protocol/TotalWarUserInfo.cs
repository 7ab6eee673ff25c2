/*
 * Builds a serializable description of a total-war participant with three teams of supporters,
 * from one of three sources: the local account's parties, another user's data received as
 * TotalwarAccountInfo and TotalwarInfo, or bot groups chosen from data tables by difficulty. Each
 * setter overwrites the id, the nickname and all three team lists. Each team entry is a
 * BaseSupporterInfo with level, experience, NPC code, skill level and equipment. Unlike the guild
 * variant, entries carry no slot number, so gaps in a party collapse.
 */
using Rs2.Multi;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
  [Serializable]
  public class TotalWarUserInfo
  {
    public ulong accountId;
    public string nickname;
    public byte difficulty;
    public List<BaseSupporterInfo> teamMembers1;
    public List<BaseSupporterInfo> teamMembers2;
    public List<BaseSupporterInfo> teamMembers3;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public TotalWarUserInfo()
    {
    }

    public ulong asAccountId
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return this.accountId;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void setTotalWarLocalUserInfo(Dictionary<PartyType, RaidParty> totalWarParties)
    {
      // The local variant reads id and nickname from the Account singleton and leaves difficulty
      // unchanged, which is 0 on a fresh instance.
      Account instance = Singleton<Account>.instance;
      this.accountId = instance.id;
      this.nickname = instance.accountNick;
      this.teamMembers1 = this.setTotalWarPartyMember(totalWarParties[PartyType.TotalWarParty1]);
      this.teamMembers2 = this.setTotalWarPartyMember(totalWarParties[PartyType.TotalWarParty2]);
      this.teamMembers3 = this.setTotalWarPartyMember(totalWarParties[PartyType.TotalWarParty3]);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void setTotalWarOtherUserInfo(byte difficulty, TotalwarAccountInfo accountInfo, TotalwarInfo totalWarInfo)
    {
      // supporters must hold at least three team entries, indexed 0 to 2 for teams 1 to 3; fewer
      // entries throws.
      this.accountId = (ulong) accountInfo.accountId;
      this.difficulty = difficulty;
      this.nickname = accountInfo.nickname;
      List<TotalwarTeamInfo> supporters = totalWarInfo.supporters;
      // Equipment arrives as one flat list for all supporters; it is grouped by supporter id once,
      // and that map is shared by the three team builds.
      Dictionary<int, List<ItemInfo>> equipmentsClassifyBySupporter = this.getTotalWarChallengersEquip(totalWarInfo.equip);
      this.teamMembers1 = this.setTotalWarOtherPartyMember(supporters[0], equipmentsClassifyBySupporter);
      this.teamMembers2 = this.setTotalWarOtherPartyMember(supporters[1], equipmentsClassifyBySupporter);
      this.teamMembers3 = this.setTotalWarOtherPartyMember(supporters[2], equipmentsClassifyBySupporter);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void setBotInfo(byte difficulty)
    {
      uint groupIndexByDiffuculty = BaseDataTable<TotalWarBotGroupTable, TotalWarBotGroupTemplate, DataCode.Value>.instance.getGroupIndexByDiffuculty(difficulty);
      // Bot ids are derived from difficulty, so difficulty 0 gives id 1 and difficulty 4 gives id
      // 5; two bots of the same difficulty share an id.
      this.accountId = (ulong) (difficulty + 1);
      this.difficulty = difficulty;
      // The nickname is the localized name of the group code for team 1, the same code used for
      // team 1's template below.
      DataCode.Value nicknameCode = TotalWarBotGroupCode.getTotalWarBotGroupCode(groupIndexByDiffuculty, 1);
      this.nickname = L10n.getDataCodeName(nicknameCode);
      DataCode.Value totalWarBotGroupCode1 = TotalWarBotGroupCode.getTotalWarBotGroupCode(groupIndexByDiffuculty, 1);
      TotalWarBotGroupTemplate templateFromDb1 = BaseDataTable<TotalWarBotGroupTable, TotalWarBotGroupTemplate, DataCode.Value>.instance.getTemplate(totalWarBotGroupCode1);
      this.teamMembers1 = this.setBotPartyMember(templateFromDb1);
      DataCode.Value totalWarBotGroupCode2 = TotalWarBotGroupCode.getTotalWarBotGroupCode(groupIndexByDiffuculty, 2);
      TotalWarBotGroupTemplate templateFromDb2 = BaseDataTable<TotalWarBotGroupTable, TotalWarBotGroupTemplate, DataCode.Value>.instance.getTemplate(totalWarBotGroupCode2);
      this.teamMembers2 = this.setBotPartyMember(templateFromDb2);
      DataCode.Value totalWarBotGroupCode3 = TotalWarBotGroupCode.getTotalWarBotGroupCode(groupIndexByDiffuculty, 3);
      TotalWarBotGroupTemplate templateFromDb3 = BaseDataTable<TotalWarBotGroupTable, TotalWarBotGroupTemplate, DataCode.Value>.instance.getTemplate(totalWarBotGroupCode3);
      this.teamMembers3 = this.setBotPartyMember(templateFromDb3);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void clearTeams()
    {
      // Throws if no setter has run yet, since the lists are null on a new instance.
      this.teamMembers1.Clear();
      this.teamMembers2.Clear();
      this.teamMembers3.Clear();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private List<BaseSupporterInfo> setTotalWarPartyMember(RaidParty totalWarParty)
    {
      List<BaseSupporterInfo> baseSupporterInfoList = new List<BaseSupporterInfo>();
      // Occupied slots among the five are kept in slot order; a lone member in slot 4 yields a
      // one-entry list.
      for (int slot = 0; slot < 5; ++slot)
      {
        Supporter member = totalWarParty.getMember(slot);
        if (member != null)
          baseSupporterInfoList.Add(this.makeDataToSupporterInfo(member));
      }
      return baseSupporterInfoList;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private List<BaseSupporterInfo> setTotalWarOtherPartyMember(TotalwarTeamInfo supporters, Dictionary<int, List<ItemInfo>> equipmentsClassifyBySupporter)
    {
      List<BaseSupporterInfo> baseSupporterInfoList = new List<BaseSupporterInfo>();
      List<TotalwarSupporterInfo> teamInfo = supporters.teamInfo;
      // Unlike the local and bot builds, this walks however many entries the server sent and skips
      // null ones.
      for (int index = 0; index < teamInfo.Count; ++index)
      {
        TotalwarSupporterInfo totalWarSupporterInfo = teamInfo[index];
        if (totalWarSupporterInfo != null)
        {
          int supporterId = totalWarSupporterInfo.supporterId;
          List<ItemInfo> equipments = (List<ItemInfo>) null;
          // The map is null when the server's equip list was null, and then the lookup is
          // skipped. On a miss, equipments stays null and is replaced later.
          if (equipmentsClassifyBySupporter != null)
            equipmentsClassifyBySupporter.TryGetValue(supporterId, out equipments);
          BaseSupporterInfo otherUserDataToSupporterInfo = this.makeOtherUserDataToSupporterInfo(totalWarSupporterInfo, equipments);
          baseSupporterInfoList.Add(otherUserDataToSupporterInfo);
        }
      }
      return baseSupporterInfoList;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private List<BaseSupporterInfo> setBotPartyMember(TotalWarBotGroupTemplate groupTemplate)
    {
      List<BaseSupporterInfo> baseSupporterInfoList = new List<BaseSupporterInfo>();
      for (int slot = 0; slot < 5; ++slot)
      {
        // A bot slot with no supporter template is skipped, so a group may yield fewer than five
        // members.
        TotalWarBotSupporterTemplate template = BaseDataTable<TotalWarBotSupporterTable, TotalWarBotSupporterTemplate, DataCode.Value>.instance.getTemplate(groupTemplate.getBotSupporterDataCode(slot));
        if (template != null)
          baseSupporterInfoList.Add(this.makeBotDataToSupporterInfo(template));
      }
      return baseSupporterInfoList;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private BaseSupporterInfo makeDataToSupporterInfo(Supporter supporter)
    {
      BaseSupporterInfo baseSupporterInfo = new BaseSupporterInfo();
      baseSupporterInfo.experience = supporter.currentExperience;
      baseSupporterInfo.skillLevel = (ushort) supporter.activeSkill.level;
      List<ItemInfo> itemInfoList = new List<ItemInfo>();
      // Equip slots from MainWeapon up to but not including value 10 are scanned, and empty ones
      // are left out.
      for (EquipSlot.Value slot = EquipSlot.Value.MainWeapon; (int) slot < 10; ++slot)
      {
        EquipmentItem equippedItem = supporter.getEquippedItem(slot);
        if (equippedItem != null)
          itemInfoList.Add(new ItemInfo((InventoryItem) equippedItem, (int) slot));
      }
      baseSupporterInfo.equipments = itemInfoList;
      baseSupporterInfo.level = (ushort) supporter.currentLevel;
      baseSupporterInfo.npcCode = (uint) supporter.dataCode;
      return baseSupporterInfo;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private BaseSupporterInfo makeOtherUserDataToSupporterInfo(TotalwarSupporterInfo totalWarSupporterInfo, List<ItemInfo> equipments)
    {
      BaseSupporterInfo supporterInfo = new BaseSupporterInfo();
      // The supporter id serves as the NPC index passed to NpcCode.getDataCode alongside grade,
      // matching how bots pass npcGroupIndex.
      supporterInfo.npcCode = (uint) NpcCode.getDataCode(totalWarSupporterInfo.supporterId, totalWarSupporterInfo.grade);
      supporterInfo.level = (ushort) totalWarSupporterInfo.lv;
      // Experience is set to the minimum experience of the level in ExpTable rather than taken
      // from the received data, so a level 10 supporter gets exactly level 10's minExp.
      supporterInfo.experience = ((BaseDataTable<ExpTable, ExpTemplate, int>) ExpTable.instance).getTemplate((int) supporterInfo.level).minExp;
      supporterInfo.skillLevel = (ushort) totalWarSupporterInfo.skillLevel;
      // A supporter with no grouped equipment gets an empty list, never null.
      if (equipments != null)
        supporterInfo.equipments = equipments;
      else
        supporterInfo.equipments = new List<ItemInfo>();
      return supporterInfo;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private BaseSupporterInfo makeBotDataToSupporterInfo(TotalWarBotSupporterTemplate supporterTemplate)
    {
      BaseSupporterInfo supporterInfo = new BaseSupporterInfo();
      int index = (int) supporterTemplate.npcGroupIndex;
      int grade = (int) supporterTemplate.npcGrade;
      DataCode.Value dataCode = NpcCode.getDataCode(index, grade);
      supporterInfo.level = (ushort) supporterTemplate.npcLevel;
      ExpTemplate template = ((BaseDataTable<ExpTable, ExpTemplate, int>) ExpTable.instance).getTemplate((int) supporterInfo.level);
      // Bots likewise get their level's minimum experience, and they get a fixed skill level of 1.
      supporterInfo.experience = template.minExp;
      supporterInfo.skillLevel = (ushort) 1;
      supporterInfo.equipments = new List<ItemInfo>();
      for (EquipSlot.Value index1 = EquipSlot.Value.MainWeapon; (int) index1 < 10; ++index1)
      {
        // Equipment comes from the bot template for each equip slot, and each item keeps its slot
        // number.
        EquipmentItem equipment = supporterTemplate.getEquipment(index1);
        if (equipment != null)
          supporterInfo.equipments.Add(new ItemInfo((InventoryItem) equipment, (int) index1));
      }
      supporterInfo.npcCode = (uint) dataCode;
      return supporterInfo;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private Dictionary<int, List<ItemInfo>> getTotalWarChallengersEquip(List<ItemInfoEx> equipList)
    {
      // A null list yields a null map, which setTotalWarOtherPartyMember treats as no equipment
      // for any supporter.
      if (null == equipList)
        return (Dictionary<int, List<ItemInfo>>) null;
      Dictionary<int, List<ItemInfo>> dictionary = new Dictionary<int, List<ItemInfo>>();
      for (int index = 0; index < equipList.Count; ++index)
      {
        int supporterId = equipList[index].supporterId;
        List<ItemInfo> itemInfoList = (List<ItemInfo>) null;
        // Groups items by supporter id, creating each list the first time that id appears. For
        // example, ids 7, 7, 9 give {7: two items, 9: one item}, with items kept in their original
        // order.
        if (!dictionary.TryGetValue(supporterId, out itemInfoList))
        {
          itemInfoList = new List<ItemInfo>();
          dictionary.Add(supporterId, itemInfoList);
        }
        itemInfoList.Add((ItemInfo) equipList[index]);
      }
      return dictionary;
    }
  }
}
