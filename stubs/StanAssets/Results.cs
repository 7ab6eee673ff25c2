// Stand-in for the base result and data types of Stan's Assets plug-ins (Android Native, iOS
// Native, Amazon Mobile, Ultimate Mobile) that the result classes in src/ build on: plain holders.
public class AN_Result
{
	protected bool _IsSucceeded = true;
}

public class AMN_Result
{
	protected bool _IsSucceeded = true;

	public AMN_Result()
	{
	}

	public AMN_Result(bool isSucceeded)
	{
		_IsSucceeded = isSucceeded;
	}
}

public class ISN_Result
{
	protected bool _IsSucceeded = true;

	public ISN_Result()
	{
	}

	public ISN_Result(bool isSucceeded)
	{
		_IsSucceeded = isSucceeded;
	}

	/// <summary>
	/// A result made from the native side's error text is a failure.
	/// </summary>
	public ISN_Result(string errorData)
	{
		_IsSucceeded = false;
	}
}

public class UM_Result
{
	protected bool _IsSucceeded = true;
}

public class GooglePlayResult
{
}

public class GooglePlayConnectionResult
{
	public GP_ConnectionResultCode code;
}

/// <summary>
/// Google Play services connection results (the numbers of Google's ConnectionResult).
/// </summary>
public enum GP_ConnectionResultCode
{
	SUCCESS = 0,
	SERVICE_MISSING = 1,
	SIGN_IN_REQUIRED = 4,
	NETWORK_ERROR = 7,
	INTERNAL_ERROR = 8,
	CANCELED = 13
}

public enum GPAchievementType
{
	TYPE_STANDARD = 0,
	TYPE_INCREMENTAL = 1
}

public enum GPAchievementState
{
	STATE_UNLOCKED = 0,
	STATE_REVEALED = 1,
	STATE_HIDDEN = 2
}

public enum AN_PermissionState
{
	PERMISSION_GRANTED = 0,
	PERMISSION_DENIED = -1
}

public enum AN_ManifestPermission
{
	UNDEFINED = 0
}

public enum GK_PhotoSize
{
	GKPhotoSizeSmall = 0,
	GKPhotoSizeNormal = 1
}

public class GooglePlayerTemplate
{
	public string playerId;
}

public class GK_Player
{
}

public class GK_Leaderboard
{
}

public class GK_SavedGame
{
}

public class GC_Player
{
}

public class GC_Leaderboard
{
}

public class GC_Achievement
{
}

public class UM_Score
{
	public long LongScore;
}

public class UM_Leaderboard
{
	public string id;
	public string IOSId;
	public string AndroidId;
}
