/*
 * Declares shared types that contain no methods: plain enums, one bit-flag enum, classes of float
 * constants, and many serializable structs that bundle references to UI components and game
 * objects. Because the structs carry System.Serializable, Unity stores and edits their public
 * fields inline when they sit inside a serialized component, so the references are wired in the
 * editor rather than in code. Several structs nest others by value. For example, an expedition
 * item holds a card and an event block with its own array of event items, and the lobby block
 * holds the whole new-flag set. Nothing here holds mutable static state, and there is no call
 * order because no code runs.
 */
using System;
using UnityEngine;
using Rs2.Protocol;

namespace Rs2 {
    /// <summary>
    /// The first member, none, has value 0, so a field of this type that is never assigned reads as
    /// none. The same holds for every enum here whose first member starts at 0.
    /// </summary>
    public enum DragAttackerType
    {
        none,
        PlayerPortrait,
        PlayerSkill,
        Supporter,
        Supporter_NoDrag
    }

    /// <summary>
    /// The drone enums below take implicit values starting at 0, so an unset field reads as none,
    /// forever, fix, floating, forwardOutside or inOrder. Inserting a member ahead of existing ones
    /// renumbers those after it, which changes what any stored integer value means.
    /// </summary>
    public enum DroneType
    {
        none,
        scroll,     // 스크롤 한다. 허공에 멈춰 있지 않음
        onlyOne     // 한번에 하나씩만 나온다. 허공에 멈춰 있음. loopType==onlyOne과 비슷
    }

    /// <summary>
    /// This enum has only two members, so an unset field reads as forever rather than once.
    /// </summary>
    public enum DroneLoopType
    {
        forever,    // 무한 반복(scroll lift only)
        once        // 단일(order type)
    }
    public enum DroneLootatType
    {
        fix,        // 드론이 갖는 방향으로 셋팅
        lookatTarget    // 드론이 target을 바라보도록 설정
    }

    public enum DroneWaitingType
    {
        floating,   // 허공에 부유한다
        rotated     // lift의 바구니(?)들처럼 빙빙 돈다
    }

    public enum DroneDirection
    {
        forwardOutside,     // 서버에서 정해진 방향으로 발사된다
        syncSummonerForward // summoner의 방향으로 동기되며 발사된다
    }

    public enum DroneDirectionOrder
    {
        inOrder,        // 순차적으로 증감 되며 발사된다
        cross           // 상하좌우로 발사된다
    }

    [System.Serializable]
    public struct DummyInvenItem {
        public uint dataCode;
        public int count;
    }

    /// <summary>
    /// None is 0 and the three gestures follow as 1 to 3. The trailing comma after Pinching is
    /// legal and adds no member.
    /// </summary>
    public enum EasyEventType
    {
        None,
        Touching,		// 터치
        Dragging,		// 드래그
        Pinching,		// 핀치 인/아웃
    }

    /// <summary>
    /// Each member other than Normal is a single bit, so one result can carry several at once by
    /// OR-ing them: Critical | KnockedBack is 0x10 | 0x100 = 0x110. Test a single flag with (state
    /// &amp; EffectResultState.Critical) != 0. Normal is 0, so it means no bit is set, and
    /// HasFlag(Normal) is true for every value. Bits 0x1 to 0x8 and 0x80 are unused, leaving room
    /// for new single-bit members.
    /// </summary>
    [System.Flags]
    public enum EffectResultState : int
    {
        Normal          = 0,			/// 일반
        Critical		= 0x10,			/// 크리티컬
        Blow			= 0x20,			/// 블로우
        Counter			= 0x40,			/// 카운터
        KnockedBack		= 0x100,		/// 넉백
        KnockedDown		= 0x200,		/// 다운
        Paused			= 0x400,		/// 경직
        SkillDisabled	= 0x800,		/// 스킬침묵
        Parried			= 0x1000,		/// 패리
        Dodged          = 0x2000,		/// 회피
        Blocked			= 0x4000,		/// 방어
        NoFX			= 0x8000,       /// 특수 스핀(Spin)류의 효과처럼 이펙트가 여러개 배치되지 않고 하나만 배치됨. (예: ActionPoison.cs)
    }

    /// <summary>
    /// boundary takes value 3, one past the three real cases, so it can act as a count or an
    /// out-of-range marker. none at 0 is what an unset field reads as.
    /// </summary>
    public enum ElementBonus
    {
        none,
        advantage,      //상성 이점
        disadvantage,   //상성 불리
        boundary
    }

    /// <summary>
    /// physical, neutral and all share the value 0, so they are the same value. A switch cannot
    /// list two of them as separate cases, and ToString on 0 may print any one of the three names.
    /// The seven elements run from 0 to 6, and count and boundary (both 7) mark the exclusive end,
    /// so a loop from 0 while below count visits each element once.
    /// </summary>
    public enum ElementType
    {
        physical = 0,  //물리
        neutral = 0,
        all = 0,
        fire = 1,          //불
        water = 2,         //물
        wind = 3,          //바람
        earth = 4,         //대지
        light = 5,        //빛
        darkness = 6,
        count = 7,

        boundary = 7,
        /// <summary>
        /// none is 99, above count, so it lies outside the 0 to 6 element range and cannot be
        /// mistaken for physical, which is 0.
        /// </summary>
        none = 0x63,

