using System.Collections.Generic;

namespace Lanroto
{
	[System.Serializable]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class VersionConfig
	{
		public string version;
		public string bundleRelativePath;
		public List<PackageInfo> packages;
		public List<BundleInfo> bundles;

		private string _bundleRootPath;

		/// <summary>
		/// Used by JsonUtility when a version file is read.
		/// </summary>
		public VersionConfig()
		{
		}

		/// <summary>
		/// The local version when no version file exists yet: no version, no bundles, under the
		/// config's bundle path, so every remote bundle counts as missing.
		/// </summary>
		public VersionConfig(AssetUpdaterConfig config)
		{
			version = string.Empty;
			bundleRelativePath = config.bundleRelativePath;
			packages = new List<PackageInfo>();
			bundles = new List<BundleInfo>();
		}

		/// <summary>
		/// Only the version string is copied; packages and bundles stay as they were.
		/// </summary>
		public void updateWith(VersionConfig remoteVersionConfig)
		{
			version = remoteVersionConfig.version;
		}

		public string getBundleRootPath()
		{
			// Cached on first call; a later change to bundleRelativePath is not picked up.
			if (string.IsNullOrEmpty(_bundleRootPath))
			{
				_bundleRootPath = string.Format("{0}/{1}", AssetUpdaterConst.cacheDirectory, bundleRelativePath);
			}
			return _bundleRootPath;
		}

		/// <summary>
		/// Returns the first bundle with a matching name, or an empty string when none matches or
		/// the list is null.
		/// </summary>
		public string getBundleVersion(string bundleName)
		{
			if (bundles == null)
			{
				return string.Empty;
			}

			for (int i = 0, count = bundles.Count; i < count; i++)
			{
				BundleInfo bundle = bundles[i];
				if (bundle.name == bundleName)
				{
					return bundle.version;
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Same lookup as getBundleVersion, over packages.
		/// </summary>
		public string getPackageVersion(string packageName)
		{
			if (packages == null)
			{
				return string.Empty;
			}

			for (int i = 0, count = packages.Count; i < count; i++)
			{
				PackageInfo package = packages[i];
				if (package.name == packageName)
				{
					return package.version;
				}
			}

			return string.Empty;
		}
	}
}
