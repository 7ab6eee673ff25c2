/*
 * Maps PaymentMethod values to fixed icon name strings for display. Each case in getPaymentIcon
 * returns one of the constants declared here, so renaming a constant's value changes the icon for
 * that payment.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
    public static class IconPayment
    {
		public const string gold = "Gold";
        public const string cash = "Cash";
        public const string subcash = "SubCash";
        /// <summary>
        /// The three shard names share a stem and differ by suffix: weapon has none, armor adds 2,
        /// accessory adds 3.
        /// </summary>
        public const string weaponShard = "ManaShard";
        public const string armorShard = "ManaShard2";
        public const string accessoryShard = "ManaShard3";
        public const string totalwarCoin = "ADV_Coin";
        public const string realMoney = "C_Won";
        public const string raidTicket = "RaidTicket";
        public const string totalWarTicket = "TotalwarTicket";
        public const string guildCoin = "Guild_Coin";
        public const string raidCoin = "Raidcoin";
        public const string reflectingShard = "ReflectingShard";
        public const string equipLevelupCoupon = "EquipLevelup_N";

        /// <summary>
        /// Two more name strings kept apart from the icon names; getPaymentIcon never returns them.
        /// </summary>
        public const string atlasName = "etcItem";
        public const string etcitem2 = "etcItem2";


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string getPaymentIcon(PaymentMethod payment)
        {
            // Some cases map to constants whose names differ from the enum member; for example,
            // AdventureCoin returns totalwarCoin, "ADV_Coin".
            switch (payment)
            {
                case PaymentMethod.Gold:
                    return gold;
                case PaymentMethod.Cash:
                    return cash;
                case PaymentMethod.SubCash:
                    return subcash;
                case PaymentMethod.RaidTicket:
				    return raidTicket;
                case PaymentMethod.TotalTicket:
				    return totalWarTicket;
                case PaymentMethod.RealMoney:
				    return realMoney;
                case PaymentMethod.WeaponShard:
                    return weaponShard;
                case PaymentMethod.ArmorShard:
                    return armorShard;
                case PaymentMethod.AccessoryShard:
                    return accessoryShard;
                case PaymentMethod.AdventureCoin:
                    return totalwarCoin;
                case PaymentMethod.GuildCoin:
                    return guildCoin;
                case PaymentMethod.RaidCoin:
                    return raidCoin;
                case PaymentMethod.ReflectingShard:
                    return reflectingShard;
                case PaymentMethod.EquipLevelupCoupon:
                    return equipLevelupCoupon;
            }

            // Any PaymentMethod without a case, including values added later, gives an empty
            // string rather than an error, so callers see no icon name.
            return string.Empty;
        }
	}
}
