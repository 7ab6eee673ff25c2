/*
 * Holds one reward entry: an item id, a data code and a count.
 */
namespace Rs2 {
	public class ItemData
	{
		public ulong itemId;
		public DataCode.Value code;
		public int count;
	}
}
