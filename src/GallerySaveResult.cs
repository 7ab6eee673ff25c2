/*
 * Extends AN_Result with an image path exposed through a getter-only property.
 */
using System.Runtime.CompilerServices;

public class GallerySaveResult : AN_Result
{
	private string _imagePath;

	public string imagePath
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return _imagePath;
		}
	}
}