        /// <summary>
        /// From here on, the enum also carries item kinds at 101, 201, 301 and above, so a value of
        /// this type is not always an element. Compare it against count before treating it as one.
        /// </summary>
        LightStone = 101,
        SummonStone = 201,
        /// <summary>
        /// The fifteen joker values form five tiers of three roles, in the order Tanker, Dealer,
        /// Healer. So value = 301 + 3 × tier + role, with tier 0 for N up to 4 for SSR and role 0
        /// to 2. For example, JokerCardSRDealer is 301 + 3 × 3 + 1 = 311.
        /// </summary>
        JokerCardNTanker = 301,
        JokerCardNDealer = 302,
        JokerCardNHealer = 303,
        JokerCardRTanker = 304,
        JokerCardRDealer = 305,
        JokerCardRHealer = 306,
        JokerCardHRTanker = 307,
        JokerCardHRDealer = 308,
        JokerCardHRHealer = 309,
        JokerCardSRTanker = 310,
        JokerCardSRDealer = 311,
        JokerCardSRHealer = 312,
        JokerCardSSRTanker = 313,
        JokerCardSSRDealer = 314,
        JokerCardSSRHealer = 315,
        /// <summary>
        /// Only the two ends of this range are named. Any number from 9000 to 9999 can still be
        /// held through a cast, and Enum.IsDefined returns false for the numbers in between, so
        /// test membership with a range comparison.
        /// </summary>
        startLevelupCoupon = 9000,
        endLevelupCoupon = 9999
    }

    /// <summary>
    /// Boundary is 4, the number of categories before it, so it works as a loop end or as the size
    /// of an array with one entry per category.
    /// </summary>
    public enum EquipShopCategory
    {
        Weapon = 0,
        SubWeapon = 1,
        Defence = 2,
        Accessory = 3,
        Boundary = 4
    }

    /// <summary>
    /// Groups the job icon and job name label with a role sprite and role label. The fields are
    /// references, so a copy of the struct points at the same components.
    /// </summary>
    [System.Serializable]
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public struct Emblem
    {
        public UISprite jobIcon;
        public UILabel jobNameKor;
		public UISprite roleSprite;
		public UILabel roleLabel;
    }

    /// <summary>
    /// Gives entity ids their own type on top of uint. Only Invalid (0) is named and other ids come
    /// in by cast. default(EntityId) equals Invalid, so an id field that was never set already
    /// reads as invalid.
    /// </summary>
    public enum EntityId : uint
    {
        Invalid = 0
    }

    /// <summary>
    /// normal and critical are both 1, so these factors alone do not set critical text apart from
    /// normal text. The other five share 0.8, which would turn a 30-point base into 24 if used as a
    /// multiplier.
    /// </summary>
    public static class FontSizeRate
    {
        public const float normal       = 1f;
        public const float critical     = 1f;
        public const float counter      = 0.8f;
        public const float block        = 0.8f;
        public const float dodge        = 0.8f;
        public const float state        = 0.8f;
        public const float dot          = 0.8f;
    }

    /// <summary>
    /// Like the other UI structs below, this only bundles references. Copying it gives a second set
    /// of handles to the same labels, while reassigning a field on the copy leaves the original
    /// struct unchanged.
    /// </summary>
    [System.Serializable]
    public struct FriendAvatarItemUI
    {
        public UILabel avatarName;
        public UILabel avatarDesc;
    }

    /// <summary>
    /// Values run from 0 to 2 in the order listed, so ready is what an unset field reads as.
    /// </summary>
    public enum FriendSupporterItemState
    {
        ready, selected, hasCooltime
    }

    /// <summary>
    /// selectLabelObject and releaseLabelObject are independent fields, and nothing in the struct
    /// keeps them exclusive. Which one shows depends entirely on the code that activates them.
    /// </summary>
    [System.Serializable]
    public struct FriendSupporterItemUI
    {
        public UILabel accountName;
        public UILabel supporterBattlePower;
        public GameObject selectLabelObject;
        public GameObject releaseLabelObject;
        public UILabel coolTimeLabel;
        public GameObject releaseBtnObject;
        public Collider buttonCollider;
    }

    /// <summary>
    /// Among the four slot coefficients, mainWeaponScoreRate at 1.3 is the largest and
    /// accessoriesScoreMagnification at 0.8 the smallest. The two grade rates, 1.2 and 1.4, are
    /// separate factors. As consts, these values are compiled into each caller, so a change reaches
    /// another assembly only after that assembly is rebuilt.
    /// </summary>
    public static class EquipmentScoreRateInfo
    {
        public const float equipmentGradeRateFirst = 1.2f;          //장비 등급 적용 비율
        public const float equipmentGradeRateSecond = 1.4f;

        public const float mainWeaponScoreRate = 1.3f;              //main weapon 장비의 스코어 계수
        public const float subWeaponScoreRate = 0.9f;               //subweapon 장비의 스코어 계수
        public const float defenceEquipmentScoreRate = 1.1f;        //defence 장비의 스코어 계수
        public const float accessoriesScoreMagnification = 0.8f;   //accessories의 스코어 계수
    }
    
