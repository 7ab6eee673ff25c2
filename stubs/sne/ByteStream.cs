// Stand-in for sne's ByteStream and IStreamable: the common base of InputStream and OutputStream, and the
// interface of objects that read and write themselves with one serialize method for both directions.
// Byte layout of the streams: little-endian; bool = 1 byte; string = int32 byte count (-1 = null) + UTF-8;
// a list = int32 count + its elements.
namespace sne
{
	public abstract class ByteStream
	{
		/// <summary>
		/// True for an InputStream (serialize reads), false for an OutputStream (serialize writes).
		/// </summary>
		public abstract bool isInput();
	}

	public interface IStreamable
	{
		void serialize(ByteStream stream);
	}
}
