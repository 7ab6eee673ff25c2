/// <summary>
/// Four statuses numbered 0 to 3; NotDetermine, at zero, is the default.
/// </summary>
public enum SK_CloudServiceAuthorizationStatus
{
	NotDetermine = 0,
	Denied = 1,
	Restricted = 2,
	Authorized = 3
}
