/*
 * Serializable int codes for the kind of a post message; Invalid is the 0 default.
 */
using System;

namespace Rs2.Protocol
{
	[Serializable]
	public enum PostMessageType : int
	{
		Invalid,
		CustomMessage,
		DefinedMessage,
		PackageMessage
	}
}
