/*
 * Lets an invitation popup ask whether a given account id may be invited.
 */
using UnityEngine;

namespace Rs2
{
	public interface IMultiPlayRaidInvitationPopupCallback
	{
		bool canInvite(ulong accountId);
	}
}
