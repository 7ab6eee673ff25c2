/*
 * Holds the app's bundle identifier and version string, both set once by the static constructor.
 */
using System.Runtime.CompilerServices;

public class CurrentBundleVersion
{
	public static readonly string bundleIdentifier;
	public static string version;
	
	 [MethodImpl(MethodImplOptions.NoInlining)] static CurrentBundleVersion()
	{
		bundleIdentifier = "com.pelvedex.redstone2.kr.gl";
		version = "2.2.853";
	}
}
