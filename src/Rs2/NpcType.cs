/*
 * NPC kind codes numbered 0–6; isValid accepts Monster through Pet, and rejects Invalid and
 * Boundary.
 */
namespace Rs2
{
	public static class NpcType
	{
		public enum Value : byte
		{
			Invalid = 0,
			Monster,
			Supporter,
			Assistant,
			Drone,
			Pet,

			Boundary,
		}

		public static bool isValid(NpcType.Value value)
		{
			return Value.Invalid < value && value < Value.Boundary;
		}
	}
}