    /// <summary>
    /// Values are explicit and sparse, and none is 0, so default(EventQuestType) is an unnamed
    /// value. Don't iterate by incrementing or use the numbers as indexes, and keep each number
    /// unchanged wherever stored data refers to it.
    /// </summary>
    public enum EventQuestType
    {
        Stage           = 2,            /// 유저가 스테이지를 완료햇는가?
        Raid            = 20,           /// 레이드
        PvP             = 30,           /// PvP
        Friendly        = 35,           /// 친선전
        Fire            = 120,          /// 불꽃놀이
        Supporter       = 202,          /// 서포터
    }

	/// <summary>
	/// Pairs a square event type with a mark name string. Unity serializes the enum field as its
	/// number, so renumbering SquareEventType members would change what already saved entries mean.
	/// </summary>
	[System.Serializable] 
	public struct ExclamationMarkInfo {
		public SquareEventType   eventType;
		public string            markName;
	}

    /// <summary>
    /// None is 0 and the three battle kinds follow as 1 to 3, so an unset field reads as None.
    /// </summary>
    public enum ExpeditionBattleType
    {
        None,
        ExpeditionBattle,       // 원정 스테이지
        HiddenStageBattle,      // 숨겨진 보스 스테이지
        EventStageBattle,       // 이벤트 스테이지
    }

    /// <summary>
    /// Internal to this assembly, with Weapon at 0 through Prefix at 3. Unlike EquipShopCategory,
    /// it has no boundary member, no SubWeapon and adds Prefix.
    /// </summary>
    internal enum EquipmentButtonType
    {
        Weapon, Defence, Accessory, Prefix
    }

    /// <summary>
    /// Boundary is 2, the count of All and Wearable, so it can end a loop over the real filters.
    /// </summary>
    internal enum FilterType
    {
        All, Wearable, Boundary
    }

    /// <summary>
    /// The nine effects run from 0 to 8 and Max is 9, their count, so Max can size an array with
    /// one slot per effect. A new effect inserted before Max raises Max automatically.
    /// </summary>
    public enum FishingFxType
    {
        Wait,                  // 대기상태 기본 지렁이 인식범위
        WaterSmall,            // 소형어종 유속 기본
        WaterMedium,           // 중형어종 유속 증가
        WaterLarge,            // 대형어종 유속 강하
        SequenceSmall,         // 소형 입질 FX (10초)
        SequenceLarge,         // 대형 입질 FX (6초)
        GetSmall,              // 소형 잡기성공 FX (Bite 성공)
        GetMedium,             // 중형 잡기성공 FX (Bite X 20됬을때 성공)
        GetLarge,              // 대형 잡기성공 FX (Bite 실패)
        Max
    }

    /// <summary>
    /// Only None is explicit. The rest follow as Waiting 1, Chance 2, Bite 3, FishUp 4 and
    /// FishingEnd 5, so inserting a state in the middle renumbers every state after it.
    /// </summary>
    public enum FishingState
    {
        None = 0,
        Waiting,
        Chance,
        Bite,
        FishUp,
        FishingEnd,
    }

    /// <summary>
    /// Holds separate objects for the in-progress, cleared, newly cleared and after-clear looks.
    /// Nothing here keeps them exclusive, so the user of the struct decides which ones are active.
    /// </summary>
    [System.Serializable]
    public struct GUIAchievementItem
    {
        public UILabel      title;
        public UIProgressBar    progress;
        public UILabel progressText;
        public UILabel      rewardText;
        public GameObject   ing;
        public GameObject   clear;

        public GameObject   clearedNew;
        public GameObject   clearAfter;
    }

    [System.Serializable]
    public struct GUIAttandanceAndPvPRewardItem
    {
        public UISprite icon;
        public UISprite grade;
        public UILabel count;
        public UILabel message;
    }

    [System.Serializable]
    public struct GUIAttendanceAndPvPReward
    {
        public UILabel  mainTitle;
        public UILabel  rewardDesc;
        public UILabel  rewardSend;
        public UITweener    brightFX;
        public UITweener    scaleFX;
        public GridController   girdCtrl;
    }

    [System.Serializable]
    public struct GUIAttendanceIconInfo
    {
        public UILabel dateLabel;
        public UILabel rewardName;
        public UISprite iconSprite;
        public UISprite iconBg;
        public GameObject checkedIcon;
    }

    [System.Serializable]
    public struct GUIAutoSkill
    {
        public GameObject skillIndex;
        public GameObject skillLock;
        public UISprite skillSprite;
        public GameObject skillLevel;
        public GameObject skillHide;
    }

    [System.Serializable]
    public struct GUIAvatarInfo
    {
        public UITexture portrait;
        public UISprite frame;
        public UISprite role;
        public UISprite element;
        public UILabel jobName;
        public UILabel npcName;
        public UILabel level;
        public Transform gradeStand;
    }

    /// <summary>
    /// The five arrays are sized independently in the inspector, and nothing in the struct ties
    /// their lengths together. Code that walks them with one index must check each length.
    /// </summary>
    [System.Serializable]
    public struct GUIBattleMenu
    {
        public UIButton[] buttons;
        public GameObject[] buttonEffects;
        public GameObject[] locks;
        public UILabel[] levelLimits;
        public GameObject[] newFlags;
        public GameObject raidEventEffect;
    }

