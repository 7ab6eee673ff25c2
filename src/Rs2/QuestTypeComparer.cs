/*
 * Gives hashed collections value equality and hashing for QuestType keys, using the type's own ==
 * operator and GetHashCode.
 */
namespace Rs2
{
	public class QuestTypeComparer : System.Collections.Generic.IEqualityComparer<QuestType>
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public virtual bool Equals(QuestType x, QuestType y) => x == y;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public virtual int GetHashCode(QuestType obj) => obj.GetHashCode();
	}
}
