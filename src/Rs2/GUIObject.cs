/*
 * Holds fixed GUI object name strings and two helpers that show a GUI object held in a caller's
 * field. Each helper takes that field by ref: on the first call, when the field is null, it
 * creates the object and stores it back in the field; on later calls it only re-enables the stored
 * object. Either way it then returns the requested MonoBehaviour from that object. One overload
 * clones a prefab, the other loads by name through the ResourceManager singleton.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
    public static class GUIObject
    {
		/// <summary>
		/// Callers get the quoted string value, not the field name, so a name that differs from its
		/// value, such as prefixController holding "PrefixUI", gives the value. Spellings and case
		/// must stay exactly as they are.
		/// </summary>
		public const string summonSupporter              = "SummonSupporter";
        public const string summonSupporter_Shop         = "SummonSupporter_Shop";
        public const string summonSupporterX10           = "SummonSupporterX10";
        public const string itemBoxGotcha                = "ItemBoxGotcha_N";
        public const string bgCamera                     = "BGCamera";
        public const string avatarCard                   = "AvatarCard";
        public const string avatarCardMini               = "AvatarCardMini";
        public const string inventoryItemIcon            = "InventoryItemIcon";
        public const string gradeStar                    = "GradeStar";
        public const string itemTooltip                  = "ItemToolTip";
        public const string skillEditButton              = "SkillEditButton";
        public const string prefixController             = "PrefixUI";
        public const string prefixCatalog                = "PrefixController_N";
        public const string itemEnhance                  = "ItemEnhance";
        public const string costumeEnhance               = "CostumeEnhance_Popup";
        public const string avatarBattlePowerIcon        = "AvatarBattlePowerIcon";
        public const string sellDisassmbleTooltip        = "Sell_Disassemble_Tooltip(Popup)";
        public const string teamMemberBaseObject         = "TeamMemberBase";
        public const string teamMemberDragDropItem       = "TeamMemberDragDropItem";
        public const string attendanceAndPVPRewardPopup  = "AttendanceAndPvPRewardPopup";
        public const string expPotionPopup               = "DialogExpPotion_Popup";
        public const string clearResultMenu              = "ClearResultMenu";
        public const string raidExpGain                  = "Player_RaidExpgain";
        public const string clearRankReport              = "ClearRankReport";
        public const string clearResultTower             = "ClearResultTower";
        public const string clearResultTotalWar          = "ClearResultTotalWar";
        public const string clearResultGuildTotalWar     = "ClearResult_GuildTotalwar";
        public const string expGainWindow                = "ExpGainWindow";
        public const string expGainWindowTotalWar        = "ExpGainWindowTotalWar";
        public const string raidInvitationPopup          = "MultiPlayRaidInvitationPopup";
        public const string packageListItem              = "PackageItemList";
        public const string salesPopupSingle             = "SalesPopup_Single";
        public const string settingController            = "settings";
        public const string supporterSelectionPopup      = "SupporterSelectiontPopup";
        public const string autoSkillSettingPopup        = "DialogAutoSkillSetting_Popup";
        public const string totalwarShopPopup            = "DialogTotalwarShop(Popup)";
        public const string guildShopPopup               = "DialogGuildShop(Popup)";
        public const string totalWarTeamIcon             = "TotalWarTeamIcon";
        public const string mythUpgradePopup             = "MythicUpgradeUI";
        public const string mythOptionPopup              = "MythicOptionUI";
        public const string shortageMaterialPopup        = "MythicMaterialPopup";
        public const string guildHallItemDevelopmentListPopup = "GuildhallItemDevelopmentListPopup";
        public const string employGuildHallManagerPopup  = "EmployGuildHallManagerPopup";
        public const string guildHallDetailInfoPopup     = "GuildHallDetailInfoPopup";
        public const string guildHallItemInfoPopup       = "GuildHallItemInfoPopup";
        public const string guildHallLevelUpPopup        = "GuildHallItemLevelUpPopup";
        public const string eventQuestPopup              = "DialogEventQuest";
        public const string raidRankPopup                = "RaidRankpopup";
        public const string addFriendSupporterButton     = "AddFriendSupporterButton";
        public const string friendSupporterPopup         = "FriendSupporterPopup";
        public const string friendAvatarPopup            = "FriendAvatarPopup";
        public const string supporterGacha               = "SupporterGacha";
        public const string summonPet                    = "SummonPet";
        public const string equipSelection               = "EquipSummon_Popup";
        public const string petTooltip                   = "PetToolTip";
        public const string levelupPackage               = "DialogLvPackage";
        public const string adventurePackage             = "DialogADVPackage";
        public const string gmMessagePopup               = "GMMessagePopUp";
        public const string supporterExpChange           = "EXP_Transfer_Popup";
        public const string supporterExpChangePaybox     = "EXP_Transfer_PayBox";
        public const string equipLevelupPopup            = "EquipLevelup_Popup";

        /// <summary>
        /// Creates or reuses the GameObject in the caller's field; keeping that field between calls
        /// is what stops a new copy on every call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T activate<T>(ref GameObject componentObj, GameObject prefab, Transform parent) where T : MonoBehaviour
		{
			// Unity overloads == for its objects, so a destroyed object also compares equal to
			// null here and is created again instead of being re-enabled.
			if ((null == componentObj))
				componentObj = Unity.instantiate(prefab, parent);
			else
				componentObj.SetActive(true);
			
			// GetComponent returns null when the object has no T component, so callers get null
			// rather than an exception.
			T component = componentObj.GetComponent<T>();
			return component;
		}

        /// <summary>
        /// Same create-or-reuse rule as the prefab overload, but the object comes from
        /// ResourceManager.loadGui by bundleName, and parent defaults to null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T activate<T>(ref GameObject componentObj, string bundleName, Transform parent = null) where T : MonoBehaviour
		{
			if( (null == componentObj) ) 
			{
				// A null parent switches to the overload of loadGui that takes only the name,
				// rather than passing null as the parent.
				if( null != parent )
				{
					componentObj = MonoSingleton<ResourceManager>.instance.loadGui(bundleName, parent );
				}
				else
				{
					componentObj = MonoSingleton<ResourceManager>.instance.loadGui(bundleName);
				}
			}
			else
			{
				// On reuse, bundleName and parent are both ignored, so passing a different name
				// returns the object already stored.
				componentObj.SetActive(true);
			}

			T component = componentObj.GetComponent<T>();
			return component;
		}		
    }
}
