/*
 * Gives callers one lazily created IGLink, backed by GLinkAndroid, and runs
 * ModuleInitializer.Loader.Initialize from both the static and the instance constructor.
 */
using System.Runtime.CompilerServices;

public class GLink
{
	private static IGLink glink;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public GLink()
	{
		ModuleInitializer.Loader.Initialize();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static IGLink sharedInstance()
	{
		// The first call creates the instance, and every later call returns that same object.
		if (glink == null)
		{
			glink = new GLinkAndroid();
		}
		return glink;
	}

	internal static bool AlwaysTrue()
	{
		bool result = true;
		return result;
	}

	internal static bool AlwaysFalse()
	{
		return false;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	static GLink()
	{
		ModuleInitializer.Loader.Initialize();
	}
}
