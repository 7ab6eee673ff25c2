/*
 * Envelope for each match-server text message: a type that selects the handler, and a value
 * holding the payload as JSON text.
 */
using Rs2.Protocol;
using System;
using System.Runtime.CompilerServices;

namespace Rs2
{
	public partial class MatchingManager : MonoSingleton<MatchingManager>
	{
		[Serializable]
		public class WebsocketMessage
		{
			public string type;

			public string value;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public WebsocketMessage()
			{
			}
		}
	}
}
