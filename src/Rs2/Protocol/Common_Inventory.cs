/*
 * Holds the inventory records exchanged with the server: an InventoryInfo holding item and
 * equipment lists, and item records that read or write themselves on an sne byte stream. ItemInfo
 * extends ItemBase. Its serialize lets the base handle uid, code and count first, then reads or
 * writes its own fields, so both ends must keep the same field order. ItemInfo can also be built
 * from a client-side InventoryItem. When that item is an EquipmentItem, the equipment details are
 * copied too.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Rs2.Protocol {
	[Serializable]
	public class InventoryInfo
	{
		public List<ItemInfo> items;
		public List<ItemInfo> equipments;

		/// <summary>
		/// Each lookup returns the first match found by List.Find, or null when nothing matches.
		/// The lists must be assigned before any lookup is called.
		/// </summary>
		public ItemInfo getItemCode( DataCode.Value itemCode ) { return items.Find(elem => elem.itemDataCode == itemCode); }
		public ItemInfo getItem( UInt64 itemId ) { return items.Find(elem => elem.itemId == itemId); }
		public ItemInfo getEquipment( UInt64 itemId ) { return equipments.Find(elem => elem.itemId == itemId); }
	}
	
	[Serializable]
	public class ItemBase : sne.IStreamable
	{
		public UInt64				uid;
		public UInt32				itemCode; //DataCode.Value itemCode 
		/// <summary>
		/// itemId and itemDataCode are aliases over uid and itemCode. Setting either one changes
		/// the stored field that serialize writes.
		/// </summary>
		public Int32				itemCount;		public UInt64 itemId { get { return uid; } set { uid = value; } }		public DataCode.Value	itemDataCode { get{ return (DataCode.Value)itemCode; } set { itemCode = (uint)value; } }
		/// <summary>
		/// Since itemId is unsigned, the first check only rejects 0. A record with a count of 0 or
		/// below also fails.
		/// </summary>
		public bool isValid(){ 
			if( itemId <= 0 ) return false;
			if( !DataCode.isValid(itemDataCode) ) return false;
			if( itemCount <= 0 ) return false;
			return true;
		}

		/// <summary>
		/// Reads or writes uid (8 bytes), itemCode (4) and itemCount (4) in that order, with the
		/// direction taken from stream.isInput. ItemInfo calls this before handling its own fields.
		/// </summary>
		virtual public void serialize(sne.ByteStream stream){
			if (stream.isInput ()) {
				sne.InputStream input = stream as sne.InputStream;
				uid			= input.readUInt64();
				itemCode	= input.readUInt32 ();
				itemCount 	= input.readInt32 ();
			} else {
				sne.OutputStream output = stream as sne.OutputStream;
				output.write(uid);
				output.write(itemCode);
				output.write(itemCount);
			}
		}
	}

	[Serializable]
	public class ItemInfo : ItemBase {//아이템 칼테이블 DataCode.Value itemCode
		public SByte				slot;
		public UInt16				level;
		public Byte					blessed;
		public Byte 				lockState;//0 unlock , 1 lock
		public Byte					blessed1;
		public Byte					blessed2;
		public UInt32				prefixCode1;
		public UInt32				prefixCode2;
		public UInt32				optionCode1;
		public UInt32				optionCode2;
		public UInt32				optionCode3;
		public UInt32				enchant;
		public UInt32				mythOption;			
		public Byte 				rarity;
		public Byte 				revisionPoint;
		public Int16				levelup_count;

		public ItemInfo() {}

		/// <summary>
		/// An item of itemCode and count, with no id yet; everything else stays 0.
		/// </summary>
		public ItemInfo( DataCode.Value itemCode, int itemCount ) {
			this.itemDataCode	= itemCode;
			this.itemCount		= itemCount;
		}

		/// <summary>
		/// The record of an owned item in slot; an equipment item brings its level, enchant,
		/// prefixes and options along.
		/// </summary>
		public ItemInfo( InventoryItem item, int slot ) {
			this.itemId			= item.itemId;
			this.itemDataCode	= item.itemCode;
			this.itemCount		= item.amount;
			// The int slot is narrowed to SByte, so only values from -128 to 127 survive
			// unchanged.
			this.slot			= (SByte)slot;

			EquipmentItem equipment = item as EquipmentItem;
			if( equipment == null )
				return;

			// An equipment record always carries a count of 1, replacing the item.amount copied
			// above.
			this.itemCount		= 1;
			this.level			= (UInt16)equipment.level;
			this.lockState		= equipment.lockState;
			this.enchant		= (UInt32)equipment.enchant;
			this.levelup_count	= equipment.levelup_count;
			this.rarity			= equipment.rarity;
			this.revisionPoint	= equipment.revisionPoint;
			// A prefix code and its blessed type are copied only when that prefix slot is filled;
			// an empty slot leaves both at 0.
			if( equipment.prefixSlot.isPrefixSlotIsFilled(0) ) {
				this.prefixCode1	= equipment.prefixSlot.prefix[0].prefixCode;
				this.blessed1		= equipment.prefixSlot.prefix[0].blessedType;
			}
			if( equipment.prefixSlot.isPrefixSlotIsFilled(1) ) {
				this.prefixCode2	= equipment.prefixSlot.prefix[1].prefixCode;
				this.blessed2		= equipment.prefixSlot.prefix[1].blessedType;
			}
			// The first three options fill optionCode1 to optionCode3, and the fourth becomes
			// mythOption.
			this.optionCode1	= (UInt32)equipment.options[0];
			this.optionCode2	= (UInt32)equipment.options[1];
			this.optionCode3	= (UInt32)equipment.options[2];
			this.mythOption		= (UInt32)equipment.options[3];
		}

		/// <summary>
		/// A stored rarity of 0 counts as unset, so the grade is computed by
		/// ContentHelper.Item.getItemGrade. Any other value is returned as is.
		/// </summary>
		public byte getRarity()	{
			if (rarity == 0) {
				return (byte)ContentHelper.Item.getItemGrade (this);
			} else {
				return rarity;
			}
		}
		
		public EquipSlot.Value		equipSlot			{ get { return (EquipSlot.Value)slot; } }
		public DataCode.Value		optionDataCode1		{ get { return (DataCode.Value)optionCode1; } }
		public DataCode.Value		optionDataCode2		{ get { return (DataCode.Value)optionCode2; } }
		public DataCode.Value		optionDataCode3		{ get { return (DataCode.Value)optionCode3; } }
		public DataCode.Value		optionDataCode4		{ get { return (DataCode.Value)mythOption; } }
		/// <summary>
		/// Orders by slot ascending with nulls first: two nulls are equal, and a null sorts before
		/// any item. For example, slots 2 and -1 give 1, putting -1 first. The signature fits a
		/// Comparison for List.Sort.
		/// </summary>
		static public int compareSlot( ItemInfo lhs, ItemInfo rhs ) {
			if( lhs == null) return (rhs == null) ? 0 : -1;
			if( rhs == null) return 1;
			if( lhs.slot > rhs.slot) return 1; 
			if( lhs.slot < rhs.slot) return - 1; 
			return 0; 
		}

		/// <summary>
		/// After the base fields, the wire order is slot, level, blessed1, blessed2, the two prefix
		/// codes, the three option codes, enchant, levelup_count, mythOption and rarity. blessed,
		/// lockState and revisionPoint are not on the stream, so reading leaves them as they were.
		/// </summary>
		override public void serialize(sne.ByteStream stream){
			base.serialize(stream);
			if (stream.isInput ()) {
				sne.InputStream input = stream as sne.InputStream;
				slot			= input.readSByte ();
				level			= input.readUInt16 ();
				blessed1		= input.readByte ();
				blessed2		= input.readByte ();
				prefixCode1		= input.readUInt32();
				prefixCode2		= input.readUInt32();
				optionCode1		= input.readUInt32();
				optionCode2		= input.readUInt32();
				optionCode3		= input.readUInt32();
				enchant			= input.readUInt32();
				levelup_count	= input.readInt16 ();
				mythOption		= input.readUInt32();
				this.rarity		= input.readByte();
			} else {
				sne.OutputStream output = stream as sne.OutputStream;
				output.write(slot);
				output.write(level);
				output.write(blessed1);
				output.write(blessed2);
				output.write(prefixCode1);
				output.write(prefixCode2);
				output.write(optionCode1);
				output.write(optionCode2);
				output.write(optionCode3);
				output.write(enchant);
				output.write(levelup_count);
				output.write(mythOption);
				output.write(rarity);
			}
		}
	}

	[Serializable]
	public class ItemInfoEx : ItemInfo {
		public int supporterId;
	}
}
