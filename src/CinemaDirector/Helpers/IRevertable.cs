/*
 * Internal contract that holds editor and runtime revert modes and returns cached RevertInfo
 * state.
 */
namespace CinemaDirector.Helpers
{
	internal interface IRevertable
	{
		RevertMode EditorRevertMode { get; set; }

		RevertMode RuntimeRevertMode { get; set; }

		RevertInfo[] CacheState();
	}
}
