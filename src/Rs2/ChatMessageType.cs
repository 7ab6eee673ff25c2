/*
 * Six message kinds numbered 0 to 5; Channel, at zero, is the default.
 */
namespace Rs2
{
	public enum ChatMessageType
	{
		Channel = 0,
		SystemMessage = 1,
		Guild = 2,
		Party = 3,
		Whisper = 4,
		DaySeparator = 5
	}
}
