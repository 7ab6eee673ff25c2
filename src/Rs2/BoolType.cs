namespace Rs2
{
	/// <summary>
	/// A flag as the data rows keep it, e.g. skill hit_invincible: 0 false, 1 true.
	/// </summary>
	public static class BoolType
	{
		public enum Type
		{
			False = 0,
			True = 1
		}
	}
}
