/*
 * Contract that exposes a read-only closed flag and a HandleEvents call.
 */
namespace BestHTTP
{
	public interface IProtocol
	{
		bool IsClosed { get; }

		void HandleEvents();
	}
}
