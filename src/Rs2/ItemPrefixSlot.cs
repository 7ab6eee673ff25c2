/*
 * Keeps a fixed array of two prefix slots, indexed 0 or 1; a slot counts as filled only when it
 * holds a prefix whose code is nonzero.
 */
namespace Rs2 {
	public class ItemPrefixSlot
	{
		public const int MaxPrefixCount = 2;
		public Prefix[] prefix = new Prefix[MaxPrefixCount];
	
		public bool isPrefixSlotIsFilled (int slot)
		{
			if(prefix[slot] != null && prefix[slot].prefixCode != 0) return true;
			return false;
		}
		
		public void attachPrefix (int slot, Prefix p)
		{
			prefix[slot] = p;
		}
		
		public void detachPrefix (int slot)
		{
			prefix[slot] = null;
		}
	
		public void promotePrefix (int slot, uint prefixCode)
		{
			prefix[slot].prefixCode = prefixCode;
		}
	}
}
