/*
 * Internal contract with a settable CanOptimize flag and an Optimize call.
 */
namespace CinemaDirector
{
	internal interface IOptimizable
	{
		bool CanOptimize { get; set; }

		void Optimize();
	}
}
