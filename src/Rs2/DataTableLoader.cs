using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using Beebyte.Obfuscator;
using Schemas;
using UnityEngine;

namespace Rs2 {
    [SkipAttribute]
    public class DataTableLoader : Singleton<DataTableLoader> {
        /** Private Variable ***********************************************************************/
        private static readonly DataTableType[] dataTables;

        private static readonly Dictionary<CodeType.Value, string> l10nTables;

        private bool _isLoaded;
        private System.Exception _exception;

        /** Constructor ****************************************************************************/
        static DataTableLoader() {
            /* 읽어들일 l10n 테이블 등록
             */
            l10nTables = new Dictionary<CodeType.Value, string>(new CodeTypeComparer()) {
                {CodeType.Value.LangBuffTable, "lang_buff_table"},
                {CodeType.Value.LangNpcTable, "lang_npc_table"},
                {CodeType.Value.LangPlayerTable, "lang_player_table"},
                {CodeType.Value.LangSceneTable, "lang_scene_table"},
                {CodeType.Value.LangEquipmentItemTable, "lang_equipmentItem_table"},
                {CodeType.Value.LangConsumableItemTable, "lang_consumableItem_table"},
                {CodeType.Value.LangSkillGroupTable, "lang_skill_group_table"},
                {CodeType.Value.LangMessageTable, "lang_dialog_table"},
                {CodeType.Value.LangAchievementTable, "lang_achievement_table"},
                {CodeType.Value.LangExpeditionTable, "lang_expedition_table"},
                {CodeType.Value.LangRaidTable, "lang_raid_table"},
                {CodeType.Value.LangErrorTable, "lang_error_table"},
                {CodeType.Value.LangPrefixTable, "lang_prefix_table"},
                {CodeType.Value.LangShopItemTable, "lang_shopItem_table"},
                {CodeType.Value.LangAttendanceRewardGroupTable, "lang_attendance_reward_group_table"},
                {CodeType.Value.LangPvPTable, "lang_pvp_table"},
                {CodeType.Value.LangTowerTable, "lang_tower_table"},
                {CodeType.Value.LangTutorialTable, "lang_tutorial_table"},
                {CodeType.Value.LangQuestTable, "lang_quest_table"},
                {CodeType.Value.LangQuestDialogTable, "lang_quest_dialog_table"},
                {CodeType.Value.LangHiddenStageTable, "lang_hidden_stage_table"},
                {CodeType.Value.LangCostumeTable, "lang_costume_table"},
                {CodeType.Value.LangStallTable, "lang_stall_table"},
                {CodeType.Value.LangFishTable, "lang_fish_table"},
                {CodeType.Value.LangLoadingTipTable, "lang_loadingtip_table"},
                {CodeType.Value.LangSeasonbundleTable, "lang_seasonbundle_table"},
                {CodeType.Value.LangPostMessageTable, "lang_postmessage_table"},
                {CodeType.Value.LangTotalWarBotGroupTable, "lang_totalwar_bot_group_table"},
                {CodeType.Value.LangGuildTotalwarCoopRewardTable, "lang_guild_totalwar_coop_reward_table"},
                {CodeType.Value.LangGuildhallTable, "lang_guildhall_table"},
                {CodeType.Value.LangRelationshipTable, "lang_relationship_table"},
                {CodeType.Value.LangRaidRankRewardTable, "lang_raid_rank_reward_table"},
                {CodeType.Value.LangWordTable, "lang_word_table"},
                {CodeType.Value.LangEquipSelectionTable, "lang_equip_selection_table"},
                {CodeType.Value.LangAttainmentTable, "lang_attainment_table"},
                {CodeType.Value.LangEventGroupTable, "lang_event_group_table"},
                {CodeType.Value.LangEventDungeonTable, "lang_event_dungeon_table"},
                {CodeType.Value.LangDailyDungeonTable, "lang_daily_dungeon_table"},
            };

            dataTables = new[] {
                new DataTableType(typeof(AssetTable), typeof(asset_table)),
                new DataTableType(typeof(AttendanceRewardTable), typeof(attendance_reward_table)),
                new DataTableType(typeof(AttendanceRewardGroupTable), typeof(attendance_reward_group_table)),
                new DataTableType(typeof(BreakableEntityTable), typeof(breakable_entity_table)),
                new DataTableType(typeof(DialogGroupTable), typeof(dialog_group_table)),
                new DataTableType(typeof(DropItemTable), typeof(drop_item_table)),
                new DataTableType(typeof(EffectScriptTable), typeof(effect_script_table)),
                new DataTableType(typeof(ExpTable), typeof(exp_table)),
                new DataTableType(typeof(NpcTable), typeof(npc_table)),
                new DataTableType(typeof(PlayerStatTable), typeof(player_stat_table)),
                new DataTableType(typeof(PlayerTable), typeof(player_table)),
                new DataTableType(typeof(PropertyTable), typeof(property_table)),
                new DataTableType(typeof(SceneTable), typeof(scene_table)),
                new DataTableType(typeof(ShopItemTable), typeof(shop_item_table)),
                new DataTableType(typeof(SalesPopupTable), typeof(sales_popup_table)),
                new DataTableType(typeof(LoadingTipTable), typeof(loadingtip_table)),
                new DataTableType(typeof(BuffTable), typeof(buff_table)),
                new DataTableType(typeof(SkillGroupTable), typeof(skill_group_table)),
                new DataTableType(typeof(SkillStepTable), typeof(skill_step_table)),
                new DataTableType(typeof(SkillTable), typeof(skill_table)),
                new DataTableType(typeof(PassiveSkillTable), typeof(passive_skill_table)),
                new DataTableType(typeof(AchievementTable), typeof(achievement_table)),
                new DataTableType(typeof(ConsumableItemTable), typeof(consumable_item_table)),
                new DataTableType(typeof(EffectGroupTable), typeof(effect_group_table)),
                new DataTableType(typeof(EquipTable), typeof(equip_table)),
                new DataTableType(typeof(EquipEnhanceTable), typeof(equip_enhance_table)),
                new DataTableType(typeof(PrefixTable), typeof(prefix_table)),
                new DataTableType(typeof(EquipOptionTable), typeof(equip_option_table)),
                new DataTableType(typeof(ExpeditionTable), typeof(expedition_table)),
                new DataTableType(typeof(RaidTable), typeof(raid_table)),
                new DataTableType(typeof(PvPRewardTable), typeof(pvp_reward_table)),
                new DataTableType(typeof(DroneTable), typeof(drone_table)),
                new DataTableType(typeof(PetTable), typeof(pet_table)),
                new DataTableType(typeof(PetMovementTable), typeof(pet_movement_table)),
                new DataTableType(typeof(CostumeTable), typeof(costume_table)),
                new DataTableType(typeof(StallTable), typeof(stall_table)),
                new DataTableType(typeof(SelectionTable), typeof(selection_table)),
                new DataTableType(typeof(TowerTable), typeof(tower_table)),
                new DataTableType(typeof(QuestTable), typeof(quest_table)),
                new DataTableType(typeof(SubcashRewardTable), typeof(subcash_reward_table)),
                new DataTableType(typeof(HiddenStageTable), typeof(hidden_stage_table)),
                new DataTableType(typeof(TutorialTable), typeof(tutorial_table)),
                new DataTableType(typeof(PlatformAchievementTable), typeof(platform_achievement_table)),
                new DataTableType(typeof(PlatformLeaderboardTable), typeof(platform_leaderboard_table)),
                new DataTableType(typeof(DailyDungeonTable), typeof(daily_dungeon_table)),
                new DataTableType(typeof(IapTable), typeof(iap_table)),
                new DataTableType(typeof(SeasonbundleTable), typeof(season_bundle_table)),
                new DataTableType(typeof(PackageTable), typeof(package_table)),
                new DataTableType(typeof(FishTable), typeof(fish_table)),
                new DataTableType(typeof(TotalwarShopTable), typeof(totalwar_shop_table)),
                new DataTableType(typeof(TotalWarTargetTable), typeof(totalwar_target_table)),
                new DataTableType(typeof(TotalWarBotSupporterTable), typeof(totalwar_bot_supporter_table)),
                new DataTableType(typeof(TotalWarBotGroupTable), typeof(totalwar_bot_group_table)),
                new DataTableType(typeof(SupporterSkillTable), typeof(supporter_skill_table)),
                new DataTableType(typeof(GuildTotalWarTable), typeof(guild_totalwar_table)),
                new DataTableType(typeof(GuildTotalWarCoopRewardTable), typeof(guild_totalwar_coop_reward_table)),
                new DataTableType(typeof(GuildTotalWarCompeteRewardTable), typeof(guild_totalwar_compete_reward_table)),
                new DataTableType(typeof(GuildShopTable), typeof(guild_shop_table)),
                new DataTableType(typeof(GuildHallTable), typeof(guildhall_table)),
                new DataTableType(typeof(MythOptionTable), typeof(item_myth_option_table)),
                new DataTableType(typeof(WorldRewardTable), typeof(world_reward_table)),
                new DataTableType(typeof(MythOptionEnhanceTable), typeof(myth_option_enhance_table)),
                new DataTableType(typeof(RelationshipTable), typeof(relationship_table)),
                new DataTableType(typeof(RaidRankRewardTable), typeof(raid_rank_reward_table)),
                new DataTableType(typeof(EquipShopPriceTable), typeof(equipshop_price_table)),
                new DataTableType(typeof(AvatarBattlepowerTable), typeof(avatar_battlepower_table)),
                new DataTableType(typeof(EquipSelectionTable), typeof(equip_selection_table)),
                new DataTableType(typeof(PetSkillCombineTable), typeof(pet_skill_combine_table)),
                new DataTableType(typeof(PetSkillLvUpTable), typeof(pet_skill_lvup_table)),
                new DataTableType(typeof(SupporterComposeTable), typeof(supporter_compose_table)),
                new DataTableType(typeof(AttainmentTable), typeof(attainment_table)),
                new DataTableType(typeof(EventShopTable), typeof(event_shop_table)),
                new DataTableType(typeof(EventDungeonTable), typeof(event_dungeon_table)),
                new DataTableType(typeof(EventDungeonRewardTable), typeof(event_dungeon_reward_group_table)),
            };
        }

