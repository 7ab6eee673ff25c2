/*
 * Keeps the daily dungeon's start day and today in server-local time, and works out which element
 * the current server day maps to.
 */
namespace Rs2 {

	public class DailyDungeonData {

		public System.DateTime start_day;
		public System.DateTime today;
		public byte type;

		public void setData( Protocol.DailyDungeonInitData data ) {

			this.start_day = TimeManager.toServerLocalTime( data.start_day );
			this.today = TimeManager.toServerLocalTime( data.today );
			this.type = data.type; 
		}

		public ElementType elementType {
			get {

				double value = TimeManager.dateDiffWithServerTime( this.today , TimeManager.serverTime );

				if( value == 0 )
					return ( ElementType )type;

				// When today is not the server's current day, the element comes from the whole-day
				// distance to start_day. For example, 10 days gives 10/7 + 10%7 = 1 + 3, which is
				// element 4.
				value = TimeManager.dateDiffWithServerTime( this.start_day , TimeManager.serverTime );

				if( 0 > value )
					value *= -1;

				var startDayIndex 	= ( int )value / 7;
				var todayIndex 		= ( int )value % 7;
	
				return ( ElementType )( ( startDayIndex + todayIndex ) % 7 );
			}
		} 
	}
}
