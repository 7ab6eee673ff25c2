/*
 * Builds and reads Selection data codes. A code is the Selection type's minimum code plus the
 * group shifted left 8 bits plus the index. getGroup masks bits 8–23 and shifts them back,
 * returning 0 for any code whose type is not Selection.
 */
namespace Rs2
{
	public static class SelectionCode
	{
		//---------------------------------------------------------------------------------------------
		#region Methods

		/**
		 * @brief 올바른 코드인지 여부를 반환한다.
		 * @param value 선택지표
		 * @return 올바른 코드이면, true를 그렇지 않으면, false를 반환합니다. 
		 */

		public static bool isValid( DataCode.Value value )
		{
			return CodeType.Value.Selection == DataCode.getCodeType( value );
		}

		public static int getGroup( DataCode.Value value )
		{
			if ( !isValid( value ) ) {
				return 0;
			}

			return ( ( int )value & 0xFFFF00 ) >> 8;
		}


		/// <summary>
		/// Example: group 3 and index 5 add 0x305 to the minimum code; an index of 256 or more
		/// carries into the group bits.
		/// </summary>
		public static DataCode.Value makeSelectionCode( int group, int index )
		{
			var type		= CodeType.Value.Selection;
			var minDataCode	= ( ( int )DataCode.getMinDataCode( type ) );
			return ( DataCode.Value )( minDataCode + ( group << 8 ) + index );
		}


		#endregion	
		//---------------------------------------------------------------------------------------------
	}
}
