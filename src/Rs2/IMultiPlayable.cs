/*
 * Multiplayer hooks: loopback switch, AI replacement with an authority flag, host migration, and
 * an AI-control query.
 */
using UnityEngine;

namespace Rs2
{
	public interface IMultiPlayable
	{
		void setLoopback(bool on);

		void aiReplaced(bool hasAuthority);

		void hostMigrated();

		bool isAiControlled();
	}
}