        /* 유니티 라이플 사이클을 통해서 초기화 시킬 경우 다른 싱글톤을 참조하는 문제가 생김
         * 예) DataTable -> L10n
         * 예) EffectScriptManager -> DataTable -> L10n
         */

        /** override Methods ***********************************************************************/
        /** Method Private *************************************************************************/
        private static byte[] readTable(object filename) {
            var asset = ResourceManager.getTableAsset((string) filename);

            if (asset == null) {
                return null;
            }

            var bytes = asset.bytes;
            Resources.UnloadAsset(asset);

            return bytes;
        }

        private static T loadTable<T>(object bytes) where T : class {
            var table = loadXml(bytes, typeof(T));
            if (table == null) {
                return null;
            }

            return table as T;
        }

        private static l10n_table loadL10nTable(object filename) {
            var asset = ResourceManager.getL10nTableAsset((string) filename);

            if (asset == null) {
                throw new System.Exception(string.Format("Table({0}) is NOT found.", filename));
            }

            var bytes = asset.bytes;
            Resources.UnloadAsset(asset);

            var table = loadXml(bytes, typeof(l10n_table));
            if (table != null) {
                return table as l10n_table;
            }

            return null;
        }

        /*
         * Reflection에서 generic method를 가져오는 방법으로는 오버로드된 메서드를 가져올 수 없다.
         * 파일명 매칭과 로딩을 분리해서 오버로드를 피하고 
         * 가져온 메서드의 정보를 args로 호출할 때 type이 null이면 이상한 이름의 메서드를 호출하는 문제가 발생한다.
         * .NET의 버그. MSDN에서 MakeGenericMethod 항목이나 GetMethod항목을 보면 명시적으로 나와있다.
         */
        private object loadTable(byte[] bytes, Type tableType) {
            var method = typeof(DataTableLoader).GetMethod("loadTable",
                BindingFlags.NonPublic | BindingFlags.Static);

