/*
 * Weather kinds Clean, Rain and Snow; Clean is the 0 default.
 */
namespace Rs2
{
	public enum WeatherType
	{
		Clean,
		Rain,
		Snow
	}
}
