/*
 * Gives dictionaries and sets equality and hashing for StageType.Value keys by comparing the
 * values and using the enum's own hash code; both methods are virtual, so a subclass can override
 * them.
 */
namespace Rs2
{
	public class StageTypeComparer : System.Collections.Generic.IEqualityComparer<StageType.Value>
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public virtual bool Equals(StageType.Value x, StageType.Value y) => x == y;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public virtual int GetHashCode(StageType.Value obj) => obj.GetHashCode();
	}
}
