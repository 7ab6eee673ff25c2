/*
 * Turns role, sub-role and job enum values into display text by picking a localization key for
 * each value and passing it to L10n.getText. No state is kept and the methods can be called in any
 * order. The name lookups for roles and sub-roles are handed to the Npc helper, while descriptions
 * and job names use keys chosen here. Values with no case get a fallback: an empty string
 * everywhere except sub-role descriptions, which give "-".
 */
using System;
using UnityEngine;
using Rs2;

namespace ContentHelper
{
  public static class Player
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string getRoleDesc(RoleType.Value roleType)
    {
      // Only tanker, dealer and supporter have description keys, so any other role yields an empty
      // string and the UI shows nothing.
      switch (roleType)
      {
        case RoleType.Value.tanker:
          return L10n.getText("txt_ui_role_desc_tanker");
        case RoleType.Value.dealer:
          return L10n.getText("txt_ui_role_desc_dealer");
        case RoleType.Value.supporter:
          return L10n.getText("txt_ui_role_desc_supporter");
        default:
          return string.Empty;
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string getSubRoleDesc(SubRoleType.Value subRoleType)
    {
      // All has its own description key, separate from the eight single sub-roles.
      switch (subRoleType)
      {
        case SubRoleType.Value.Healer:
          return L10n.getText("txt_ui_subrole_desc_healer");
        case SubRoleType.Value.Nuker:
          return L10n.getText("txt_ui_subrole_desc_nuker");
        case SubRoleType.Value.Infighter:
          return L10n.getText("txt_ui_subrole_desc_infighter");
        case SubRoleType.Value.Shooter:
          return L10n.getText("txt_ui_subrole_desc_shooter");
        case SubRoleType.Value.Debuffer:
          return L10n.getText("txt_ui_subrole_desc_debuffer");
        case SubRoleType.Value.Defender:
          return L10n.getText("txt_ui_subrole_desc_defender");
        case SubRoleType.Value.Buffer:
          return L10n.getText("txt_ui_subrole_desc_buffer");
        case SubRoleType.Value.Summoner:
          return L10n.getText("txt_ui_subrole_desc_summoner");
        case SubRoleType.Value.All:
          return L10n.getText("txt_ui_subrole_desc_all");
      }

      // Unmatched sub-roles end up here, so this method alone returns a visible "-" rather than an
      // empty string.
      return "-";
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string getTransJobName(JobType.Value jobType)
    {
      // Each of the eight jobs maps to a key built as "txt_job_" plus the job name plus "_trans",
      // for example Priest to "txt_job_Priest_trans". A new job value needs its own case here and
      // in getTransJobDesc, or it gets an empty name.
      switch (jobType)
      {
        case JobType.Value.Swordsman:
          return L10n.getText("txt_job_Swordsman_trans");
        case JobType.Value.Magician:
          return L10n.getText("txt_job_Magician_trans");
        case JobType.Value.Mercenary:
          return L10n.getText("txt_job_Mercenary_trans");
        case JobType.Value.Priest:
          return L10n.getText("txt_job_Priest_trans");
        case JobType.Value.Archer:
          return L10n.getText("txt_job_Archer_trans");
        case JobType.Value.Fighter:
          return L10n.getText("txt_job_Fighter_trans");
        case JobType.Value.Bard:
          return L10n.getText("txt_job_Bard_trans");
        case JobType.Value.Secretary:
          return L10n.getText("txt_job_Secretary_trans");
      }

      return string.Empty;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string getTransRoleName(RoleType.Value roleType)
    {
      // The text comes from the Npc helper, so the role name shown for players matches the one
      // shown for NPCs.
      return ContentHelper.Npc.getRoleTypeName(roleType);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string getTransSubRoleName(SubRoleType.Value subRoleType)
    {
      // Sub-role names likewise come from Npc, while their descriptions come from getSubRoleDesc
      // above.
      return ContentHelper.Npc.getSubRoleTypeName(subRoleType);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string getTransJobDesc(JobType.Value jobType)
    {
      // These are the same eight jobs as getTransJobName, in a different case order, but these
      // keys end in a two-letter code such as "MN" for Magician.
      switch (jobType)
      {
        case JobType.Value.Swordsman:
          return L10n.getText("txt_job_trans_desc_SM");
        case JobType.Value.Magician:
          return L10n.getText("txt_job_trans_desc_MN");
        case JobType.Value.Fighter:
          return L10n.getText("txt_job_trans_desc_FT");
        case JobType.Value.Archer:
          return L10n.getText("txt_job_trans_desc_AC");
        case JobType.Value.Priest:
          return L10n.getText("txt_job_trans_desc_PT");
        case JobType.Value.Bard:
          return L10n.getText("txt_job_trans_desc_BD");
        case JobType.Value.Secretary:
          return L10n.getText("txt_job_trans_desc_SC");
        case JobType.Value.Mercenary:
          return L10n.getText("txt_job_trans_desc_MC");
      }

      // Jobs with no case get an empty description, the same fallback as getTransJobName.
      return string.Empty;
    }
  }
}
