/*
 * Fixed file names, extensions and root folders that the updater classes share for building paths.
 */
using UnityEngine;

namespace Lanroto
{
	public class AssetUpdaterConst
	{
		public static readonly string versionFilename = "version.txt";
		public static readonly string suffix = ".bytes";
		public static readonly string suffixZip = ".zip";
		public static readonly string bundlesRelativePath = "AssetBundles";
		public static readonly string bundlePoolRelativePath = "AssetBundlePool";
		/// <summary>
		/// Read from Application once, when the class is first used; other code appends the config
		/// and bundle names to these paths with '/'.
		/// </summary>
		public static readonly string resourcesPath = Application.dataPath + "/Resources";
		public static readonly string defaultConfigFilename = "AssetUpdaterConfig";
		public static readonly string configExt = ".json";
		public static readonly string cacheDirectory = Application.persistentDataPath;
	}
}