            method = method.MakeGenericMethod(new[] {tableType});
            return method.Invoke(null, new[] {
                bytes
            });
        }

        private static object loadXml(object bytes, Type tableType) {
            XmlSerializer deserializer = null;
            deserializer = new XmlSerializer(tableType);
            using (var stream = new MemoryStream((byte[]) bytes)) {
                return deserializer.Deserialize(stream);
            }
        }

        private static string[] loadProhibitedWordTable(object filename) {
            var asset = ResourceManager.getProhibitedTableAsset((string) filename);

            if (asset == null) {
                throw new System.Exception(string.Format("Table({0}) is NOT fount.", filename));
            }

            var bytes = asset.bytes;
            Resources.UnloadAsset(asset);

            var reader = new ByteReader(bytes);

            var wordTable = reader.ReadCSV();
            if (wordTable != null) {
                return wordTable.ToArray();
            }

            return null;
        }

        /** Method Public **************************************************************************/
        /** Method Internal ************************************************************************/
        /** Method Special - Static Methods ********************************************************/
        /** Interface ******************************************************************************/
        /** Accessor *******************************************************************************/
        public bool isLoaded {
            get => _isLoaded;
            private set => _isLoaded = value;
        }

        /** Operator *******************************************************************************/
        /** Use Signal *****************************************************************************/
        /** Use Event ******************************************************************************/