    /// <summary>
    /// playerInfo is a single entry while supporterInfo is an array whose length is set where the
    /// struct is serialized.
    /// </summary>
    [System.Serializable]
    public struct GUIBattleRessult
    {
        public ResultMenuPlayerInfo playerInfo;
        public ResultMenuSupporterInfo[] supporterInfo;
    }

    [System.Serializable]
    public struct GUIBuffInfoIcon
    {
        public UISprite buffIcon;           //버프 스프라이트
        public UILabel nameLabel;           //버프 이름 라벨
        public UILabel descLabel;           //버프 설명 라벨
        public UILabel remainTime;          //버프 남은시간 라벨
    }

    /// <summary>
    /// Carries the same five amount and name labels as GUISellDisassemble, plus toggle arrays for
    /// grades and equipment. The two stay separate types, so one cannot be assigned to the other.
    /// </summary>
    [System.Serializable]
    public struct GUIBundle
    {
        public UILabel dialogName;
        public UILabel amountDefenceLable;
        public UILabel amountWeaponrLable;
        public UILabel amountAccessoriesLable;
        public UILabel amountGoldLable;
        public UIToggle[] gradeButtons;
        public UIToggle[] equipmentButtons;
    }

    [System.Serializable]
    public struct GUIBundleButton
    {
        public UIToggle button;
    }

    [System.Serializable]
    public struct GUICharacterInfo
    {
        public UILabel levelAndName;      //캐릭터 이름
        public UISprite typeIcon;         //타입 스프라이트
        public UISprite elementalIcon;    //속성 스프라이트
        public UILabel battlePower;       //전투력 라벨
        public UILabel compareBP;
    }

	[System.Serializable]
	public struct GUIChatMessageBalloon
	{
		public UITexture        leaderIcon;
		public UILabel          message;
		public UISprite         msgBg;
		public UILabel          nickName;
		public UILabel          time;
	}

	[System.Serializable]
	public struct GUIChatSystemMessage
	{
		public UILabel          message;
	}

    [System.Serializable]
    public struct GUICostumeBottom
    {
        public Animation sideAnimation;
        public UISprite sideArrow;

        public UIProgressBar zoomProgressbar;
        public GameObject zoomGameObject;
    }

    /// <summary>
    /// Fields are grouped by section: limited time, sale, hide toggles, text, price, image,
    /// prefixes and buttons. The two sprite-name strings are stored with the struct as plain data
    /// beside equipButtonSprite. prefixInfo embeds GUIPrefixInfo values inline, one per array
    /// element.
    /// </summary>
    [System.Serializable]
    public struct GUICostumeInfo
    {
        public GameObject limitedObject;
        public UILabel limitedDateLabel;
        public UIProgressBar limitedBar;

        public GameObject saleObject;
        public UILabel saleValue;
        public UILabel saleDateLabel;
        public UIProgressBar saledBar;

        public GameObject equipHide;
        public UIToggle equipHideToggle;
        public GameObject costumeHide;
        public UIToggle costumeHideToggle;

        public UILabel costumeDescription;
        public UILabel costumeName;
        public UILabel costumeJop;
        public UILabel[] costumeOption;
        public UILabel costumeNonPrefix;

        public UILabel costumePrice;
        public UISprite costumePriceIcon;

        public UISprite costumeImage;
        public UISprite costumeImageGrade;

        public GameObject prefixLock;
        public GUIPrefixInfo[] prefixInfo;

        public GameObject enhanceButton;
        public UILabel  enhanceButtonLabel;

        public GameObject equipButton;
        public UILabel  equipButtonLable;
        public UISprite equipButtonSprite;
        public string   equipButtonSpriteName;
        public string   unequipButtonSpriteName;

        public GameObject buyButton;
        public UILabel buyButtonLable;
        public UISprite backButton;
    }

    [System.Serializable]
    public struct GUICostumeItemInfo
    {
        public UISprite itemGrade;
        public UISprite itemImage;

        public UILabel itemCost;
        public UILabel itemState;
        public UISprite costSprite;

        public GameObject selectEffect;
        public UISprite[] prefix;

        public GameObject saleObject;
        public UILabel saleValue;

        public GameObject limitObject;
        public UISprite limitSprite;

        public GameObject newObject;
    }

    [System.Serializable]
    public struct GUICurrentAvatar
    {
        public UISprite avatarPortrait;
        public UILabel accountNick;
        public UILabel avatarLevel;
        public UIProgressBar expGauge;
        public UILabel expPercent;
    }

    /// <summary>
    /// The fields split into a hero group and a supporter group, matching the avatarTab and
    /// supporterTab roots. supporterGradeStar is a component reference, not an embedded struct.
    /// </summary>
    [System.Serializable]
    public struct GUICurrentAvatarInfo
    {
        public GameObject avatarTab;
        public GameObject supporterTab;

        // 내 영웅
        public UILabel levelAndJob;
        public UILabel avatarName;
        public UILabel combatPower;
        public UISprite typeIcon;
        public UILabel typeName;
        public UITexture avatarIllust;
        
        // 서포터
        public UILabel supporterLevelName;
        public UILabel representativeBuff;
        public GradeStar supporterGradeStar;
        public UILabel supporterGradeLabel;
    }

