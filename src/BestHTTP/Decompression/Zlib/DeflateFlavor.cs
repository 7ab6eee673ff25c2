/*
 * Internal choice among Store, Fast and Slow, numbered 0 to 2.
 */
namespace BestHTTP.Decompression.Zlib
{
	internal enum DeflateFlavor
	{
		Store = 0,
		Fast = 1,
		Slow = 2
	}
}