        /** Method Public **************************************************************************/
        public bool loadAll() {
            return true;
        }

        public void unloadAll() {
            if (isLoaded) {
                unloadDataTables();
                unloadL10nTables();
                unloadProhibitedTables();
                isLoaded = false;
            }
        }

        public bool reloadAll() {
            return true;
        }

        public IEnumerator reloadAllAsync(MonoBehaviour mb, Action<float> callback, Action<bool> finalCallback) {
            DateTime startTime;
            DateTime endTime;

            // 이미 로딩된 테이블이 있으면 해제
            unloadAll();

            // 로딩 시간 체크 시작
            startTime = DateTime.Now;

            // 로딩할 테이블 개수 구하기
            var totalTableCount = dataTables.Length + l10nTables.Count + 1;

            // 데이터 테이블 로딩 실패 콜백;
            System.Exception error = null;
            Action<System.Exception> dataLoadingFailCallback = e => { error = e; };

            // 데이터 테이블 로딩 시작
            var loadDataTablesCoroutine = mb.StartCoroutine(loadDataTablesAsync(totalTableCount, callback, dataLoadingFailCallback));
            yield return loadDataTablesCoroutine;

            // 데이터 테이블 로딩 실패하면 오류
            if (error != null) {
                tableLoadingFailed(error);
                finalCallback.Invoke(false);
                yield break;
            }

            System.GC.Collect();

            // l10n 테이블 로딩 실패 콜백;
            Action<System.Exception> l10nLoadingFailCallback = e => { error = e; };

            // l10n 테이블 테이블 로딩 시작
            var loadL10nTablesCoroutine = mb.StartCoroutine(loadL10nTablesAsync(dataTables.Length, totalTableCount, callback, l10nLoadingFailCallback));
            yield return loadL10nTablesCoroutine;

            // l10n 테이블 로딩 실패하면 오류
            if (error != null) {
                tableLoadingFailed(error);
                finalCallback.Invoke(false);
                yield break;
            }

            // 금칙어 테이블 로딩
            this.loadProhibitedTables();
            callback(1f);

            isLoaded = true;

            // 로딩이 정상적으로 완료되었을 경우 시간 체크
            endTime = DateTime.Now;
#if UNITY_EDITOR
            UnityEngine.Debug.LogFormat(System.Globalization.CultureInfo.InvariantCulture, "<color=#ff00ff>Table Reloaded, Time:{0}ms</color>", (endTime - startTime).TotalMilliseconds);
#endif

            // 로딩 완료
            tableLoaded();
            finalCallback.Invoke(true);
            yield break;
        }

        /** Method Protected ***********************************************************************/
        /** Method Private *************************************************************************/
        private void tableLoadingFailed(System.Exception e) {
            unloadDataTables();
            unloadL10nTables();
            unloadProhibitedTables();
        }

        // 로딩을 완료했을 때 호출하면 하는 작업들
        private void tableLoaded() {
            Singleton<EffectScriptManager>.instance.initialize();
        }

        private void loadDataTables() {
            DataTableType tableInfo;
            byte[] tableData;
            string tableName = null;

            var count = dataTables.Length;
            var tableIndex = 0;
            while (tableIndex < count) {
                tableInfo = dataTables[tableIndex];

                tableName = tableInfo.tableType.Name;
                tableData = readTable(tableName);

                if (tableData == null) {
                    throw new System.Exception(string.Format("Table({0}) is NOT found.", tableName));
                }

                var table = loadTable(tableData, tableInfo.tableType);

                try {
                    Activator.CreateInstance(tableInfo.finalTableType, new[] {
                        table
                    });
                } catch (System.Exception e) {
                    throw e;
                }

                tableIndex++;
            }
        }