    [System.Serializable]
    public struct GUIDialogAchievement
    {
        public GridController gridCtrl;
        public UIScrollView scrollView;
    }

    /// <summary>
    /// avatarInfo is a GUIAvatarInfo embedded by value, so its portrait, frame, labels and grade
    /// stand are serialized inside this struct.
    /// </summary>
    [System.Serializable]
    public struct GUIDialogExpPotion
    {
        public GUIAvatarInfo avatarInfo;

        public UIProgressBar progreesBarExp;
        public UILabel textCurrentExp;
        public UILabel textGrow;

        // 물약
        public UILabel textExpPotion;
        public UILabel textExpPotionSelect;
        public UILabel textExpPotionPurchase;
        public UILabel textExpPostionCount;

        public GameObject effectGrow;
    }

    [System.Serializable]
    public struct GUIDialogFishing
    {
        public UIProgressBar progreesBarTimer;
        public UILabel fishingCount;
        public GameObject chanceObject;
        public GameObject flash;
        public UIToggle autoToggle;
        public GUIFishAmount[] fishAmount;
        public GameObject fishingNetButton;
        public GameObject fishingNetList;
    }

    [System.Serializable]
    public struct GUIDialogRouletteRewardList
    {
        public TweenScale tweenScale;
    }

    [System.Serializable]
    public struct GUIDialogSupporterCatalog
    {
        public GameObject filterPopup;
        public UILabel filterLabel;
        public UIScrollView scrollview;
        public GridController gridController;
        public UILabel possessedSupporterCount;
        public GameObject catalogUI;
    }

    /// <summary>
    /// dlgSupporters and dialogContents are arrays of component and object references whose sizes
    /// are set in the inspector, separately from each other.
    /// </summary>
    [System.Serializable]
    public struct GUIDialogViewInfo
    {
        public CharacterSlot characterInfo;
        // 메인 서포터
        public DialogMainSupporter[] dlgSupporters;
        // 서포터 상세보기
        public GameObject prefSupporterDetail;

        public GameObject[]                         dialogContents;
    }

    [System.Serializable]
    public struct GUIEvenQuest
    {
        public UILabel name;
        public UILabel count;
    }

    [System.Serializable]
    public struct GUIEvenQuestItem
    {
        public UILabel name;
        public UITexture image;
        public UISprite emblem;
        public UILabel type;
        public UIProgressBar progressbar;
        public UILabel progressbarLabel;
        public GameObject rewardButton;
        public GameObject celarButton;
        public UISprite rewardIcon;
        public UILabel rewardAmount;
    }

    [System.Serializable]
    public struct GUIExp
    {
        public UILabel baseScore;
        public UILabel overkillBonus;
        public UILabel comboBonus;
        public UILabel etcBonus;
        public UILabel total;
        public UILabel gold;
    }

    [System.Serializable]
    public struct GUIExpPotionItem
    {
        public UISprite image;
        public UISprite grade;
        public UILabel name;
        public UILabel quantity;
        public UILabel description;
        public UILabel count;
    }

    [System.Serializable]
    public struct GUIExpedition
    {
        public UILabel          conditionText;
    }

    [System.Serializable]
    public struct GUIExpeditionAvatarInfo
    {
        public Transform avatarCardTransform;
        public AvatarExpProgressBar avatarExpProgressBar;
        public UILabel avatarName;
        public GameObject levelUpEffect;
    }

	[System.Serializable]
	public struct GUIExpeditionCard
	{
		public UILabel          regionName;
		public UILabel          name;
		public UILabel          remainTime;
		public Transform        avatarCardTransfrom;
	}
	
    /// <summary>
    /// events is an array of GUIExpeditionEventItem values, each embedded with its own root,
    /// indexer, button, icon, effect texture, tweener and alarm sprite. GUIExpeditionItem below
    /// nests this whole block together with a card.
    /// </summary>
    [System.Serializable]
    public struct GUIExpeditionEvent
    {
        public UITexture                        bg;
        public GameObject                       cursor;
        public GUIExpeditionEventItem[]         events;
        public UIButton					        immeComplete;
		public UIButton					        complete;
		public UIButton					        cancelButton;
        public UIProgressBar                    progressbar;
        public UISpriteAnimation                spriteAnimation;
    }

    [System.Serializable]
    public struct GUIExpeditionEventItem
    {
        public GameObject   root;
        public ButtonIndexer indexer;
        public UILabel      name;
        public UIButton     button;
        public UISprite     icon;
        public UITexture    fx;
        public UITweener    scaleTweener;
		public UISprite		eventAlarm;
    }

	/// <summary>
	/// Serializing this struct stores the card and the full event block inline, including every
	/// element of the events array, so one item carries everything the expedition row needs.
	/// </summary>
	[System.Serializable]
	public struct GUIExpeditionItem
	{
		public GUIExpeditionCard card;
	    public GUIExpeditionEvent events;
	}

    [System.Serializable]
    public struct GUIExpeditionRegion
    {
        public UILabel  regionName;
        public UISprite button;
        public UISprite block;
        public UISprite focus;
        public GameObject      newRegion;
    }

