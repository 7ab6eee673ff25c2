using System;

namespace Rs2.Protocol
{
	/// <summary>
	/// Whether the account has answered a survey.
	/// </summary>
	[Serializable]
	public class EnqueteResult
	{
		public bool result;
	}
}
