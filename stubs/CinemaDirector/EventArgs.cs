// Stand-in for Cinema Director's event arguments and RevertInfo (what a cutscene reports to its
// handlers, and a saved state to restore); their delegates and enums are in src/CinemaDirector.
using System;

namespace CinemaDirector
{
	public class CutsceneEventArgs : EventArgs
	{
	}

	public class ShotEventArgs : EventArgs
	{
	}

	public class RevertInfo
	{
	}
}
