namespace Rs2
{
	/// <summary>
	/// Builds the play records that Log writes.
	/// </summary>
	public static class MessageModel
	{
		/// <summary>
		/// The record of a retired play: the content type code and the balls count the server
		/// changed, e.g. "retire PL5T002 changedBalls 3".
		/// </summary>
		public static string RecordRetire(string contentType, int changedBalls)
		{
			return string.Format("retire {0} changedBalls {1}", contentType, changedBalls);
		}
	}
}
