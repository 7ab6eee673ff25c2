using UnityEngine;

namespace Rs2
{
	/// <summary>
	/// Writes the game's play records (see MessageModel) to the log.
	/// </summary>
	public static class Log
	{
		public static void logMessage(string message)
		{
			Debug.Log(message);
		}
	}
}
