/*
 * Currency and resource ids with gaps, for example nothing at 4, 13–14 or 17–20. The elements take
 * 90–96, Fish_Start 101 and Fish_End 499 mark a range, Boundary is 500, and RaidTicket is 2001 and
 * TotalTicket 2002, past Boundary.
 */
using UnityEngine;

namespace Rs2
{
	public enum PaymentMethod
	{
		Invalid,
		Gold,
		Cash,
		SubCash,
		RealMoney = 5,
		WeaponShard,
		ArmorShard,
		AccessoryShard,
		AdventureCoin,
		GuildCoin,
		RaidCoin,
		ReflectingShard,
		ExpExchangePotion = 15,
		ExpMovementPotion,
		EquipLevelupCoupon = 21,
		Element_Neutral = 90,
		Element_Fire,
		Element_Water,
		Element_Wind,
		Element_Earth,
		Element_Light,
		Element_Darkness,
		Fish_Start = 101,
		Fish_End = 499,
		Boundary = 500,
		RaidTicket = 2001,
		TotalTicket
	}
}