    /// <summary>
    /// resetButton is an array while buttonEnter is a single button. The lock and reward groups
    /// each have a root object beside their labels.
    /// </summary>
    [System.Serializable]
    public struct GUIFiveTower
    {
        public UILabel towerTitle;
        public UILabel progressingFloor;
        public GameObject[] resetButton;
        public UILabel towerDesc;
        public UITexture towerTexture;
        public GameObject buttonDesc; 
        public GameObject objectDesc; 
        public UIButton buttonEnter;
        public GameObject lockRoot;
        public UILabel lockLevel;
        public GameObject rewardRoot;
        public UILabel rewardTitle;
        public UILabel rewardDesc;
        public UISprite rewardIcon;
    }

    [System.Serializable]
    public struct GUIFriendCommon
    {
        public UILabel levelAndName;
        public UITexture portrait;
        public UILabel lastLoginTime;
        public UILabel jobName;
    }

    /// <summary>
    /// GUIFriendItemAccept, GUIFriendItemRecommend and GUIFriendItemRequest share an identical
    /// layout of one GameObject array, but they remain distinct types, so a value of one cannot be
    /// assigned to another.
    /// </summary>
    [System.Serializable]
    public struct GUIFriendItemAccept
    {
        public GameObject[] buttons;
    }

    [System.Serializable]
    public struct GUIFriendItemGame
    {
        public GameObject[] buttons;
        public UIButton sendFatigueButton;
        public UILabel timeLabel;
    }

    [System.Serializable]
    public struct GUIFriendItemRecommend
    {
        public GameObject[] buttons;
    }

    [System.Serializable]
    public struct GUIFriendItemRequest
    {
        public GameObject[] buttons;
    }

    [System.Serializable]
    public struct GUIFriendSupporterInfo
    {
        public Transform addFriendSupporterButtonTransform;
        public Transform friendSupporterPopupTransform;
    }

    /// <summary>
    /// tabs, tabNewFlags, gridControllers, scrollViews and tabObjectRoots are separate arrays whose
    /// lengths are set independently, as are the sub-tab arrays. The recommend grid and its scroll
    /// view are single fields outside them.
    /// </summary>
    [System.Serializable]
    public struct GUIFriends
    {
        public UIToggle[] tabs;
        public GameObject[] tabNewFlags;
        public UIToggle[] subTabs;
        public GameObject[] subTabNewFlag;
        public GridController[] gridControllers;
        public UIScrollView[] scrollViews;
        public GridController[] subGridControllers;
        public UIScrollView[] subScrollViews;
        public GameObject[] tabObjectRoots;
        public GridController gridRecommend;
        public UIScrollView scrollViewRecommend;

        public UILabel friendsCount;
        public UILabel requestedFriendsCount;

        public GameObject searchPopup;
    }

    [System.Serializable]
    public struct GUIFriendsSearch
    {
        public UIInput inputName;
        public UILabel defaultName;
        public GridController gridController;
    }

    [System.Serializable]
    public struct GUIGameInfo
    {
        public UILabel fatigueText;
        public UILabel goldText;
        public UILabel cashText;
        public UILabel subCashText;
        public UIProgressBar subCashProgressBar;
        public UILabel titleText;
        public GameObject candyPopup;
        public UILabel  candyAmount;
    }

    /// <summary>
    /// Holds the button objects for the same four currencies whose text labels sit in GUIGameInfo.
    /// The two structs are separate and are not linked by any field.
    /// </summary>
    [System.Serializable]
    public struct GUIGameInfoButtons
    {
        public GameObject fatigueButton;
        public GameObject goldButton;
        public GameObject cashButton;
        public GameObject subCashButton;
    }

    /// <summary>
    /// Pairs a TutorialCategory from Rs2.Protocol with a parent object and a prefab name string.
    /// The string is stored as typed in the inspector, so a misspelled name is not caught at
    /// compile time.
    /// </summary>
    [System.Serializable]
    public struct GUIHelpPage
    {
        public Rs2.Protocol.TutorialCategory category;
        public GameObject addRoot;
        public string prefabName;
    }

    [System.Serializable]
    public struct GUIHiddenStageListItem
    {
        public UITexture bossIcon;
        public UILabel bossName;
        public UILabel remainTime;
        public GameObject newFlag;
    }

    [System.Serializable]
    public struct GUIHigherRankPage
    {
        public GridController gridRankList;
        public UIScrollView scrollView;
    }
 
    /// <summary>
    /// gradeLabels and gradeCounts are two arrays sized separately. Code that pairs them by index
    /// relies on both being filled to the same length.
    /// </summary>
    [System.Serializable]
    public struct GUIInventoryTab
    {
        public GameObject[] newSymbol;
        public UIToggle[] categoryTabs;
        public UIToggle filterObject;
        public GameObject controls;
        public UIScrollView scrollView;
        public GameObject filterPopup;
        public UILabel filterLabel;
        public UILabel filterCount;
        public UILabel[] gradeLabels;
        public UILabel[] gradeCounts;
        public GameObject autoMountBtn;
    }

    [System.Serializable]
    public struct GUIItem
    {
        public GameObject root;
        public UISprite icon;
        public UISprite grade;
    }

    [System.Serializable]
    public struct GUIItemSlot
    {
        public UILabel getitem;
    }

