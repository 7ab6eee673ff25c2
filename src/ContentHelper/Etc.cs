/*
 * Static helpers that turn game values into display text and small saved flags. Element, daily
 * dungeon and weekday names come from L10n text keys, and element names can be wrapped in NGUI
 * color markup through Colors. Content level limits come either from fixed numbers or from the
 * tower and raid tables, and the tower and raid minimums are cached in two static fields that stay
 * 0 until a nonzero limit is found. Daily dungeon progress and event dungeon clears live in
 * PlayerPrefs under string keys, so each save method pairs with a load or check method that reads
 * the same key. In-app prices come from the store controller of InAppPurchaseManager.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Rs2;
using Rs2.Protocol;
using System.Runtime.CompilerServices;
using Value = Rs2.DataCode.Value;

namespace ContentHelper
{
    public static class Etc
    {
        /// <summary>
        /// Cached lowest nonzero tower opening level; 0 means none found yet, so
        /// getTowersMinLevelLimit scans the table again on every call until a nonzero limit exists.
        /// </summary>
        public static int _towerLevelLimit       = 0;
        /// <summary>
        /// Cached lowest nonzero raid level_min, with the same rule: 0 triggers a fresh scan in
        /// getRaidMinLevelLimit.
        /// </summary>
        public static int _raidLevelLimit        = 0;

        [MethodImpl( MethodImplOptions.NoInlining )]
        public static string toOrderString(int order)
        {
      	    string returnValue;

            // Only a default branch exists, so every language gets English ordinal suffixes, e.g.
            // 2 gives "2nd" and 4 gives "4th".
            switch( L10n.defaultLanguage )
		    {
		    default:
                    returnValue = order.ToString();

                    switch( order )
                    {
                        case 1: returnValue = "1st"; break;
                        case 2: returnValue = "2nd"; break;
                        case 3: returnValue = "3rd"; break;
                        default: returnValue = string.Format( "{0}th", order ); break;
                    }

				    break;
            }
			
			return returnValue;
		}

        [MethodImpl( MethodImplOptions.NoInlining )]
        public static string[] divideString(string contents, string devider)
        {
            // devider is a regular expression pattern rather than a literal, so characters such as
            // '|' or '.' keep their regex meaning; e.g. splitting "a,b" by "," gives two parts.
            return Regex.Split(contents, devider);
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public static string changeNormalColor( string contents, Color color )
        {
            return Colors.makeColorNGUIText( contents, color );
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public static string[] changeNormalColor(string[] contents, Color color)
        {
            // Builds a new array of the same length and colors each entry with the single-string
            // overload, leaving the input array unchanged.
            string[] changedContents = new string[contents.Length];
            for(int i = 0; i < contents.Length; ++i)
            {
                changedContents[i] = changeNormalColor( contents[i], color );
            }
            return changedContents;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public static string getElementName(ElementType type, bool colored = true)
        {
            string txt_returntext;
            // White is the default, so neutral and none keep it while the other elements each set
            // their own color.
            Color returnColor = Color.white;

            switch( type )
            {
                case ElementType.fire:
                {
                    txt_returntext = "txt_ui_element_fire";
                    returnColor = new Color( 1.0f, 0.3019608f, 0.3019608f );
                    break;
                }
                case ElementType.water:
                {
                    txt_returntext = "txt_ui_element_water";
                    returnColor = new Color( 0.2509804f, 0.8117647f, 0.972549f );
                    break;
                }
                case ElementType.neutral:
                {
                    txt_returntext = "txt_ui_element_neutral";
                    break;
                }
                case ElementType.wind:
                {
                    txt_returntext = "txt_ui_element_wind";
                    returnColor = new Color( 0.59607846f, 0.94509804f, 0.2901961f );
                    break;
                }
                case ElementType.earth:
                {
                    txt_returntext = "txt_ui_element_earth";
                    returnColor = new Color( 0.8862745f, 0.7137255f, 0.38431373f );
                    break;
                }
                case ElementType.darkness:
                {
                    txt_returntext = "txt_ui_element_darkness";
                    returnColor = new Color( 0.7019608f, 0.35686275f, 0.99607843f );
                    break;
                }
                case ElementType.light:
                {
                    txt_returntext = "txt_ui_element_light";
                    returnColor = new Color( 0.99607843f, 0.94509804f, 0.14901961f );
                    break;
                }
                case ElementType.none:
                {
                    txt_returntext = "txt_ui_none";
                    break;
                }
                default:
                    // Any other value yields null, which the check below turns into an empty
                    // string without a text lookup.
                    txt_returntext = null; break;
            }

            if( txt_returntext == null )
                return string.Empty;
            
      		string returnValue = L10n.getText( txt_returntext );
            
            // With colored set to false, the localized text is returned without color markup.
            return colored? Colors.makeColorNGUIText( returnValue, returnColor ) : returnValue;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public static string getDailyDungeonName(ElementType elementType)
        {
            string returnKey;

            switch (elementType)
            {
                case ElementType.fire:
                    returnKey = "txt_ui_daily_dungeon_fire";
                    break;
                case ElementType.water:
                    returnKey = "txt_ui_daily_dungeon_water";
                    break;
                case ElementType.neutral:
                    returnKey = "txt_ui_daily_dungeon_neutral";
                    break;
                case ElementType.wind:
                    returnKey = "txt_ui_daily_dungeon_wind";
                    break;
                case ElementType.earth:
                    returnKey = "txt_ui_daily_dungeon_earth";
                    break;
                case ElementType.darkness:
                    returnKey = "txt_ui_daily_dungeon_darkness";
                    break;
                case ElementType.light:
                    returnKey = "txt_ui_daily_dungeon_light";
                    break;
                default:
                    returnKey = null;
                    break;
            }

            // Unlisted elements, including neutral's absence of a special case here being none,
            // return an empty string instead of a missing-key lookup.
            if (returnKey == null)
                return string.Empty;

            return L10n.getText(returnKey);
        }

        //요일
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static string getDayOfWeekText(System.DayOfWeek dayOfWeek)
        {
            // Values outside Sunday to Saturday, possible by casting an int, return an empty
            // string.
            switch (dayOfWeek)
            {
                case System.DayOfWeek.Sunday:
                    return L10n.getText("txt_ui_sunday");
                case System.DayOfWeek.Monday:
                    return L10n.getText("txt_ui_monday");
                case System.DayOfWeek.Tuesday:
                    return L10n.getText("txt_ui_tuesday");
                case System.DayOfWeek.Wednesday:
                    return L10n.getText("txt_ui_wednesday");
                case System.DayOfWeek.Thursday:
                    return L10n.getText("txt_ui_thursday");
                case System.DayOfWeek.Friday:
                    return L10n.getText("txt_ui_friday");
                case System.DayOfWeek.Saturday:
                    return L10n.getText("txt_ui_saturday");
                default:
                    return string.Empty;
            }
        }

        //마지막 일일 도전 기록
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void saveDailyDungeonLastClearInfo(StageNation elementType, int index)
        {
            string key = "DAILYDUNGEONLASTCLEARINFO";
            // The stage nation code minus 190 is cast back to byte and read as an ElementType
            // code; e.g. a stage nation code of 191 becomes element code 1.
            byte elementCode = (byte)((byte)elementType - 190);
            // The enum name rather than its number is written, e.g. "fire;3", because the load
            // method compares names.
            string value = string.Format("{0};{1}", (ElementType)elementCode, index);

            // One fixed key is used, so each save replaces the previous record whatever its
            // element.
            PlayerPrefs.SetString(key, value);
        }

        //마지막 일일 도전 기록
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int loadDailyDungeonLastClearInfo()
        {
            string key = "DAILYDUNGEONLASTCLEARINFO";

            // GetString returns an empty string when the key is missing, which leads to a result
            // of 0.
            string value = PlayerPrefs.GetString(key);
            int dataIdx = 0;

            if (!string.IsNullOrEmpty(value))
            {
                string[] data = new string[2];
                // Split replaces the two-slot array with its own result array.
                data = value.Split(';');

                ElementType elementType = Singleton<Account>.instance.dailyDungeonData.elementType;

                // The saved index is used only when the saved element name equals the account's
                // current daily dungeon element; otherwise the result stays 0.
                if (data[0] == elementType.ToString())
                    dataIdx = System.Convert.ToInt32(data[1]);
            }

            return dataIdx;
        }

        //로비메뉴 타워, 레이드 중 가장 빠른 오픈레벨 체크
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int getTowersMinLevelLimit()
        {
            if (_towerLevelLimit == 0)
            {
                // First floors with levelLimit 0 are skipped and the smallest other limit wins;
                // e.g. limits 30, 0, 10 give 10.
                List<TowerTemplate> templates = BaseDataTable<TowerTable, TowerTemplate, Rs2.DataCode.Value>.instance.getTowersFirstFloors();

                for (int i = 0; i < templates.Count; i++)
                {
                    if (templates[i].levelLimit != 0 && (_towerLevelLimit == 0 || _towerLevelLimit > templates[i].levelLimit))
                    {
                        _towerLevelLimit = templates[i].levelLimit;
                    }
                }
            }
            return _towerLevelLimit;
        }

        //타워로비 오픈된 타워 리스트
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<TowerTemplate> getOpenedTowerList(int avatarLevel)
        {
            List<TowerTemplate> templates = new List<TowerTemplate>();
            List<TowerTemplate> totalTemplates = BaseDataTable<TowerTable, TowerTemplate, Rs2.DataCode.Value>.instance.getTowersFirstFloors();

            // Order follows getTowersFirstFloors, and towers with levelLimit 0 are listed for any
            // non-negative avatarLevel.
            for (int i = 0; i < totalTemplates.Count; i++)
            {
                TowerTemplate template = totalTemplates[i];

                // This is an "at or below" match, so it lists every tower whose opening level the
                // avatar has reached.
                if (template.levelLimit <= avatarLevel)
                    templates.Add(template);
            }

            return templates;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public static int getPvPMinLevelLimit()
        {
            // A fixed value not read from any table.
            return 15;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public static int getRaidMinLevelLimit()
        {
            if (_raidLevelLimit == 0)
            {
                // Scans every raid template and keeps the smallest nonzero level_min, converting
                // it from uint to int for the cache; e.g. level_min values 0, 40, 25 give 25.
                foreach (RaidTemplate template in Rs2.BaseDataTable<RaidTable, RaidTemplate, Rs2.DataCode.Value>.instance.templates)
                {
                    uint level = template.entry.level_min;

                    if (level != 0 && (_raidLevelLimit == 0 || _raidLevelLimit > level))
                    {
                        _raidLevelLimit = (int)level;
                    }
                }
            }
            return _raidLevelLimit;
        }

        //각 컨텐츠의 레벨제한
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int getLevelLimit(SceneSubType type)
        {
            int levelLimit = 0;

            // Tower and raid limits come from the cached table scans and the rest are fixed
            // numbers; types without a case get 0.
            switch (type)
            {
                case SceneSubType.FiveTowerMenu:
                    levelLimit = getTowersMinLevelLimit();
                    break;
                case SceneSubType.PvPMenu:
                    levelLimit = getPvPMinLevelLimit();
                    break;
                case SceneSubType.ExpeditionMenu:
                    levelLimit = 0;
                    break;
                case SceneSubType.RaidMenu:
                    levelLimit = getRaidMinLevelLimit();
                    break;
                case SceneSubType.Impregnability:
                    levelLimit = 120;   //완벽방어는 LimitCheck하여 바로가면안됨. UI에서 처리
                    break;
                case SceneSubType.DailyWorldMapMenu:
                    levelLimit = 15;
                    break;
                default:
                    levelLimit = 0;
                    break;
            }

            return levelLimit;
        }

        //지원하는 인원수
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int getSupporterCountLimit(SceneSubType type)
        {
            int count = 0;

            // Only TotalWarLobby has a limit; every other type falls through to 0.
            switch (type)
            {
                case SceneSubType.TotalWarLobby:
                {
                    return 15;
                }
            }

            return count;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public static bool isRaidEventBuffCode(Value buffcode)
        {
            // Reads the isRaidEvent flag straight from the buff template found for the code.
            BuffTemplate template = BaseDataTable<BuffTable, BuffTemplate, Rs2.DataCode.Value>.instance.getTemplate(buffcode);
            return template.isRaidEvent;
        }

		//이벤트 로비 : 버프 버튼 체크
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static bool isRaidEventButtonItem(int index)
        {
            // Walks the account's game events in order and returns true for the first event whose
            // buff's effect value 1 equals index + 1, so index is zero-based while the stored
            // value starts at 1; e.g. index 2 matches a value of 3.
            List<GameEvent> gameEventInfoList = Singleton<Account>.instance.gameEventInfoList;

            for (int i = 0; i < gameEventInfoList.Count; ++i)
            {
                BuffTemplate buffTemplate = BaseDataTable<BuffTable, BuffTemplate, Rs2.DataCode.Value>.instance.getTemplate(gameEventInfoList[i].buffDataCode);

                // A missing buff or effect script template ends the whole search with false
                // instead of moving on to the next event.
                if (buffTemplate == null)
                {
                    return false;
                }

                // Only the first effect script code of the buff is consulted.
                EffectScriptTemplate effectScriptTemplate = BaseDataTable<EffectScriptTable, EffectScriptTemplate, string>.instance.getTemplate(buffTemplate.effectScriptCodes[0]);

                if (effectScriptTemplate == null)
                {
                    return false;
                }

                int value = (int)effectScriptTemplate.getEffectValue(1);

                if (index + 1 == value)
                {
                    return true;
                }

                // A value of 100 matches every index.
                if (value == 100)
                {
                    return true;
                }
            }
            return false;
        }

        //레이드 시즌 랭킹 : 아이콘 스프라이트 리턴
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string getRaidRankSpriteName(int rank)
        {
            // Ranks 1 to 3 map to medal sprites; any other rank, including 0 or negative ranks,
            // gives an empty name.
            if (rank == 1)
                return "Medal_Gold";
            else if (rank == 2)
                return "Medal_Silver";
            else if (rank == 3)
                return "Medal_Bronze";

            return string.Empty;
        }

        //인앱 상품 가격
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string inAppPurchaseProductInfo(ShopItemTemplate shopItemTemplate)
        {
            string productId;

            productId = shopItemTemplate.productId;

            // An item with no productId gets an empty string and the store is not queried.
            if (string.IsNullOrEmpty(productId))
                return string.Empty;

            InAppPurchaseManager inAppPurchaseManager = Singleton<InAppPurchaseManager>.instance;

            // Each failed step returns a readable status string in place of a price, so the caller
            // always gets text to show.
            if (inAppPurchaseManager == null)
                return "inAppPurchaseManager is null";

            if (inAppPurchaseManager.isInitialized == false)
                return "Initialize is null";

            decimal price;
            UnityEngine.Purchasing.Product product;
            
            // WithID looks up the product by store id in the controller's product collection and
            // returns null for an unknown id.
            product = inAppPurchaseManager.storeController.products.WithID(productId);

            if (product == null)
                return productId + " is null";
            if (product.metadata == null)
                return productId + " metadata is null";

            price = product.metadata.localizedPrice;

            // For the KRW currency code the price is formatted here with a won sign and group
            // separators, e.g. 12000 becomes "₩12,000", and the symbol is also stored in the
            // static currencySymbol; other currencies use the store's own localized price string.
            if (product.metadata.isoCurrencyCode == PropertyTable.IsoCurrencyCodeKRW)
            {
                InAppPurchaseManager.currencySymbol = "₩";
                return InAppPurchaseManager.currencySymbol + string.Format("{0:##,##0}", price);
            }
            else
            {
                return product.metadata.localizedPriceString;
            }
        }

        //이벤트 던전 클리어 여부
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void setClearEventDungeon(int sceneCode)
        {
            // One key per scene code; only its presence matters, since isClearEventDungeon checks
            // HasKey and never reads the stored 1.
            string key = "ClearEventDungeon" + sceneCode.ToString();

            // An existing key is left as is, so repeated clears write nothing.
            if (!PlayerPrefs.HasKey(key))
                PlayerPrefs.SetInt(key, 1);
        }

        //이벤트 던전 클리어 여부
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool isClearEventDungeon()
        {
            // The key is built from the scene that is current at call time, so its ToString has to
            // give the same digits as the int passed to setClearEventDungeon for the two keys to
            // match.
            Value currentSceneCode = MonoSingleton<SceneManager>.instance.currentSceneCode;

            // A scene code of 0 returns false without touching PlayerPrefs.
            if(currentSceneCode == 0)
                return false;

            string key = "ClearEventDungeon" + currentSceneCode.ToString();

            bool isClear;

            if (PlayerPrefs.HasKey(key))
                isClear = true;
            else
                isClear = false;

            return isClear;
        }
    }
}
