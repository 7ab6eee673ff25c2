/*
 * Decodes ShopItem data codes. Bits 16–23 hold the shop category and the low 16 bits hold an item
 * index. Of that index, the part modulo 1000 is read as the equip type, and a thousands part of 0
 * marks normal equipment. Non-ShopItem codes give Invalid and index 0.
 */
namespace Rs2
{

public static class ShopItemCode
{
	//---------------------------------------------------------------------------------------------
	#region Methods

	/*
	 * @brief 올바른 코드인지 여부를 반환한다
	 * @param value Shop-item code
	 * @return 올바른 코드이면, true를 그렇지 않으면, false를 반환
	 */
	public static bool isValid( DataCode.Value value )
	{
		return ( DataCode.getCodeType( value ) == CodeType.Value.ShopItem );
	}


	public static ShopCategory getShopItemCategory( DataCode.Value value )
	{
		if ( DataCode.getCodeType( value ) != CodeType.Value.ShopItem ) {
			return ShopCategory.Invalid;
		}

		return ( ShopCategory )( ( ( int )value & 0xFF0000 ) >> 16 );
	}


	public static int getShopItemIndex( DataCode.Value value )
	{
		if ( DataCode.getCodeType( value ) != CodeType.Value.ShopItem ) {
			return 0;
		}

		return ( int )value & 0x00FFFF;
	}

	/// <summary>
	/// Example: index 2005 gives equip type 5, and isNormalEquipment is false because 2005 / 1000 =
	/// 2. A non-ShopItem code gives index 0, so equip type 0 and normal.
	/// </summary>
	public static EquipType.Value getEquipType( DataCode.Value value )
	{
		return (EquipType.Value)(getShopItemIndex(value) % 1000);
	}

	public static bool isNormalEquipment( DataCode.Value value )
	{
		return getShopItemIndex(value) / 1000 == 0;
	}

	#endregion	
	//---------------------------------------------------------------------------------------------
}

}
