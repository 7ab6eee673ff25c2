/*
 * Turns skill category and skill role enum values into localized display labels. Each known value
 * maps to a fixed text key that Rs2.L10n.getText resolves, and any value without a case shows as
 * "-".
 */
using System;

namespace ContentHelper
{
public static class Skill
{
    /// <summary>
    /// Each of the six categories has its own text key. A category added to the enum needs a case
    /// here, or it falls through to the default and shows as a dash.
    /// </summary>
    public static string getCategoryName (Rs2.SkillCategory.Value category)
    {
        switch (category) {
        case Rs2.SkillCategory.Value.Active:
            return Rs2.L10n.getText ("txt_ui_active_skill");
        case Rs2.SkillCategory.Value.TransformActive:
            return Rs2.L10n.getText ("txt_ui_transform_active_skill");
        case Rs2.SkillCategory.Value.Combo:
            return Rs2.L10n.getText ("txt_ui_combo_skill");
        case Rs2.SkillCategory.Value.Passive:
            return Rs2.L10n.getText ("txt_ui_passive_skill");
        case Rs2.SkillCategory.Value.Transform:
            return Rs2.L10n.getText ("txt_ui_transform_skill");
        case Rs2.SkillCategory.Value.Grab:
            return Rs2.L10n.getText ("txt_ui_grab_skill");
        default:
            return "-";
        }
    }

	/// <summary>
	/// All has its own text key like the other eight roles. An unlisted role falls through to the
	/// same dash that getCategoryName uses.
	/// </summary>
	public static string getRoleTypeName (Rs2.SkillRoleType.Value roleType)
	{
		switch (roleType) {
		case Rs2.SkillRoleType.Value.Shooter:
			return Rs2.L10n.getText ("txt_ui_skill_role_shooter");
		case Rs2.SkillRoleType.Value.Nuker:
			return Rs2.L10n.getText ("txt_ui_skill_role_nuker");
		case Rs2.SkillRoleType.Value.Defender:
			return Rs2.L10n.getText ("txt_ui_skill_role_defender");
		case Rs2.SkillRoleType.Value.Healer:
			return Rs2.L10n.getText ("txt_ui_skill_role_healer");
		case Rs2.SkillRoleType.Value.Buffer:
			return Rs2.L10n.getText ("txt_ui_skill_role_buffer");
		case Rs2.SkillRoleType.Value.Debuffer:
			return Rs2.L10n.getText ("txt_ui_skill_role_debuffer");
		case Rs2.SkillRoleType.Value.Infighter:
			return Rs2.L10n.getText ("txt_ui_skill_role_infighter");
		case Rs2.SkillRoleType.Value.Summoner:
			return Rs2.L10n.getText ("txt_ui_skill_role_summoner");
		case Rs2.SkillRoleType.Value.All:
			return Rs2.L10n.getText ("txt_ui_skill_role_all");
		default:
			return "-";
		}
	}
}

}
