/*
 * Describes one prefix scroll and turns its grade into display text and fixed numbers. The grade
 * is PrefixCode.getIndex of the scroll's code, cast to Grade. Each cost and experience property
 * switches on that value and returns 0 for any grade without a case. Buff text comes from the
 * prefix and buff data tables.
 */
using UnityEngine;
using System;

namespace Rs2 {
	public class PrefixData 
	{
		/// <summary>
		/// Values follow declaration order, Invalid 0 through Boundary 5, so an index of 3 casts to
		/// Artifact.
		/// </summary>
		public enum Grade
		{
			Invalid = 0,
			Normal,
			Masterpiece,
			Artifact,
			Legend,
			Boundary
		}
		
		public DataCode.Value prefixCode;
		public byte level;
		public uint exp;
		public ulong itemId;
		public bool isNew;
		public bool isEquipped;
		public byte blessedType;

		public PrefixData( DataCode.Value prefixCode, ulong itemId, byte blessedType )
		{
			this.prefixCode = prefixCode;
			this.itemId = itemId;
			this.blessedType = blessedType;
		}
		
		/// <summary>
		/// Not range-checked, so an index above 5 casts to an unnamed Grade value.
		/// </summary>
		public int grade
		{
			get {return PrefixCode.getIndex(prefixCode);}
		}
		
		/// <summary>
		/// Invalid maps to the total label rather than a grade name; Boundary or any unnamed value
		/// yields the literal invalid.
		/// </summary>
		public static String getText(PrefixData.Grade v)
		{
			string result = string.Empty;
			switch( v )
			{
			case Grade.Invalid: result =  L10n.getText("txt_ui_total"); break;
			case Grade.Normal: result = L10n.getText("txt_itemgrade_normal"); break;
			case Grade.Masterpiece: result = L10n.getText("txt_itemgrade_masterpiece"); break;
			case Grade.Artifact: result = L10n.getText("txt_itemgrade_artifact"); break;
			case Grade.Legend: result = L10n.getText("txt_itemgrade_legend"); break;
			default: result =  "invalid";  break;
			}
			return result;
		}
		
		public Grade prefixGrade
		{
			get{return (Grade)grade;}
		}
		
		/// <summary>
		/// Masterpiece gives 20 here; the price and enchant tables below use the same switch at 10
		/// and 100 times this amount.
		/// </summary>
		public int getPrefixExp
		{
			get
			{
				switch( prefixGrade )
				{
				case Grade.Normal:		return 10; 
				case Grade.Masterpiece: return 20;
				case Grade.Artifact:    return 50;
				case Grade.Legend:      return 100;
				default: 				return 0;
				}
			}
		}
		
		public int getPrefixPrice
		{
			get
			{
				switch( prefixGrade )
				{
				case Grade.Normal:		return 100; 
				case Grade.Masterpiece: return 200;
				case Grade.Artifact:    return 500;
				case Grade.Legend:      return 1000;
				default: 				return 0;
				}
			}
		}
		
		public int getPrefixEnchantCost
		{
			get
			{
				switch( prefixGrade )
				{
				case Grade.Normal:		return 1000; 
				case Grade.Masterpiece: return 2000;
				case Grade.Artifact:    return 5000;
				case Grade.Legend:      return 10000;
				default: 				return 0;
				}
			}
		}
		
		/// <summary>
		/// Has no Legend case, so Legend returns 0 like Invalid and Boundary.
		/// </summary>
		public int getPromoteCost
		{
			get
			{
				switch( prefixGrade )
				{
				case Grade.Normal:		return 10000; 
				case Grade.Masterpiece: return 30000;
				case Grade.Artifact:    return 100000;
				default: 				return 0;
				}
			}
		}
		
		/// <summary>
		/// Uses the code passed in, not this scroll's prefixCode; an empty buff_code yields an
		/// empty string, otherwise the buff found by that label is rendered.
		/// </summary>
		public string getBuffdesc( DataCode.Value code )
		{
			string result = string.Empty;
			var itemData = BaseDataTable< PrefixTable, PrefixTemplate, DataCode.Value >.instance.getTemplate( code );
			if(string.IsNullOrEmpty(itemData.entry.buff_code))
				return result;
			var  buffData = BaseDataTable< BuffTable, BuffTemplate, DataCode.Value >.instance.getTemplateByLabel( itemData.entry.buff_code );
			result += L10n.parseDescText( (DataCode.Value)buffData.entry.code, 0, Colors.normalColor);
			return result;
		}
		
		/// <summary>
		/// Same flow as getBuffdesc, reading buff_code_ex.
		/// </summary>
		public string getBlessedBuffDesc( DataCode.Value code )
		{
			string result = string.Empty;
			var itemData = BaseDataTable< PrefixTable, PrefixTemplate, DataCode.Value >.instance.getTemplate( code );
			if(string.IsNullOrEmpty(itemData.entry.buff_code_ex))
				return result;
			var  buffData = BaseDataTable< BuffTable, BuffTemplate, DataCode.Value >.instance.getTemplateByLabel( itemData.entry.buff_code_ex );
			result += L10n.parseDescText( (DataCode.Value)buffData.entry.code, 0, Colors.normalColor);
			return result;
		}
		
		/// <summary>
		/// Casts to ItemGrade.Value rather than Grade, so the text picked depends on that enum's
		/// numbering.
		/// </summary>
		public string getPrefixGradeName()
		{
			string gradeName = string.Empty;
			switch( (ItemGrade.Value)grade )
			{
			case ItemGrade.Value.Normal:		gradeName = L10n.getText("txt_prefix_normal"); break;
			case ItemGrade.Value.Masterpiece: 	gradeName = L10n.getText("txt_prefix_masterpiece"); break;
			case ItemGrade.Value.Artifact:   	gradeName = L10n.getText("txt_prefix_artifact"); break;
			case ItemGrade.Value.Legend:      	gradeName = L10n.getText("txt_prefix_legend"); break;
			default: 							gradeName = string.Empty; break;
			}
			return gradeName;
		}
		
		/// <summary>
		/// Returns the localized name in its grade color; the level field plays no part.
		/// </summary>
		public string getNameWithLevel()
		{
			return Colors.makeColorNGUIText( L10n.getDataCodeName(prefixCode), PrefixCode.getGradeColor(prefixCode));
		}
		
		
	}
}
