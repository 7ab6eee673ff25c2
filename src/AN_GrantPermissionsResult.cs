/*
 * Extends AN_Result with a map from each requested manifest permission to its permission state,
 * exposed through a getter-only property.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class AN_GrantPermissionsResult : AN_Result
{
	private Dictionary<AN_ManifestPermission, AN_PermissionState> _RequestedPermissionsState;

	public Dictionary<AN_ManifestPermission, AN_PermissionState> RequestedPermissionsState
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return _RequestedPermissionsState;
		}
	}
}
