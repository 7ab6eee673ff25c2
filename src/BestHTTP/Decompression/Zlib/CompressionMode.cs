/*
 * Chooses between compressing and decompressing; Compress, at zero, is the default value.
 */
namespace BestHTTP.Decompression.Zlib
{
	public enum CompressionMode
	{
		Compress = 0,
		Decompress = 1
	}
}
