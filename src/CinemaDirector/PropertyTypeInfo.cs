/*
 * Ten value kinds 0 to 9; Color at zero, not None, is the default.
 */
namespace CinemaDirector
{
	public enum PropertyTypeInfo
	{
		Color = 0,
		Double = 1,
		Float = 2,
		Int = 3,
		Long = 4,
		None = 5,
		Quaternion = 6,
		Vector2 = 7,
		Vector3 = 8,
		Vector4 = 9
	}
}
