/*
 * Thin wrappers over Unity's handheld movie playback and screen sleep timeout.
 */
using UnityEngine;

namespace Rs2
{
	public class Mobile
	{
		public static void playFullscreenMovie(string filename, bool isCancellable, bool forceAspectFill)
		{
			FullScreenMovieControlMode movieControl = FullScreenMovieControlMode.Hidden;
			if (isCancellable)
			{
				movieControl = FullScreenMovieControlMode.Minimal;
			}
			FullScreenMovieScalingMode movieScaling = FullScreenMovieScalingMode.AspectFill;
			// Uses fit instead of fill only when the game forces a camera ratio and the caller did
			// not insist on fill.
			if (!forceAspectFill && MonoSingleton<GameManager>.instance.needForceCameraRatio)
			{
				movieScaling = FullScreenMovieScalingMode.AspectFit;
			}
			Handheld.PlayFullScreenMovie(filename, Color.black, movieControl, movieScaling);
		}

		public static void setScreenDimming(bool on)
		{
			// -2 follows the system's sleep setting, while -1 keeps the screen always on.
			Screen.sleepTimeout = ((!on) ? (-1) : (-2));
		}

		public static void setScreenDimmingBySettings()
		{
			Rs2.Mobile.setScreenDimming(Settings.shouldDimScreen());
		}
	}
}