    [System.Serializable]
    public struct GUIJobIcon
    {
        public UISprite icon;
        public UILabel  name;
        public UISprite lockSimbol;
        public UISprite focus;
        public ParticleSystem particle;
        public ParticleSystem canChangeFx;

    }

    /// <summary>
    /// skills embeds GUIJobSkill values, each an icon and a name, serialized inline as array
    /// elements.
    /// </summary>
    [System.Serializable]
    public struct GUIJobInfo
    {
        public UILabel name;
        public UILabel desc;
        public UILabel roleDesc;
        public UILabel abilityDesc;
        public GUIJobSkill[] skills;
    }

    /// <summary>
    /// Has name labels for the A and B branches of the first and second jobs, but level labels for
    /// three tiers. There are no name labels for a third tier.
    /// </summary>
    [System.Serializable]
    public struct GUIJobLevel
    {
        public UILabel firstJobA;
        public UILabel firstJobB;
        public UILabel secondJobA;
        public UILabel secondJobB;
        public UILabel firstJobALevel;
        public UILabel firstJobBLevel;
        public UILabel secondJobALevel;
        public UILabel secondJobBLevel;
        public UILabel thirdJobALevel;
        public UILabel thirdJobBLevel;
    }

    [System.Serializable]
    public struct GUIJobSkill
    {
        public UISprite icon;
        public UILabel name;
    }

    /// <summary>
    /// newFlags is a GUINewFlags embedded by value, so every marker object in that struct is
    /// serialized as part of this one.
    /// </summary>
    [System.Serializable]
    public struct GUILobbyContents
    {
        public GUINewFlags      newFlags;
        public UIButton         btnCashFarm;
        public MainPlayCamera lobbyCamera;
        public UILabel cameraLabel;
    }

    [System.Serializable]
    public struct GUIMonsterDetailInfo
    {
        public UISprite attributeIcon;
        public GUIMonster monster;
        public UILabel level;
        public UILabel name;
        public UILabel type;
        public UISprite spriteBG;
    }

    /// <summary>
    /// Each marker is its own serialized field. Adding one means a new field here, and in existing
    /// scenes or prefabs that field stays unassigned until it is set in the inspector.
    /// </summary>
    [System.Serializable]
    public struct GUINewFlags
    {
        public GameObject                avatarManagementNew;        // 능력치관리
        public GameObject                inventoryNew;               // 인벤토리
        public GameObject                postNew;                    // 우편함
        public GameObject                chatNew;                    // 채팅
        public GameObject                clearedAchievementNew;      // 업적
        public GameObject                remainSkillNew;             // 스킬획득
        public GameObject                supporterNew;               // 영웅등록
        public GameObject                supporterEvol;              // 영웅시험
        public GameObject                costumeNew;                 // 코스튬(의상) 뽑기
        public GameObject                clearedExpeditionNew;       // 원정 완료
        public GameObject                cashFarmNew;                // 캐럿 팜
        public GameObject                rouletteNew;                // 룰렛
        public GameObject                shopNew;                    // 상점
        public GameObject                battleNew;                  // 출격 선택
        public GameObject                sideMenuNew;                // 좌측상단 메뉴
        public GameObject                questMenuNew;               // 퀘스트
        public GameObject                scenarioMenuNew;            // 스토리
        public GameObject                eventNew;                   // 이벤트
        public GameObject                friendNew;                  // 친구
        public GameObject                guildNew;                   // 길드
        public GameObject                relationshipNew;            // 인연
        public GameObject                catalogNew;                 // 문서
        public GameObject                petNew;                     // 펫
        public GameObject                petCautionAP;               // 펫 APack
        public GameObject                levelupPackage;             // 레벨업 패키지
        public GameObject                adventurePackage;           // 탐험가 패키지
    }

    [System.Serializable]
    public struct GUIPaymentInfo
    {
        public UISprite paymentIcon;
        public UILabel itemCost;
    }

    [System.Serializable]
    public struct GUIPetSkill
    {
        public GameObject skillLock;
        public GameObject hidePet;
        public Transform iconStand;
    }

    /// <summary>
    /// postTabs and newFlags are separate arrays with no enforced match in length.
    /// </summary>
    [System.Serializable]
    public struct GUIPost
    {
        public UILabel messageLabel;
        public UIToggle[] postTabs;
        public GameObject[] newFlags;

        //모두받기
        public UIButton acquireAllBtn;
    }

    [System.Serializable]
    public struct GUIPostItem
    {
        public UILabel remainTimeLabel;
        public UILabel descLabel;
        public UISprite itemIcon;
        public UILabel quantityLabel;
        public UISprite buttonImage; // 버튼 상태 이미지
        public UIButton acquireButton;
        public UILabel buttonText;
    }

    [System.Serializable]
    public struct GUIPostReward
    {
        public GameObject rewardObject; // 획득한 아이템 보여주기

        public UILabel receiveItemLabel;
        public UITweener scaleTw;
    }

    [System.Serializable]
    public struct GUIPostRewardItem
    {
        public UISprite itemIcon;
        public UISprite itemGrade;
        public UITexture supporterIcon;
        public UILabel itemCount;
        public UILabel itemName;
    }

