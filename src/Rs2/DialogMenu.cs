/*
 * 다이얼로그를 생성하기 위한 프리팹 이름
 */
namespace Rs2
{
    /// <summary>
    /// Holds dialog names as public const strings. Each const value is copied into every caller at
    /// compile time, so a changed value reaches another assembly only after that assembly is
    /// rebuilt.
    /// </summary>
    public static class DialogMenu
    {
         /// <summary>
         /// Most values are Dialog followed by a feature name, but some break the pattern, such as
         /// DialogBattleMenu_N, Dialog_Costume_New and Fishing_List. A name therefore cannot be
         /// rebuilt from a feature name by rule.
         /// </summary>
         public const string inventoryMenuBundleName = "DialogInventory";

        // 스킬
        public const string skillEditMenuBundleName = "DialogSkill";

        // 파티관리
        public const string supporterMenuBundleName = "DialogPartyManagement";
        
        // 친구
        public const string friendsMenuBundleName = "DialogFriend";

        // 업적
        public const string achievementMenuBundleName = "DialogAchievement";

        // 카탈로그
        public const string catalogMenuBundleName = "DialogCatalog";
        /// <summary>
        /// The catalog group has one main entry plus separate names for the supporter catalog, its
        /// detail view, and the equipment and prefix catalogs.
        /// </summary>
        public const string supporterCatalogBundleName = "DialogSupporterCatalog";
        public const string supporterCatalogViewBundleName = "DialogSupporterCatalogView";
        public const string equipmentCatalogBundleName = "DialogEquipmentCatalog";
        public const string prefixCatalogBundleName = "DialogPrefixCatalog";

        // 전투 모드 
        public const string battleMenuBundleName = "DialogBattleMenu_N";

        // PvP
        public const string pvpMenuBundleName = "DialogPVP";

        // 멀티 플레이 레이드
        public const string raidMenuBundleName = "DialogMultiPlayRaid";
        /// <summary>
        /// The raid lobby value is a separate string from raidMenuBundleName, so the raid menu and
        /// its lobby are never named by the same constant.
        /// </summary>
        public const string raidLobbyMenuBundleName = "DialogMultiPlayRaidLobby";

        // 원정
        public const string expeditionMenuBundleName = "DialogExpedition";
        public const string expeditionRegisterMenuBundleName = "DialogExpeditionRegister_N";

        // 우편
        public const string postMenuBundleName = "DialogPost";

        // 전직
        public const string jobChangeMenuBundleName = "DialogJobChange";
        
        // 룰렛
        public const string rouletteMenuBundleName = "DialogRoulette";

        // 출석부
        public const string attendanceMenuBundleName = "DialogAttendanceBook";
        
        // 노점
        public const string stallMenuBundleName = "DialogStall";

        // 상점
        public const string shopMenuBundleName = "DialogShop";
        /// <summary>
        /// Field names and values do not always match. This one holds DialogViewInfo,
        /// supporterMenuBundleName holds DialogPartyManagement and hiddenStageInfoBundleName holds
        /// DialogExpeditionBattleInfo, so when tracing uses, search for both the name and the
        /// value.
        /// </summary>
        public const string userInfoMenuBundleName = "DialogViewInfo";

        // 5층방
        public const string fiveTowerMenuBundleName = "DialogFiveTowersMenu";

        // 일반방
        public const string towerMenuBundleName = "DialogTower";

        // 퀘스트 레이어 팝업
        public const string questPopupBundleName = "DialogQuestPopup";

        // 캐럿 포인트
        public const string carrotPointMenuBundleName = "DialogCarrotPointPopup";

        // 일일 던전
        public const string dailyDungeonMenuBundleName = "DialogDailyDungeon";

        // 월드맵
        public const string worldMapMenuBundleName = "DialogWorldMap";

        // 히든 스테이지 스케줄
        public const string hiddenStageInfoBundleName = "DialogExpeditionBattleInfo";

        // 이벤트 스테이지 
        public const string eventDungeonInfoBundleName = "DialogEventDungeonInfo";

        // 코스튬 팝업
        public const string costumeBundleName = "Dialog_Costume_New";

        // 할인 패키지
        public const string salesPopupBundleName = "DialogSalesPopup";

        // fishing
        public const string fishingBundleName = "DialogFishing";
        public const string fishShopMenuBundleName = "DialogFishShop";
        /// <summary>
        /// This value, Fishing_List, is the one in the class without the Dialog prefix.
        /// </summary>
        public const string fishingNetPopupBundleName = "Fishing_List";

        public const string guildEstablishBundleName = "DialogGuildEstablish";
        public const string guildMainBundleName = "DialogGuildMain";

        /// <summary>
        /// From here on, several constants drop the BundleName suffix, but they are still plain
        /// strings like the rest.
        /// </summary>
        public const string totalWarLobby = "DialogTotalWarLobby";
        public const string totalWarEditParty = "DialogTotalWarEditParty";

        /// <summary>
        /// The guild total war names mirror the two total war names above, with a Guild prefix in
        /// both the field and the value.
        /// </summary>
        public const string guildTotalWarLobby = "DialogGuildTotalWarLobby";
        public const string guildTotalWarEditParty = "DialogGuildTotalWarEditParty";

        // 인연
        public const string relationshipMenu = "DialogRelationship";

        // 레이드 상점
        public const string raidShop         = "DialogRaidShop";

        // 소환석 상점
        public const string summonShop       = "DialogSummonShop";

        public const string petManagement = "DialogPet";

        public const string petGowth = "DialogPetGrowth";

        public const string compose = "DialogCompose";

        public const string eventShop = "DialogEventShop";

        /// <summary>
        /// eventDungeon and eventDungeonInfoBundleName hold different values, DialogEventDungeon
        /// and DialogEventDungeonInfo, so they are not interchangeable.
        /// </summary>
        public const string eventDungeon = "DialogEventDungeon";
    }
} // namespace Rs2
