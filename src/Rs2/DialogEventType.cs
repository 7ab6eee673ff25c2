/*
 * Six dialog events numbered 0 to 5; StageBegin, at zero, is the default.
 */
namespace Rs2
{
	public enum DialogEventType
	{
		StageBegin = 0,
		StageEnd = 1,
		Trigger = 2,
		GetHiddenStage = 3,
		CutScene = 4,
		Tutorial = 5
	}
}
