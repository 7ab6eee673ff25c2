// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredCheatingDetector: with plain obscured values
// there is nothing to tamper with, so detection starts and never reports a cheat.
using System;

namespace CodeStage.AntiCheat.Detectors
{
	public class ObscuredCheatingDetector
	{
		private static Action detectionCallback;

		public static void StartDetection(Action callback)
		{
			detectionCallback = callback;
		}
	}
}
