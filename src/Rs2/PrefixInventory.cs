/*
 * Keeps the list of prefix scrolls and a separate list of ids flagged as new. A full list replaces
 * the contents and clears the dirty flag, while single adds and removals set it. Added scrolls
 * also queue their id as new. updateNewItems copies queued ids onto matching scrolls' isNew flags.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

namespace Rs2 {
	public class PrefixInventory 
	{
		List< PrefixData > _scrollList = new List< PrefixData >();
		/// <summary>
		/// May hold duplicates; ids stay until removeNewItemKeys clears them.
		/// </summary>
		List< ulong > _newItemKeys = new List<ulong>();
		public bool isDirty { get; private set; }
		
		/// <summary>
		/// A null list changes nothing; otherwise entries failing isValid or with a grade index
		/// above Boundary are dropped.
		/// </summary>
		public void GetPrefixScrollList( List< Protocol.PrefixScroll > list )
		{
			if( list != null )
			{
				_scrollList.Clear();
				for( int i = 0, scrollMax = list.Count; i < scrollMax; ++i )
				{
					if( list[ i ].isValid() == false )
						continue;
					
					if( PrefixCode.getIndex(list[ i ].prefixCode) > (int)PrefixData.Grade.Boundary ){
						continue;
					}
					_scrollList.Add( createPrefixData( list[ i ] ) );
				}
				
				isDirty = false;
			}
		}
		
		private PrefixData createPrefixData( Protocol.PrefixScroll scroll )
		{
			return new PrefixData( scroll.prefixCode, scroll.prefixId, scroll.blessed );
		}
		
		/// <summary>
		/// The id is unsigned, so this only rejects zero.
		/// </summary>
		public void addNewId( ulong itemId )
		{
			if( itemId <= 0 )
				return;
			
			_newItemKeys.Add( itemId );
		}
		
		/// <summary>
		/// Sets isNew on the first scroll matching each queued id and never resets flags already
		/// set.
		/// </summary>
		public void updateNewItems()
		{
			for( int i = 0; i < _newItemKeys.Count; ++i )
			{
				for( int j = 0, dataMax = _scrollList.Count; j < dataMax; ++j )
				{
					if( _scrollList[ j ].itemId == _newItemKeys[ i ] )
					{
						_scrollList[ j ].isNew = true;
						break;
					}
				}
			}
		}
		
		public bool isNewItemKey( ulong id )
		{
			for( int i = 0, max = _newItemKeys.Count; i < max; ++i )
			{
				if( _newItemKeys[i] == id )
					return true;
			}
			return false;
		}
		
		public void removeNewItemKeys()
		{
			_newItemKeys.Clear();
		}
		
		public void dirty()
		{
			isDirty = true;
		}
		public void addScroll( Protocol.PrefixScroll scroll )
		{
			if( scroll == null )
				return;
			
			PrefixData prefixData = createPrefixData( scroll );
			_scrollList.Add( prefixData );
			addNewId( prefixData.itemId );
			dirty();
		}
		
		public void addScroll( PrefixData data )
		{
			if( data == null )
				return;
			
			_scrollList.Add( data );
			addNewId( data.itemId );
			dirty();
		}
		
		public void removeScroll( PrefixData data )
		{
			if( _scrollList.Contains( data ) )
			{
				_scrollList.Remove( data );
				dirty();
			}
		}
		
		/// <summary>
		/// Removes only the first scroll with this id, whereas removeScrolls drops every match.
		/// </summary>
		public void removeScroll( ulong itemId )
		{
			int index = -1;
			for( int i = 0, max = _scrollList.Count; i < max; ++i )
			{
				if( _scrollList[ i ].itemId == itemId )
				{
					index = i;
					break;
				}
			}
			
			if( index != -1 )
			{
				_scrollList.RemoveAt( index );
				dirty();
			}
		}
		
		/// <summary>
		/// A null or empty id list leaves the inventory and dirty flag untouched.
		/// </summary>
		public void removeScrolls( List< ulong > itemIdList )
		{
			if( itemIdList != null && itemIdList.Count > 0 )
			{
				List< PrefixData > newList = new List< PrefixData >();
				for( int i = 0, max = _scrollList.Count; i < max; ++i )
				{
					if( itemIdList.Contains( _scrollList[ i ].itemId ) == false )
					{
						newList.Add( _scrollList[ i ] );
					}
				}
				
				_scrollList.Clear();
				_scrollList = newList;
				dirty();
			}
		}
		
		public PrefixData[] getScrollsData()
		{
			return _scrollList.ToArray();
		}
	
		public int getScrollCount()
		{
			return _scrollList.Count;
		}
		
		/// <summary>
		/// Base slots plus expansions times slots each; with a base of 50 and two expansions of 5,
		/// capacity is 60.
		/// </summary>
		public int getPossiblePrefixAmount()
		{
			return ( int )(PropertyTable.inventoryEquipMaxCount + Account.instance.prefixExpansionItemCount * PropertyTable.equipExpandAmount);
		}
		
		/// <summary>
		/// Also reports full when the count already exceeds capacity.
		/// </summary>
		public bool isFull()
		{
			int getCount = getScrollCount();
			int maxCount = getPossiblePrefixAmount();
			if( getCount >= maxCount )
			{
				return true;
			}
			return false;
		}
	}
	
}