    /// <summary>
    /// Groups the filter popup, the prefix list with its scroll view and grid, and the attach and
    /// close buttons. prefixManager is a component reference, so this struct does not own it.
    /// </summary>
    [System.Serializable]
    public struct GUIPrefixController
    {
        //프리픽스 필터
        public GameObject filterPopup;
        public UILabel filterLabel;

        //프리픽스 컨트롤러
        public UILabel menuLabel;
        public UILabel scrollviewLabel;

        public PrefixManager prefixManager;

        public UIScrollView scrollPrefix;

        public GridController controllerTotalPrefixList;

        public GameObject btnAttach;
        public GameObject btnClose;
        public GameObject popupList;

        public GameObject helpTooltipButton;    // 프리픽스 도움말(튜토리얼) 버튼
    }
		
    [System.Serializable]
    public struct GUIPrefixInfo 
    {
        public UISprite prefixImage;
        public UISprite prefixEmptyImage;
        public UISprite prefixGrade;
        public UISprite prefixBless;
        public UISprite prefixAttach;
        public UILabel prefixName;
        public UILabel prefixContents;
        public UILabel prefixGuide;
    }

    [System.Serializable]
    public struct GUIPvPBase
    {
        public UIToggle[] tabs;
    }

    /// <summary>
    /// Besides component references, it stores plain values: two int sizes for the name-label
    /// background and two Vector3 positions. These are serialized as data with the struct, so they
    /// come from the inspector and stay as set unless code writes them.
    /// </summary>
    [System.Serializable]
    public struct GUIPvPItem
    {
        public UISprite baseBG;
        public UITexture portrait;
        public UISprite topRanker;
        public UILabel rank;
        public Vector3 rankNewPos; // 추격자 순위 위치 변경에 따른 수정 2016.11.29
        public UILabel rankRatio;
        public UISprite spriteGrade;
        public UILabel labelGrade;
        public UILabel level;
        public UILabel job;
        public UILabel name;
        public UILabel point;
        public UIButton infoButton;

        //신규 추가 2016.11.29
        public GameObject infoButtonRoot;
        public GameObject baseBGInfoButton;
        public UISprite   baseBGNameLabel;
        public int        baseBGNameLabelOriginSize;
        public int        baseBGNameLabelExtendSize;
        public GameObject scoreLabel;
        public Vector3    scoreLabelOriginPos;
    }

    /// <summary>
    /// guiMyInfo is a GUIPvPMyInfo embedded by value, and dlgSupporters is an array of component
    /// references.
    /// </summary>
    [System.Serializable]
    public struct GUIPvPMatchPage
    {
        public DialogMainSupporter[] dlgSupporters;
        public GUIPvPMyInfo guiMyInfo;
        public UIToggle autoSkillToggle;
        public UILabel priceAutoSkill;
    }

    /// <summary>
    /// rankRootOffset is a Vector3 stored as data, not a reference, so it holds whatever offset was
    /// entered in the inspector.
    /// </summary>
    [System.Serializable]
    public struct GUIPvPRankPage
    {
        //현재 랭킹 정보
        public GameObject rankRoot;
        public Vector3 rankRootOffset;

        //승급 정보
        public GameObject leagueUpRoot;
        public UISprite leagueUpIcon;
        public UILabel leagueUpLabel;

        public UILabel rankLabel;
        public UILabel leagueLabel;
        public UISprite leagueIcon;
        public UILabel leagueStadiumLabel;
        public GridController gridRankList;
        public UIScrollView scrollView;
    }

    [System.Serializable]
    public struct GUIRaidStageButtonItem
    {
        public UILabel raidName;
        public UISprite raidSprite;
        public GameObject locked;
        public UIToggle toggle;
        public UISprite selectedImage;
        public UILabel limitLevel;
    }

	[System.Serializable]
	public struct GUIResultBtns
	{
		public GameObject  lobbyBtn;
		public GameObject  mapBtn;
		public GameObject  retryBtn;
		public GameObject  nextBtn;
		public GameObject  hiddenStageBtn;
 		public GameObject  exitBtn;
	}

	/// <summary>
	/// GUIResultMenuInfo and GUIResultSupporterInfo have the same portrait and name layout but are
	/// distinct types that cannot be assigned to each other.
	/// </summary>
	[System.Serializable]
    public struct GUIResultMenuInfo
    {
        public UITexture portrait;
        public UILabel name;
    }

    [System.Serializable]
    public struct GUIResultSupporterInfo
    {
        public UITexture portrait;
        public UILabel name;
    }

    [System.Serializable]
    public struct GUISelectAvatarInfo
    {
        public UILabel regionName;		// 지역명
        public UILabel characterLevel;	// 캐릭터 레벨
        public UILabel characterName;		// 캐릭명
        public UILabel characterBonusInfo;	// 버프 정보
        public AvatarExpProgressBar expBar;
        public AvatarCard characterCard; // 아바타 카드
    }

    /// <summary>
    /// Carries the same five labels as GUIBundle, but with two button labels instead of toggle
    /// arrays.
    /// </summary>
    [System.Serializable]
    public struct GUISellDisassemble
    {
        public UILabel dialogName;
        public UILabel amountDefenceLable;
        public UILabel amountWeaponrLable;
        public UILabel amountAccessoriesLable;
        public UILabel amountGoldLable;
        public UILabel sellButtonLabel;
        public UILabel disassembleButtonLabel;
    }
}
