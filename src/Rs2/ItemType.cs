/*
 * Defines the consumable item type and its sub-kind enums, and packs them into DataCode values:
 * the type lives in bits 19 to 23 and the item index in the low 19 bits, added onto the consumable
 * code type's minimum code. ConsumableItemCode decodes and builds such codes and derives
 * pet-coupon checks and joker-card codes from them, while ConsumableItemTypeComparer supplies
 * value equality and hashing for the type enum.
 */
namespace Rs2 {
    public class ConsumableItemType {
        public enum Value : byte {
            Invalid = 0x00,

            //////////////////////////
            // 
            // 소비 아이템 타입을 정의합니다.
            //
            //////////////////////////
            ManaShard = 0x01,
            HP = 0x02,
            CP = 0x03, // Convert Point
            EXP = 0x04,
            ElementEssence = 0x05,
            Invalid1 = 0x06,
            Shoes = 0x07,
            RaidTicket = 0x08,
            Gold = 0x09,
            Cash = 0x0A,
            SubCash = 0x0B,

            ItemCoupon = 0x0C,
            ItemCoupon10 = 0x0D,
            ItemPackage = 0x0E,
            Boost = 0x0F,
            CarrotField = 0x10,
            TotalwarTicket = 0x11,
            AdventureCoin = 0x12,
            CashPoint = 0x13,
            SelelctionCoupon = 0x14,
            EquipSelelctionCoupon = 0x16,

            DecreaseCooltimeItem = 0x1F,
            Boundary = 0x20,
        }

        public enum ShoesType {
            None = 0,
            addInventory = 1,
            chargeCandy = 2,
            Brightener = 101
        }

        public enum ManaShardType {
            WeaponManaShard = 1,
            ArmorManaShard = 2,
            AccessoryManaShard = 3,

            BlessScroll = 100, // 축복의 두루마리


            Diamod = 101,
            AquaMarine = 102,
            Sapphire = 103,
            Garnet = 104,
            Amethyst = 105,
            Pearl = 106,
            Opal = 107,
            Ruby = 108,
            Topaz = 109,
            Emerald = 110,

            EventCoin = 501, //이벤트 코인
            ExpExchange = 401, //스탯 경험치 아이템(개편)
            ExpMovement = 402, //이동 유닛 경험치 아이템(개편)
        }

        public enum GoldType {
            Gold = 1,
            GuildCoin = 101,
            GuildPoint = 102,
            RaidCoin = 201,
            ReflectingShard = 301,
        }

        public enum TicketType {
            None = 0,
            RaidTicket = 1,
            TowerKey = 2,
        }

        /// <summary>
        /// Accepts 0x01 through 0x1F, including unnamed numbers such as 0x15 and Invalid1; Boundary
        /// 0x20 matches the five type bits a DataCode holds.
        /// </summary>
        public static bool isValid(Value type) {
            return Value.Invalid < type && type < Value.Boundary;
        }

        public static bool haveNoEffectScript(Value type) {
            // True from ItemCoupon (0x0C) up to 0x1F, so coupons, packages, Boost and
            // DecreaseCooltimeItem count, while Gold or HP do not.
            return Value.ItemCoupon <= type && type < Value.Boundary;
        }


        public static bool needInitSecondeffectScript(Value type) {
            // False only for EXP and ElementEssence; every other value, Invalid included, returns
            // true.
            return type != ConsumableItemType.Value.EXP && type != ConsumableItemType.Value.ElementEssence;
        }

    }

    public static class ConsumableItemCode {
        /// <summary>
        /// Codes of any other code type read as Invalid; otherwise bits 19 to 23 are kept, so
        /// ElementEssence (5) is stored as 5 &lt;&lt; 19 = 0x280000.
        /// </summary>
        public static ConsumableItemType.Value getType(DataCode.Value value) {
            if (DataCode.getCodeType(value) != CodeType.Value.ConsumableItem)
                return ConsumableItemType.Value.Invalid;

            return (ConsumableItemType.Value)((byte)(((int)(value) & 0x00FF0000) >> 19));
        }

        /// <summary>
        /// The low 19 bits hold the index, ranging 0 to 524287; non-consumable codes give 0.
        /// </summary>
        public static int getIndex(DataCode.Value value) {
            if (DataCode.getCodeType(value) != CodeType.Value.ConsumableItem)
                return 0;

            return (int)(value) & 0x0007FFFF;
        }

        /// <summary>
        /// Inverse of getType and getIndex: 0x00080000 is 1 &lt;&lt; 19, placing the type above the
        /// index. No range check is made, so an index of 0x80000 or more carries into the type
        /// bits.
        /// </summary>
        public static DataCode.Value getDataCode(int itemType, int index) {
            return (DataCode.Value)((int)DataCode.getMinDataCode(CodeType.Value.ConsumableItem) + itemType * (0x00080000) + index);
        }

        /// <summary>
        /// Pet summon coupons are ItemCoupon codes whose index lies in PropertyTable's
        /// petCouponMinIndex to petCouponMaxIndex, both ends included.
        /// </summary>
        public static bool isPetSummonCoupon(DataCode.Value value) {
            if (getType(value) != ConsumableItemType.Value.ItemCoupon) {
                return false;
            }

            int itemIndex = getIndex(value);

            if (itemIndex < PropertyTable.petCouponMinIndex ||
                PropertyTable.petCouponMaxIndex < itemIndex) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each grade owns three consecutive ElementEssence indices starting at 301, one per role
        /// numbered from 1; e.g. grade value 2 and roleType 3 give 1 * 3 + 2 + 301 = 306.
        /// </summary>
        public static DataCode.Value getJokerCardCode(ItemGrade.Value npcGrade, int roleType) {
            int grade = (int)npcGrade - 1;

            int index = 0;
            int startIdx = 301; //0번째 등급의 마지막 숫자 301번 아이템코드

            index = (int)(grade * 3 + (roleType - 1) + startIdx);

            return ConsumableItemCode.getDataCode(
                (int)ConsumableItemType.Value.ElementEssence,
                index);
        }
    }

    /// <summary>
    /// Compares consumable types by plain value, using the enum's own hash.
    /// </summary>
    public class ConsumableItemTypeComparer : System.Collections.Generic.IEqualityComparer<ConsumableItemType.Value> {
        public bool Equals(ConsumableItemType.Value x, ConsumableItemType.Value y) {
            return x == y;
        }

        public int GetHashCode(ConsumableItemType.Value obj) {
            return obj.GetHashCode();
        }
    }
}
