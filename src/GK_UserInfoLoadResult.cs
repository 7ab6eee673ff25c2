/*
 * Result carrying a player id string and a GK_Player, each exposed through a read-only property.
 */
using System.Runtime.CompilerServices;

public class GK_UserInfoLoadResult : ISN_Result {

	private string _playerId;
	private GK_Player _tpl;



	public string playerId {
		[MethodImpl(MethodImplOptions.NoInlining)]
		get { return _playerId; }
	}


	public GK_Player playerTemplate {
		[MethodImpl(MethodImplOptions.NoInlining)]
		get { return _tpl; }
	}
}
