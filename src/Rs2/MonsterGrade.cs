/*
 * Monster grade codes; isValid accepts only Normal, Elite and Boss, and rejects Invalid and
 * Boundary.
 */
namespace Rs2
{
	public static class MonsterGrade
	{
		public enum Value : byte
		{
			Invalid = 0,
			Normal = 1,
			Elite = 2,
			Boss = 3,

			Boundary = 4,
		}

		public static bool isValid(MonsterGrade.Value value)
		{
			return Value.Invalid < value && value < Value.Boundary;
		}
	}
}
