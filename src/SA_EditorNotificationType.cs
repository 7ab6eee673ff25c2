/// <summary>
/// Four notification kinds numbered 0 to 3; Message, at zero, is the default.
/// </summary>
public enum SA_EditorNotificationType
{
	Message = 0,
	Achievement = 1,
	Leaderboards = 2,
	Error = 3
}
