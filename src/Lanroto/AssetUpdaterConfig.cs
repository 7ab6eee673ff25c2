/*
 * Holds the updater's settings, which JsonUtility reads from a TextAsset under Resources, and
 * builds the paths that come from them. When no config name is set, the default name is used.
 * Setting a new name clears the cached instance, so the next read of instance creates a fresh,
 * empty object.
 */
using UnityEngine;

namespace Lanroto
{
	[System.Serializable]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class AssetUpdaterConfig
	{
		private static AssetUpdaterConfig _instance;
		public string bundleRelativePath;
		public string versionFileName;
		public TargetPlatform platform;
		public string password;
		public bool compressVersionFile;
		public bool compressBundleFile;
		public bool isPackageVersion;
		public string lastBuildTime;
		public string excludeFolderNames;

		public static string configFilename { get; set; }

		public System.DateTime lastBuildTimeAsDateTime
		{
			get
			{
				try
				{
					// A null value becomes an empty string, which Parse rejects, so an unset time
					// gives MinValue.
					return System.DateTime.Parse(lastBuildTime ?? string.Empty);
				}
				catch (System.FormatException)
				{
					return System.DateTime.MinValue;
				}
			}
		}

		public static AssetUpdaterConfig instance
		{
			get { 
				// Created empty on first access; nothing here fills it from the resource file.
				if (_instance == null)
				{
					_instance = new AssetUpdaterConfig();
				}
				return _instance;
			}
		}

		public static void setConfigFilename(string filename)
		{
			configFilename = filename;
			_instance = null;
		}

		public static string getConfigPath()
		{
			// With no name set, this gives resourcesPath + "/AssetUpdaterConfig.json".
			return AssetUpdaterConst.resourcesPath + "/" +  getConfigFilename() +  AssetUpdaterConst.configExt;
		}

		public static string getConfigFilename()
		{
			if (!string.IsNullOrEmpty(configFilename))
			{
				return configFilename;
			}
			return AssetUpdaterConst.defaultConfigFilename;			
		}

		public string getVersionRelativePath()
		{
			return bundleRelativePath + "/" + versionFileName;
		}

		public string getResourcesPath()
		{
			return AssetUpdaterConst.resourcesPath + "/" + bundleRelativePath;
		}

		public static AssetUpdaterConfig loadFromResource()
		{
			TextAsset configFile = null;

			// Resources.Load takes the bare name under a Resources folder, without the .json
			// extension, and gives null when nothing matches.
			configFile = Resources.Load(AssetUpdaterConfig.getConfigFilename(), typeof(TextAsset)) as TextAsset;
			if (configFile == null)
			{
				return null;
			}

			AssetUpdaterConfig config = JsonUtility.FromJson<AssetUpdaterConfig>(configFile.text);
			Resources.UnloadAsset(configFile);
			return config;
		}

		public bool hasPassword()
		{
			return !string.IsNullOrEmpty(password);
		}
	}
}
