/*
 * Chat result codes stored as int; unknown is the 0 default and ok is 200.
 */
using Rs2.Protocol;

namespace Rs2.Protocol
{
	public enum ChatCode : int
	{
		unknown			= 0,
		ok				= 200,
		fatalError		= 500,
		sessionNotFound	= 1003,
		accountNotFound	= 1004,
		invalidChannel	= 3002,
		sameChannel		= 3003,
		fullChannel		= 3006,
        chatServerDown  = 3011,
	}
}
