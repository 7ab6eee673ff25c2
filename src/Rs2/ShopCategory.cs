/*
 * Shop category ids with gaps between values; Default aliases Event (1), Invalid is 0.
 */
namespace Rs2
{
	public enum ShopCategory
	{
		Invalid = 0,
		Event = 1,
		Cash = 3,
		Supporter = 11,
		Gold = 12,
		Item = 13,
		Equipment = 14,
		ManaShard = 15,
		ExpPotion = 16,
		RaidEquipment = 17,
		Pet = 18,
		Fish = 20,
		Costume = 21,

		Default = Event,
	}
}