        private IEnumerator loadDataTablesAsync(int totalTableCount, Action<float> callback, Action<System.Exception> errorCallback) {
            // 테이블 로딩 카운터
            var tableIndex = 0;

            // 로딩해야 할 테이블 수
            var tableCount = dataTables.Length;

            while (tableIndex < tableCount) {
                // 로딩할 테이블 정보 가져오기
                var tableInfo = dataTables[tableIndex];

                // 로딩 실패했는지 체크
                _exception = null;

                // 테이블 로딩 및 생성이 끝날 때까지 대기
                yield return MonoSingleton<GameManager>.instance.StartCoroutine(loadAndCreateTableByType(tableInfo.finalTableType, tableInfo.tableType));

                // 로딩 중 발생한 에러가 있으면
                if (_exception != null) {
                    // 에러 콜백 호출 (상위 메서드 블록 종료)
                    errorCallback(_exception);
                    yield break;
                }

                // 진행률 콜백
                callback((float) tableIndex / (float) totalTableCount);
                yield return null;

                tableIndex++;
            }
        }

        private IEnumerator loadAndCreateTableByType(Type finalTableType, Type tableType) {
            // 테이블 파일명 가져오기
            var tableName = tableType.Name;

            // 파일 읽기
            var tableData = readTable(tableName);

            // 파일이 없으면 오류
            if (tableData == null) {
                _exception = new System.Exception(string.Format("Table({0}) is NOT found.", tableName));
                yield break;
            }

            yield return null;

            // 파일을 로딩할 스레드 생성
            var thread = new Thread(() => {
                try {
                    // 데이터 테이블 실제 타입 로딩
                    var table = loadTable(tableData, tableType);

                    // 로딩한 데이터 테이블 정보 로딩
                    Activator.CreateInstance(finalTableType, new[] {
                        table
                    });
                } catch (System.Exception e) {
                    _exception = e;
                }
            });

            // 스레드 시작
            thread.Start();

            // 스레드 작업이 마무리될 때까지 대기
            while (thread.IsAlive) {
                yield return null;
            }

            // 작업 종료
            yield break;
        }

        // 불러왔던 테이블 해제시키는 함수.
        // 파일을 다시 읽을땐 그냥 Assets에서 해당 파일을 다시 읽었음. Reload 함수보세요.
        private void unloadDataTables() {
            int count;
            int tableIndex;
            Type type;
            System.Reflection.MethodInfo method;

            count = dataTables.Length;
            tableIndex = 0;
            while (tableIndex < count) {
                type = dataTables[tableIndex].finalTableType;
                method = type.GetMethod("reset",
                    BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);

                method.Invoke(null, null);

                tableIndex++;
            }
        }

        private void loadL10nTables() {
            foreach (var l10nTable in l10nTables) {
                Singleton<L10n>.instance.addTable(l10nTable.Key, new L10nTable(loadL10nTable(l10nTable.Value)));
            }
        }

        private IEnumerator loadL10nTablesAsync(int tableIndex, int totalTableCount, Action<float> callback, Action<System.Exception> errorCallback) {
            // l10n 테이블 리스트 구하기
            var l10nTables = DataTableLoader.l10nTables.GetEnumerator();

            // l10n 테이블 로딩 시도
            while (l10nTables.MoveNext()) {
                var l10nTable = l10nTables.Current;

                try {
                    // l10n 테이블 로딩
                    Singleton<L10n>.instance.addTable(l10nTable.Key, new L10nTable(loadL10nTable(l10nTable.Value)));

                    // 정상적으로 로딩이 완료되면 로딩 테이블 카운터 증가
                    tableIndex++;
                    callback((float) tableIndex / (float) totalTableCount);
                } catch (System.Exception e) {
                    errorCallback(e);
                    yield break;
                }

                yield return null;
            }
        }

        // 로딩했던 테이블 제거 시키는 함수.
        private void unloadL10nTables() {
            Singleton<L10n>.instance.resetTables();
        }

        private void loadProhibitedTables() {
            ProhibitedWordTable.prohibitedChatWords = DataTableLoader.loadProhibitedWordTable("prohibited_chatwords_table");
        }

        private void unloadProhibitedTables() {
            ProhibitedWordTable.prohibitedChatWords = null;
        }

        /** Method Protected ***********************************************************************/
        /** Method Internal ************************************************************************/
        /** Method Public - Static Methods *********************************************************/
        /** Method GetData *************************************************************************/

        #region Nested Types

        internal struct DataTableType {
            public Type finalTableType;
            public Type tableType;

            public DataTableType(Type t1, Type t2) {
                this.finalTableType = t1;
                this.tableType = t2;
            }
        }

        #endregion

        /** Event **********************************************************************************/

        /** Grammar Helper 등 하단에 배치 **********************************************************/
    }
}
