// Stand-in for the module initializer that a build tool put into the GLink plug-in's assembly
// (src/GLink.cs calls ModuleInitializer.Loader.Initialize()); there is nothing to load here.
public static class ModuleInitializer
{
	public static class Loader
	{
		public static void Initialize()
		{
		}
	}
}
