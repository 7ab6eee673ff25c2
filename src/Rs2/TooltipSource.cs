namespace Rs2
{
	public enum TooltipSource
	{
		// 스킬 툴팁에 쓰일 데이터로 구분하도록 구현하였다.
		Inventory = 0,
		/// <summary>
		/// Values are explicit, so reordering lines does not change them.
		/// </summary>
		CharacterSlot = 1,
		ItemBox = 2,
		ClearResult = 3,
		CostumeInventory = 4,
		CostumeSlot = 5,
		CostumeManager = 6,
        EquipCompose = 7,
	}
}
