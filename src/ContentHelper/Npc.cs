/*
 * Turns NPC role and sub-role values into localized display names through L10n text keys.
 */
using Rs2;

namespace ContentHelper {
    public static class Npc {
        /// <summary>
        /// Any value other than tanker, dealer or supporter gets an empty string, with no lookup.
        /// </summary>
        public static string getRoleTypeName(Rs2.RoleType.Value roleType) {
            if (roleType == Rs2.RoleType.Value.tanker) {
                return L10n.getText("txt_ui_npc_role_tanker");
            }
            else if (roleType == Rs2.RoleType.Value.dealer) {
                return L10n.getText("txt_ui_npc_role_dealer");
            }
            else if (roleType == Rs2.RoleType.Value.supporter) {
                return L10n.getText("txt_ui_npc_role_supporter");
            }

            return string.Empty;
        }

        public static string getSubRoleTypeName(Rs2.SubRoleType.Value subRoleType) {
            // Casts by number to SkillRoleType, so each sub-role number must equal the skill role
            // whose name it should show.
            return Skill.getRoleTypeName((Rs2.SkillRoleType.Value)subRoleType);
        }
    }
}
