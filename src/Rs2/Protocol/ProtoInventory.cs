using System;
using System.Collections.Generic;

// 인벤토리 관련 프로토콜

namespace Rs2.Protocol
{
	[Serializable] 
	public class ComposeResult
	{
		public long gold;
		public int point;
		public byte compose_event;
	}

	[Serializable] 
	public class ComposeSummonResult
	{
		public int summonStone;
		public int itemCode;
		public int itemCount;
	}

	[Serializable]
	public class StatusMessageResult
	{
		public string status_message; // 상태 변이 메세지 - 퀘스트 완료 될 때
	}

	/// <summary>
	/// //--------------- 패시브 스킬 ------------------------
	/// </summary>
	[Serializable]
	public class PassiveSkillList
	{
		public List<SkillInfo> list;
	}

	/// <summary>
	/// //------------------- 장비 ------------------------
	/// </summary>
	[Serializable]	
	public class EquipInfo
	{
		public uint		uid;
		public sbyte 		slot;
		public ulong		itemId
		{
			// itemId is stored in the 32-bit uid field, so the setter keeps only the low 32 bits;
			// an id of 0x1_0000_0005 reads back as 5.
			get { return uid; }
			set { uid = (uint)value; }
		}
		public EquipSlot.Value equipSlot
		{
			// The slot byte is signed, so a negative slot maps to a negative EquipSlot value
			// rather than failing.
			get { return (EquipSlot.Value)slot; }
			set { slot = (sbyte)value; }
		}
	}


	/// <summary>
	/// 장비 장착 결과 
	/// </summary>
	[Serializable] 
	public class EquipResult
	{ 
		/// <summary>
		/// Both lists may hold items from slots other than the one requested, so apply every entry
		/// instead of only the target slot.
		/// </summary>
		public List<EquipInfo>      equips; //장착 하면서 다른 슬롯의 아이템이 포함될수 도 있다.
		public List<ulong>   unequips; //장착 하면서 다른 슬롯의 아이템이 포함될수 도 있다.
	}

	/// <summary>
	/// 모두 벗기 결과
	/// </summary>
	[Serializable]
	public class UnEquipAllResult
	{
		public List<ItemIdStruct> unequips;
	}

	/// <summary>
	/// 강체화 , 속성 부여 결과에 포함되는 추가된 아이템 정보 
	/// </summary>
	[Serializable]
	public class AddedItemInfo
	{
		public uint		uid;
		public DataCode.Value 	itemCode;
		public int		   	itemCount;
		public int		   	totalCount;
		public ulong		itemId
		{
			// Same 32-bit narrowing as EquipInfo: setting itemId drops the upper 32 bits.
			get { return uid; }
			set { uid = (uint)value; }
		}
	}

	/// <summary>
	/// 아이템 분해 
	/// </summary>
	[Serializable]
    public class RecycleItemResult
	{
		public ItemBase			recycleItem;
		public AddedItemInfo	createdItem;
	}

	/// <summary>
	/// 아이템 분해 
	/// </summary>
	[Serializable]
    public class RecycleItemByGradeResult
    {
		public List<ItemGrade.Value>    gradeList;
        public AddedItemInfo   			createdItem;
    }

	[Serializable]
	public class recycleType
	{
		public CategoryType type;
		public ItemGrade.Value rarity;
	}

	/// <summary>
	/// 아이템 분해 
	/// </summary>
	[Serializable]
    public class RecycleItemsResult
    {
		public List<recycleType>  recycleTypeList;
        public List<ItemIdStruct> recycleItemList;
        public List<AddedItemInfo>   createdItems;
    }

	/// <summary>
	/// 아이템 팔기 
	/// </summary>
	[Serializable]
	public class SoldItemResult
	{
		public uint		uid;
		/// <summary>
		/// This is the balance after the sale, not the amount gained, so assign it instead of
		/// adding it.
		/// </summary>
		public 	uint	gold;		//팔고 난 후의 재화양 		
		public ulong	itemId
		{
			// The setter narrows the id to 32 bits, like the other uid-backed item ids.
			get { return uid; }
			set { uid = (uint)value; }
		}	
	}

    [Serializable]
    public class SoldItemByGradeResult
    {
        public List<ItemGrade.Value>	gradeList;
        public List<ItemIdStruct>  sellItemList;
        public uint gold;
    }

	/// <summary>
	/// 장비 강화 
	/// </summary>
	[Serializable]
	public class EnchantEquipmentResult
	{
		public ulong 	uid;
		public ulong 	shardId;
		public uint 	shard_cost;
		public uint 	gold_cost;
	}

	/// <summary>
	/// 장비 강체화
	/// </summary>
	[Serializable]
	public class EquipmentLevelUpResult
	{
		public ulong 	uid;
		public uint 	cost;
		public int		level;
	}

	[Serializable]
	public class EquipCostumeResult
	{
		public DataCode.Value costume_code;
	}		

	[Serializable]
	public class CostumeItemInfo
	{
		public short	group;
		public byte 	grade;
		public uint 	prefixCode1;
		public byte 	blessed1;
		public uint 	prefixCode2;
		public byte 	blessed2;

		public DataCode.Value itemDataCode
		{
			// A group of zero or below means no costume and yields Invalid without consulting
			// CostumeCode.
			get { return 0 < group ?  CostumeCode.getCostumeCode(group, grade) : DataCode.Value.Invalid; }
		}
	}		

	/// <summary>
	/// 창고 확장
	/// </summary>
	[Serializable]
	public class ExpandInventoryResult
	{
		public uint 	cost;
	}
}
