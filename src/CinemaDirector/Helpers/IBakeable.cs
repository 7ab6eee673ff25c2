/*
 * Internal contract with one parameterless Bake call.
 */
namespace CinemaDirector.Helpers
{
	internal interface IBakeable
	{
		void Bake();
	}
}
