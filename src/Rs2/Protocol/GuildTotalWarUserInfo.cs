/*
 * Builds a serializable snapshot of the three guild total-war parties. Each party's five slots are
 * scanned, and each occupied slot becomes a TeamSupporterInfo carrying its slot index, level, NPC
 * code, experience, active skill level and equipped items. setGuildTotalWarUserInfo must run
 * before clearTeams, since the lists are only created there.
 */
using Rs2.Multi;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
  [Serializable]
  public class GuildTotalWarUserInfo
  {
    public List<TeamSupporterInfo> teamMembers1;
    public List<TeamSupporterInfo> teamMembers2;
    public List<TeamSupporterInfo> teamMembers3;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public GuildTotalWarUserInfo()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void setGuildTotalWarUserInfo(Dictionary<PartyType, RaidParty> guildTotalWarParties)
    {
      // Each party key must be in the dictionary, otherwise the indexer throws; each call replaces
      // the list rather than adding to it.
      this.teamMembers1 = this.setGuildTotalWarPartyMember(guildTotalWarParties[PartyType.GuildTotalWarParty1]);
      this.teamMembers2 = this.setGuildTotalWarPartyMember(guildTotalWarParties[PartyType.GuildTotalWarParty2]);
      this.teamMembers3 = this.setGuildTotalWarPartyMember(guildTotalWarParties[PartyType.GuildTotalWarParty3]);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void clearTeams()
    {
      this.teamMembers1.Clear();
      this.teamMembers2.Clear();
      this.teamMembers3.Clear();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private List<TeamSupporterInfo> setGuildTotalWarPartyMember(RaidParty guildTotalWarParty)
    {
      List<TeamSupporterInfo> teamSupporterInfoList = new List<TeamSupporterInfo>();
      for (int slot = 0; slot < 5; ++slot)
      {
        Supporter member = guildTotalWarParty.getMember(slot);
        if (member != null)
          teamSupporterInfoList.Add(this.makeDataToSupporterInfo(member, slot));
      }
      return teamSupporterInfoList;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private TeamSupporterInfo makeDataToSupporterInfo(Supporter supporter, int slot)
    {
      TeamSupporterInfo teamSupporterInfo = new TeamSupporterInfo();
      List<ItemInfo> itemInfoList = new List<ItemInfo>();
      // Walks the equip slot values from MainWeapon up to but not including 10, keeping each
      // equipped item with its slot number.
      for (EquipSlot.Value slot1 = EquipSlot.Value.MainWeapon; (int) slot1 < 10; ++slot1)
      {
        EquipmentItem equippedItem = supporter.getEquippedItem(slot1);
        if (equippedItem != null)
          itemInfoList.Add(new ItemInfo((InventoryItem) equippedItem, (int) slot1));
      }
      teamSupporterInfo.slot = slot;
      teamSupporterInfo.level = (ushort) supporter.currentLevel;
      teamSupporterInfo.npcCode = (uint) supporter.dataCode;
      teamSupporterInfo.experience = supporter.currentExperience;
      teamSupporterInfo.skillLevel = (ushort) supporter.activeSkill.level;
      teamSupporterInfo.equipments = itemInfoList;
      return teamSupporterInfo;
    }
  }
}
