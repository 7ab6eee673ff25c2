/*
 * Supplies equality via the == operator and hashing via each value's own GetHashCode for
 * SceneSubType keys.
 */
namespace Rs2
{
	public class SceneSubTypeComparer : System.Collections.Generic.IEqualityComparer<SceneSubType>
	{
		public SceneSubTypeComparer()
		{
		}

		public virtual bool Equals(SceneSubType x, SceneSubType y)
		{
			return x == y;
		}

		public virtual int GetHashCode(SceneSubType obj)
		{
			return obj.GetHashCode();
		}
	}
}
