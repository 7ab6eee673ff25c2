/*
 * Keeps a local cache of Unity asset bundles in step with a remote server, then loads bundles from
 * that cache with reference counts. initialize reads the local version config into a
 * name-to-bundle map. prepare downloads the remote config and builds an update list of bundles, or
 * of zip packages when compression is on. start runs several download coroutines that claim items
 * by a shared index until every item is counted. Each finished item updates the map, which is
 * saved back as the local config. Loading resolves variants, reads from the cache folder or
 * Resources, and loads dependencies once per requesting bundle.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System;
using System.IO;
using System.Threading;
using Ionic.Zip;

namespace Lanroto
{
	public class AssetUpdater : MonoBehaviour
	{
		public delegate void OneUpdating(UpdateInfo info);
		public delegate void OneUpdated(UpdateInfo info);
		public delegate void OneFailed(UpdateInfo info, string error);
		/// <summary>
		/// The handler receives an action that clears the error pause and retries the failed item;
		/// downloads stay paused until that action runs.
		/// </summary>
		public delegate void OnQueryRetry(Action callback);
		public delegate void AllUpdated(UpdateInfo info);
		public delegate void VersionFileNotFound(string error);

		/// <summary>
		/// Set only in Awake, by the first component, and cleared in destroy; instance creates a
		/// GameObject when none exists.
		/// </summary>
		private static AssetUpdater _instance;

		public event OneUpdating onOneUpdating;
		public event OneUpdated onOneUpdated;
		public event OneFailed onOneFailed;
		public event OnQueryRetry onQueryRetry;
		public event AllUpdated onUpdateCompleted;
		public event VersionFileNotFound onVersionFileError;

        private string _extraBundleNamePrefix;
		private string _assetNameSuffix;
		private bool _shouldUseAssetNameSuffix;
		private bool _shouldIncludeExtraBundles;
		private bool _isPackageMode;
		private AssetUpdaterConfig _configer;
		private VersionConfig _localVersionConfig;
		private VersionConfig _remoteVersionConfig;
		/// <summary>
		/// Holds every bundle to fetch. With compression, the downloads are the packages in
		/// _updatePackageBundleMap, which groups these bundles by package name, and
		/// _updatePackageMap gives each package's size and version folder.
		/// </summary>
		private List<BundleInfo> _updateBundleList;
		private Dictionary<string, PackageInfo> _updatePackageMap;
		private Dictionary<string, List<BundleInfo>> _updatePackageBundleMap;
		private string _localVersionFileRelativePath;
		/// <summary>
		/// Points at the folder above the version folders; download URLs are this plus a version
		/// subfolder and a file name.
		/// </summary>
		private string _remoteBaseUrl;
		private string[] _activeVariants;
		/// <summary>
		/// Next unclaimed position in the update list, shared by all download coroutines.
		/// </summary>
		private int _currentUpdatingIndex;
		private UpdateStatus _updateStatus;
		private IFileDownloader _fileDownloader;
		private bool _shouldPauseByManual;
        private bool _shouldPauseByError;
        /// <summary>
        /// Time.time after which another failure asks the user through onQueryRetry; zero means no
        /// failure window is open.
        /// </summary>
        private float _queryRetryTimeout;

		/// <summary>
		/// Local bundle info keyed by full name, including any variant. The local config's list is
		/// emptied after copying, so this map is the only live copy.
		/// </summary>
		private Dictionary<string, BundleInfo> _bundleMap;
        /// <summary>
        /// Dependency sets keyed by the name passed to loadAssetBundle, each holding the full
        /// transitive set that was loaded for it.
        /// </summary>
        private Dictionary<string, HashSet<string>> _dependencies = new Dictionary<string, HashSet<string>>();
        /// <summary>
        /// Loaded bundles keyed by the name before the first dot, so the variants of one bundle
        /// share one entry.
        /// </summary>
        private Dictionary<string, LoadedAssetBundle> _cachedAssetBundles = new Dictionary<string, LoadedAssetBundle>();

        public static bool hasInstance()
		{
			return _instance != null;
		}
		
		public static AssetUpdater instance
		{
			get 
			{
				// AddComponent runs Awake at once, which stores the new component in _instance
				// before the getter returns it.
				if (_instance == null)
				{
					var gameObject = new GameObject("AssetUpdater");
					gameObject.AddComponent<AssetUpdater>();
				}
				return _instance;
			}
		}
		
		/// <summary>
		/// Checks hasInstance first, so reading this never creates the updater.
		/// </summary>
		public static bool canUseAssetBundle
		{
			get { return hasInstance() && instance.isDefaultAssetBundlesUpdated; }
		}
		
		/// <summary>
		/// Force-unloads every cached bundle before the GameObject goes, and clears the static
		/// field even when no instance existed.
		/// </summary>
		public static void destroy() {
			if (hasInstance()) {
				_instance.unloadAllAssets();
				Destroy(_instance.gameObject);
			}
			_instance = null;
		}

        public bool isUpdateCompleted { get; private set; }

        public bool isDefaultAssetBundlesUpdated { get; private set; }

        public bool hasExtraBundle { get; private set; }

        /// <summary>
        /// Download coroutines and retries wait while either flag is set; only the error flag is
        /// set by the retry logic.
        /// </summary>
        private bool isPaused { get { return _shouldPauseByManual || _shouldPauseByError; } }

		void Awake() {
			// A second component keeps its GameObject but removes itself, so only the first one
			// serves as the instance.
			if (_instance != null)
			{
				Destroy(this);
				return;
			}
			
			_instance = this;
			DontDestroyOnLoad(this);
		}
		
		void OnDisable() {
		}

		/// <summary>
		/// Returns false only when the config resource cannot be loaded; in that case no
		/// downloader, variants or local version data are set. Must run before prepare, since both
		/// the update path and the load path use the config and the bundle map built here.
		/// </summary>
		public bool initialize(string configFilename, IFileDownloader fileDownloader, string extraBundleNamePrefix, string assetNameSuffix, bool shouldIncludeExtraBundles, string[] activeVariants, bool isPackageMode = false)
		{
			_extraBundleNamePrefix = extraBundleNamePrefix;
			_assetNameSuffix = assetNameSuffix;
			_shouldUseAssetNameSuffix = !string.IsNullOrEmpty(_assetNameSuffix);
			_shouldIncludeExtraBundles = shouldIncludeExtraBundles;
			_isPackageMode = isPackageMode;

			AssetUpdaterConfig.setConfigFilename(configFilename);
			_configer = AssetUpdaterConfig.loadFromResource();
			if (_configer == null) return false;

			_fileDownloader = fileDownloader;
			_activeVariants = activeVariants;
			var relativePath = _configer.getVersionRelativePath();

			loadLocalVersionConfigFile(relativePath);

			isUpdateCompleted = false;
			return true;
		}
		
		/// <summary>
		/// In package mode the download step is skipped and the update is reported as done at once.
		/// Otherwise the callback gets the totals once the update list is ready, and the caller
		/// then calls start; when nothing needs downloading, updateCompleted fires instead and the
		/// callback is not called.
		/// </summary>
		public void prepare(string baseUrl, bool useVersionFile, Action<UpdateInfo> callback)
		{
			if (_isPackageMode)
			{
				updateCompleted();
				return;
			}
			loadRemoteVersionConfigFile(baseUrl, useVersionFile, callback);
		}
		
		/// <summary>
		/// Reuses the remote config from the last prepare, so that must have loaded one. Counters
		/// are reset here because only extra bundles are counted.
		/// </summary>
		public void updateExtraBundles(Action<UpdateInfo> callback)
		{
			isUpdateCompleted = false;
			_updateStatus.reset();
			if (makeExtraUpdateList())
			{
				var updateInfo = newUpdateInfo(new DownloadStatus());
				callback(updateInfo);
			}
			else
			{
				updateCompleted();
			}
		}
		
		public void start()
		{
			_shouldPauseByManual = false;
            _shouldPauseByError = false;
			// Example: 8 cores give 7, clamped to 4 coroutines; 2 cores give 1, raised to 2. Each
			// coroutine starts the next one itself after a file, so this stays the number of
			// downloads running at once.
			var downloadThreadCount = Mathf.Clamp(SystemInfo.processorCount - 1, 2, 4);
			_currentUpdatingIndex = 0;
			for (var i = 0; i < downloadThreadCount; i++)
			{
				StartCoroutine(updateNextFile());
			}
        }
		
		/// <summary>
		/// Stops every coroutine on this component, including downloads, retries and unzip waits;
		/// start begins again from index zero.
		/// </summary>
		public void stop()
		{
			StopAllCoroutines();
		}
		
		public void pause()
		{
			_shouldPauseByManual = true;
		}
		
		public void resume()
		{
			_shouldPauseByManual = false;
		}
		
		/// <summary>
		/// Returns null when the bundle cannot be loaded or holds no matching asset.
		/// </summary>
		public UnityEngine.Object loadAsset(string bundleName, string assetName, Type assetType)
		{
			UnityEngine.Object asset = null;
			var assetBundle = loadAssetBundle(bundleName);
			if (assetBundle != null)
			{
				asset = loadAssetFrom(assetBundle, assetName, assetType);
			} 
			return asset;
		}

		/// <summary>
		/// Loads the bundle only so that its scene can be loaded by name; the bundle stays loaded,
		/// and its count rises on every call.
		/// </summary>
		public void loadLevel(string bundleName, string levelName)
		{
			loadAssetBundle(bundleName);
			UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);
		}

		public AsyncOperation loadLevelAsync(string bundleName, string levelName)
		{
			loadAssetBundle(bundleName);
			return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(levelName);
		}

		public AsyncOperation loadLevelAdditiveAsync(string bundleName, string levelName)
		{
			loadAssetBundle(bundleName);
			return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(levelName, UnityEngine.SceneManagement.LoadSceneMode.Additive);
		}

		/// <summary>
		/// A bundle that failed to load comes back as null. Dependencies are loaded only on the
		/// first reference (count 1); later calls only raise the count. When the bundle has no
		/// entry in the local map, null is returned while the bundle itself stays cached with its
		/// count raised.
		/// </summary>
		public AssetBundle loadAssetBundle(string bundleName)
		{
			var assetBundle = loadAssetBundleInternal(bundleName);
			if (!assetBundle.isValid()) return assetBundle.assetBundle;
			if (assetBundle.refCount != 1 || loadDependencies(bundleName)) return assetBundle.assetBundle;
			return null;
		}
		
		public void unloadAllAssets()
		{
			// Keys are copied first because unloading removes entries from the dictionary being
			// read.
			var keys = new List<string>();
			int i, count;
			string key;
			
			foreach (var key2 in _cachedAssetBundles.Keys)
			{
				keys.Add(key2);
			}

			count = keys.Count;
			for (i = 0; i < count; i++)
			{
				key = keys[i];
				unloadAssetBundle(key, true);
			}
			_cachedAssetBundles.Clear();
			_dependencies.Clear();
		}
		
		public void unloadAssetBundle(string bundleName, bool force = false)
		{
			unloadAssetBundleInternal(bundleName, force);
			// Its dependencies are released with the bundle itself, once its last reference goes.
			if (!_cachedAssetBundles.ContainsKey(getRawBundleName(bundleName)))
				unloadDependencies(bundleName, force);
		}
		
		/// <summary>
		/// True when the name, after variant remapping, is in the local map; it does not check that
		/// the file exists.
		/// </summary>
		public bool hasAssetBundle(string bundleName)
		{
			var key = remapVariantName(bundleName);
			return _bundleMap.ContainsKey(key);
		}
		
		/// <summary>
		/// With a suffix of "_hd", asset "hero" is looked up as "hero_hd" first. It falls back to
		/// "hero" when the bundle lacks that name or loading it gives null.
		/// </summary>
		private UnityEngine.Object loadAssetFrom(AssetBundle bundle, string assetName, Type assetType)
		{
			UnityEngine.Object asset = null;
			string temp;
			if (_shouldUseAssetNameSuffix)
			{
				temp = assetName + _assetNameSuffix;
				if (bundle.Contains(temp))
				{
					asset = bundle.LoadAsset(temp, assetType);
				}
			}
			if (asset != null) return asset;
			asset = bundle.LoadAsset(assetName, assetType);
			return asset;
		}
		
		/// <summary>
		/// Tries each active variant in order against the map and returns the first match. Example:
		/// variants {"hd","sd"} and name "ui.sd" give raw "ui"; "ui.hd" is returned if the map has
		/// it, else "ui.sd" if listed, else the name as given.
		/// </summary>
		private string remapVariantName(string bundleName)
		{
			if (_activeVariants == null) return bundleName;

			var rawBundleName = getRawBundleName(bundleName);
			var sb = new StringBuilder(512);

			foreach (var variant in _activeVariants)
			{
				sb.Length = 0;
				var temp = sb.Append(rawBundleName).Append('.').Append(variant).ToString();
				if (_bundleMap.ContainsKey(temp))
				{
					return temp;
				}
			}
			return bundleName;
		}
		
		/// <summary>
		/// A config already in the cache folder wins over the one shipped in Resources. Only the
		/// Resources copy may be compressed and encrypted, and its unpacked text is decoded as
		/// UTF-16, the same as the downloaded config.
		/// </summary>
		private void loadLocalVersionConfigFile(string relativePath)
		{
			string path;
			string json = null;
			TextAsset textAsset;
			byte[] bytes;
			string bundleRootPath;

			_localVersionFileRelativePath = relativePath;
			// Same path that writeLocalVersionConfigFile writes to, so a finished update is read
			// back here on the next run.
			path = string.Format("{0}/{1}{2}", AssetUpdaterConst.cacheDirectory, relativePath, AssetUpdaterConst.suffix);

            if (System.IO.File.Exists(path))
            {
                json = System.IO.File.ReadAllText(path);
            }
            else
            {
				textAsset = Resources.Load<TextAsset>(relativePath);
				if (textAsset != null)
				{
					if (_configer.compressVersionFile)
					{
						bytes = textAsset.bytes;
						bytes = AssetUpdaterUtility.decompressAndDecryptLZMA(bytes, _configer.password);
						json = Encoding.Unicode.GetString(bytes);
					}
					else
					{
						json = textAsset.text;
					}
					Resources.UnloadAsset(textAsset);
				}
			}
			
            // Without any config, a fresh one built from the updater config is used, so every
            // remote bundle will look new.
            if (string.IsNullOrEmpty(json))
            {
                _localVersionConfig = new VersionConfig(_configer);
            }
            else
            {
                try
                {
                    _localVersionConfig = JsonUtility.FromJson<VersionConfig>(json);
                }
                catch (Exception e)
                {
                    // Returns before the bundle map is built, so lookups and update lists need a
                    // config that parses.
                    onVersionFileError(e.Message);
                    return;
                }
            }
            initBundleMap();

			if (_isPackageMode) return;

            bundleRootPath = _localVersionConfig.getBundleRootPath();

            AssetUpdaterUtility.createDirectory(bundleRootPath);
		}
		
		private void initBundleMap()
		{
			int i, count;
			BundleInfo bundle;
			
			_bundleMap = new Dictionary<string, BundleInfo>();
			for (i = 0, count = _localVersionConfig.bundles.Count; i < count; i++)
			{
				bundle = _localVersionConfig.bundles[i];
				
				if (bundle.isExtraBundle(_extraBundleNamePrefix))
				{
					hasExtraBundle = true;
				}
				if (_bundleMap.ContainsKey(bundle.name)) continue;
				_bundleMap.Add(bundle.name, bundle);
			}
			_localVersionConfig.bundles.Clear();
		}
		
		/// <summary>
		/// Both branches end with the config URL ending in a slash and _remoteBaseUrl pointing at
		/// the folder above the version folders. With useVersionFile, base "cdn/assets" becomes
		/// "cdn/assets/"; if the version file there reads "12", the config comes from
		/// "cdn/assets/12/". Without it, base "cdn/assets/12/" is used for the config, and
		/// _remoteBaseUrl is cut to "cdn/assets/".
		/// </summary>
		private void loadRemoteVersionConfigFile(string baseUrl, bool useVersionFile, Action<UpdateInfo> callback)
		{
            _remoteBaseUrl = baseUrl;
            if (useVersionFile)
            {
                _remoteBaseUrl = AssetUpdaterUtility.appendSlash(_remoteBaseUrl);
                StartCoroutine(loadVersionFile(version =>
                {
                    baseUrl = _remoteBaseUrl + version + "/";
                    StartCoroutine(loadRemoteVersionConfigFileHandler(baseUrl, callback));
                }));
            }
            else
            {
                if (_remoteBaseUrl[_remoteBaseUrl.Length - 1] == '/')
                {
                    _remoteBaseUrl = _remoteBaseUrl.Remove(_remoteBaseUrl.Length - 1);
                }
                var index = _remoteBaseUrl.LastIndexOf('/');
                _remoteBaseUrl = _remoteBaseUrl.Substring(0, index + 1);
                baseUrl = AssetUpdaterUtility.appendSlash(baseUrl);
                StartCoroutine(loadRemoteVersionConfigFileHandler(baseUrl, callback));
            }
		}

        /// <summary>
        /// The whole downloaded text, decoded as UTF-8 and not trimmed, becomes the version folder
        /// name. Download errors go to onVersionFileError.
        /// </summary>
        private IEnumerator loadVersionFile(Action<string> callback)
        {
            var fileName = _remoteBaseUrl + AssetUpdaterConst.versionFilename;
            yield return StartCoroutine(_fileDownloader.download(fileName, progress => { }, error => onVersionFileError(error), bytes =>
            {
                var text = Encoding.UTF8.GetString(bytes);
                callback(text);
            }));
        }
		
		/// <summary>
		/// On success, builds the update list from version changes and missing files. The caller's
		/// callback gets the totals when there is something to fetch; otherwise the update
		/// completes right away.
		/// </summary>
		private IEnumerator loadRemoteVersionConfigFileHandler(string baseUrl, Action<UpdateInfo> callback)
		{
			var fileName = string.Format("{0}{1}{2}", baseUrl, _configer.versionFileName, AssetUpdaterConst.suffix);
		
			yield return StartCoroutine(_fileDownloader.download(fileName, progress => { }, error => onVersionFileError(error), bytes =>
			{
				byte[] bytes2;
				string json;
				UpdateInfo updateInfo;
				List<BundleInfo> missingBundles;

				bytes2 = bytes;
				if (_configer.compressVersionFile)
				{
					bytes2 = AssetUpdaterUtility.decompressAndDecryptLZMA(bytes, _configer.password);
				}
				json = Encoding.Unicode.GetString(bytes2);

				try
				{
					_remoteVersionConfig = JsonUtility.FromJson<VersionConfig>(json);
				}
				catch (Exception e)
				{
					onVersionFileError(e.Message);
					return;
				}

				missingBundles = scanMissingBundles();
				if (makeUpdateList(missingBundles))
				{
					updateInfo = newUpdateInfo(new DownloadStatus());
					callback(updateInfo);
					return;
				}
				updateCompleted();
			}));
		}

        /// <summary>
        /// Keyed by the requested name, so a second call for the same name adds nothing, and each
        /// dependency's count rises once per dependent. Returns false only when the bundle itself
        /// is not in the local map.
        /// </summary>
        private bool loadDependencies(string bundleName)
        {
            HashSet<string> dependencies;
            if (_dependencies.ContainsKey(bundleName)) return true;
            dependencies = new HashSet<string>();
            if (!getDependentBundles(bundleName, ref dependencies)) return false;
            foreach (var dependency in dependencies)
            {
                loadAssetBundleInternal(dependency);
            }
            _dependencies.Add(bundleName, dependencies);
            return true;
        }

        /// <summary>
        /// Each dependency in the set gets one release, or a forced unload, matching the one
        /// reference added in loadDependencies.
        /// </summary>
        private void unloadDependencies(string bundleName, bool force)
        {
            HashSet<string> dependencies;
            if (!_dependencies.TryGetValue(bundleName, out dependencies)) return;
            foreach (var dependency in dependencies)
            {
                unloadAssetBundleInternal(dependency, force);
            }
            _dependencies.Remove(bundleName);
        }

		/// <summary>
		/// The cached entry is a struct, so the raised count has to be written back into the
		/// dictionary. A bundle whose file is under the cache root loads from there. Any other is
		/// read from Resources under the bundle relative path, using the name as given, and is
		/// always decrypted. Cached files are decrypted into memory only when a password is set;
		/// otherwise they load straight from disk.
		/// </summary>
		private LoadedAssetBundle loadAssetBundleInternal(string bundleName)
		{
			var bundleName2 = getRawBundleName(bundleName);
			LoadedAssetBundle bundle;
			string bundlePath;

		    if (_cachedAssetBundles.TryGetValue(bundleName2, out bundle))
            {
                bundle.refCount++;
                _cachedAssetBundles[bundleName2] = bundle;
                return bundle;
            }

		    bool isExtraBundle;
		    string bundleRootPath;
		    string localBundlePath;
		    bundleRootPath = _localVersionConfig.getBundleRootPath();
		    // The file name uses the remapped variant, while the cache key uses the raw name.
		    localBundlePath = string.Format("{0}/{1}{2}", bundleRootPath, remapVariantName(bundleName2), AssetUpdaterConst.suffix);
            if (System.IO.File.Exists(localBundlePath))
            {
                isExtraBundle = false;
                bundlePath = localBundlePath;
            }
		    else
		    {
                isExtraBundle = true;
                bundlePath = string.Format("{0}/{1}", _localVersionConfig.bundleRelativePath, bundleName);
		    }

			AssetBundle assetBundle = null;
			
            if (isExtraBundle || _configer.hasPassword())
            {
                byte[] bytes = decrypt(bundlePath, isExtraBundle);
                if (bytes != null)
                {
                    assetBundle = AssetBundle.LoadFromMemory(bytes);
                }
            }
            else
            {
                assetBundle = AssetBundle.LoadFromFile(bundlePath);
            }

            bundle = new LoadedAssetBundle(assetBundle);
            // A bundle that could not be read is not kept, so nothing unloads it later.
            if (assetBundle == null) return bundle;
            _cachedAssetBundles.Add(bundleName2, bundle);
            return bundle;
		}
		
		/// <summary>
		/// With force, the bundle is unloaded whatever its count. Example without force: count 2
		/// drops to 1 and the entry stays; a second call reaches 0, unloads the bundle with its
		/// loaded objects and drops the entry.
		/// </summary>
		private void unloadAssetBundleInternal(string bundleName, bool force)
		{
			var bundleName2 = getRawBundleName(bundleName);
			LoadedAssetBundle bundle;
			
			if (!_cachedAssetBundles.TryGetValue(bundleName2, out bundle))
			{
				return;
			}
			
			if (force || --bundle.refCount <= 0)
			{
				bundle.assetBundle.Unload(true);
				_cachedAssetBundles.Remove(bundleName2);
				return;
			}
			_cachedAssetBundles[bundleName2] = bundle;
		}
		
		/// <summary>
		/// Walks dependencies depth first; the set's Add result stops revisits, so cycles end and
		/// each name appears once. Only a missing top-level entry gives false; missing nested
		/// entries are skipped. Names are remapped before lookup, but the set keeps them as listed.
		/// </summary>
		private bool getDependentBundles(string bundleName, ref HashSet<string> bundleNames)
		{
			var bundle = getLocalBundleInfo(bundleName, true);
			int i, count;
			
			if (bundle == null) return false;
			
			for (i = 0, count = bundle.deps.Length; i < count; i++)
			{
				bundleName = bundle.deps[i];
				if (bundleNames.Add(bundleName))
				{
					getDependentBundles(bundleName, ref bundleNames);
				}
			}
			return true;
		}
		
		/// <summary>
		/// Cuts at the first dot: "ui.hd" gives "ui", and "a.b.c" gives "a".
		/// </summary>
		private string getRawBundleName(string bundleName)
		{
			var index = bundleName.IndexOf('.');
			if (index >= 0)
			{
				return bundleName.Substring(0, index);
			}
			return bundleName;
		}
		
		/// <summary>
		/// Any difference between the version strings counts, not only a higher remote one.
		/// </summary>
		private bool isVersionUp()
		{
			return !_localVersionConfig.version.Equals(_remoteVersionConfig.version);
		}

        /// <summary>
        /// Checks for files under the remote config's root folder, so a bundle counts as missing
        /// when its file is absent, even if the local config lists it.
        /// </summary>
        private List<BundleInfo> scanMissingBundles()
        {
            var missingBundles = new List<BundleInfo>(5);
            var bundleRootPath = _remoteVersionConfig.getBundleRootPath();
            for (int i = 0, count = _remoteVersionConfig.bundles.Count; i < count; i++)
            {
                var bundle = _remoteVersionConfig.bundles[i];
                if (!_shouldIncludeExtraBundles && bundle.isExtraBundle(_extraBundleNamePrefix)) continue;
                var localBundlePath = string.Format("{0}/{1}{2}", bundleRootPath, bundle.name, AssetUpdaterConst.suffix);
                if (!System.IO.File.Exists(localBundlePath))
                {
                    missingBundles.Add(bundle);
                }
            }
            return missingBundles;
        }
		
		/// <summary>
		/// Returns false without building lists when the versions match and nothing is missing.
		/// With a new version, every remote bundle that is new locally or that shouldUpdateWith
		/// flags is queued; missing bundles are then added unless already queued.
		/// </summary>
		private bool makeUpdateList(List<BundleInfo> missingBundles)
		{
			if (!isVersionUp() && missingBundles.Count <= 0) return false;

            _updateBundleList = new List<BundleInfo>();
			if (_configer.compressBundleFile)
			{
				_updatePackageMap = new Dictionary<string, PackageInfo>();
				_updatePackageBundleMap = new Dictionary<string, List<BundleInfo>>();
			    var packages = _remoteVersionConfig.packages;
				for (int i = 0, count = packages.Count; i < count; i++)
				{
					var package = packages[i];
					if (!_shouldIncludeExtraBundles && package.isExtraPackage(_extraBundleNamePrefix)) continue;
					_updatePackageMap.Add(package.name, package);
				}
			}
			
			if (isVersionUp())
			{
				var remoteBundles = _remoteVersionConfig.bundles;
				for (int i = 0, count = remoteBundles.Count; i < count; i++)
				{
					var remoteBundle = remoteBundles[i];
					if (!_shouldIncludeExtraBundles && remoteBundle.isExtraBundle(_extraBundleNamePrefix)) continue;
					addUpdateIfNeeded(remoteBundle);
				}
			}

			for (int i = 0, count = missingBundles.Count; i < count; i++)
			{
                var missingBundle = missingBundles[i];
			    // Comparing names keeps a bundle that is both changed and missing from being
			    // queued twice.
			    var index = _updateBundleList.FindIndex(bundleInfo => bundleInfo.name.Equals(missingBundle.name));
                if (index >= 0) continue;
                addUpdate(missingBundle);
			}

            // Example with compression: bundles a and b, both in package p, give 2 list entries
            // but totalFiles 1.
            _updateStatus.totalFiles = !_configer.compressBundleFile ? _updateBundleList.Count : _updatePackageBundleMap.Count;
			return _updateStatus.totalFiles > 0;
		}
		
		/// <summary>
		/// Same as makeUpdateList, but only for bundles and packages with the extra prefix, and
		/// without comparing versions or looking for missing files.
		/// </summary>
		private bool makeExtraUpdateList()
		{
			_updateBundleList = new List<BundleInfo>();
			if (_configer.compressBundleFile)
			{
				_updatePackageMap = new Dictionary<string, PackageInfo>();
				_updatePackageBundleMap = new Dictionary<string, List<BundleInfo>>();
				var packages = _remoteVersionConfig.packages;
				for (int i = 0, count = packages.Count; i < count; i++)
				{
					var package = packages[i];
					if (!package.isExtraPackage(_extraBundleNamePrefix)) continue;
					_updatePackageMap.Add(package.name, package);
				}
			}
			
			var bundleList = _remoteVersionConfig.bundles;
			BundleInfo localBundle;
			for (int i = 0, count = bundleList.Count; i < count; i++)
			{
				var remoteBundle = bundleList[i];
				if (!remoteBundle.isExtraBundle(_extraBundleNamePrefix)) continue;
				
				var key = remoteBundle.name;
				_bundleMap.TryGetValue(key, out localBundle);
				var result = localBundle == null || localBundle.shouldUpdateWith(remoteBundle);
				if (result)
				{
					addUpdateIfNeeded(remoteBundle);
				}
			}

            _updateStatus.totalFiles = !_configer.compressBundleFile ? _updateBundleList.Count : _updatePackageBundleMap.Count;
            return _updateStatus.totalFiles > 0;
		}

        private void addUpdateIfNeeded(BundleInfo remoteBundle)
        {
            BundleInfo localBundle;
            _bundleMap.TryGetValue(remoteBundle.name, out localBundle);
            var result = localBundle == null || localBundle.shouldUpdateWith(remoteBundle);
            if (result)
            {
                addUpdate(remoteBundle);
            }
        }
		
		/// <summary>
		/// Without compression, each bundle's size adds to the total. With compression, the package
		/// size is added once, when its first bundle arrives: two bundles from a 500-byte package
		/// add 500. The package lookup throws if the package is not in _updatePackageMap.
		/// </summary>
		private void addUpdate(BundleInfo bundleInfo)
		{
			_updateBundleList.Add(bundleInfo);
			if (!_configer.compressBundleFile)
			{
                _updateStatus.totalSize += bundleInfo.size;
                return;
			}

            List<BundleInfo> bundles;
		    var packageName = bundleInfo.getPackageName();
            if (!_updatePackageBundleMap.TryGetValue(packageName, out bundles))
            {
                bundles = new List<BundleInfo>();
                _updatePackageBundleMap.Add(packageName, bundles);
                _updateStatus.totalSize += _updatePackageMap[packageName].size;
            }
            bundles.Add(bundleInfo);
        }
		
		/// <summary>
		/// Waits while paused, then either finishes the update or claims one index and hands the
		/// download to downloadUpdatedFileHandler. The first coroutine that sees every file counted
		/// writes the merged remote config and completes; isUpdateCompleted stops the others from
		/// repeating it. A negative index means every item is claimed but some are still running,
		/// so this coroutine just ends.
		/// </summary>
		private IEnumerator updateNextFile()
		{
            DownloadStatus downloadStatus;
		    int index;
		    string path;
		    string url;

			while (isPaused)
			{
				yield return null;
			}

			if (_updateStatus.isCompleted())
			{
				if (!isUpdateCompleted)
				{
					writeLocalVersionConfigFile(_remoteVersionConfig);
					updateCompleted();
				}
				yield break;
			}

			index = getAndSetNextUpatingIndex();
			if (index < 0) yield break;

            downloadStatus = new DownloadStatus();
			downloadStatus.updatingIndex = index;
			path = string.Empty;

            if (_configer.compressBundleFile)
			{
				var packageIndex = 0;
				// The index picks the n-th entry in the dictionary's enumeration; its URL path is
				// "<package version>/<name><zip suffix>".
				foreach (KeyValuePair<string, List<BundleInfo>> pair in _updatePackageBundleMap)
				{
					if (packageIndex == downloadStatus.updatingIndex)
					{
						var packageName = pair.Key;
						var packageInfo = _updatePackageMap[packageName];
						downloadStatus.updatingName = packageName;
						downloadStatus.fileSize = packageInfo.size;
						path = string.Format("{0}/{1}{2}", packageInfo.version, packageName, AssetUpdaterConst.suffixZip);
						break;
					}
					packageIndex++;
				}
			}
			else
			{
				var bundleInfo = _updateBundleList[downloadStatus.updatingIndex];
                downloadStatus.updatingName = bundleInfo.name;
				downloadStatus.fileSize = bundleInfo.size;
				// A bundle without a version sits directly under the base URL.
				if (!string.IsNullOrEmpty(bundleInfo.version))
				{
					path = bundleInfo.version + "/";
				}
                path += bundleInfo.name + AssetUpdaterConst.suffix;
			}

			url = _remoteBaseUrl + path;
			StartCoroutine(downloadUpdatedFileHandler(downloadStatus, url));
		}
		
		/// <summary>
		/// Runs for the first try and for every retry, so the item counters restart at zero here.
		/// Errors only set a local; failure handling starts after the download coroutine returns.
		/// The status struct is captured by the lambdas, so the completion and failure paths
		/// receive the values the progress callback last wrote.
		/// </summary>
		private IEnumerator downloadUpdatedFileHandler(DownloadStatus downloadStatus, string url)
		{
			string error;
			string saveFilePath;

			while (isPaused)
			{
				yield return null;
			}

			if (_configer.compressBundleFile)
			{
				var packageName = downloadStatus.updatingName;
				var baseDirectory = _remoteVersionConfig.getBundleRootPath();
				saveFilePath = string.Format("{0}/{1}{2}", baseDirectory, packageName, AssetUpdaterConst.suffixZip);
			}
			else
			{
				saveFilePath = string.Format("{0}/{1}{2}", _remoteVersionConfig.getBundleRootPath(), downloadStatus.updatingName, AssetUpdaterConst.suffix);
			}
			
			var index = saveFilePath.LastIndexOf("/");
			if (index > 0)
			{
				AssetUpdaterUtility.createDirectory(saveFilePath.Substring(0, index));
			}
			
			error = null;
			downloadStatus.fileSizeDownloaded = 0;
			downloadStatus.fileSizeAppended = 0;
			yield return StartCoroutine(_fileDownloader.downloadToFile(url, saveFilePath, downloadStatus.fileSize, progress =>
			{
				uint fileSizeDownloaded;
				uint diff;
				
				// Progress counts only 80% toward the overall total; the rest is added when the
				// file is processed. Example: a 1000-byte file at progress 0.5 gives 500
				// downloaded and adds 400; at 1.0 it adds 400 more, so 800 were appended, and
				// fileDownloaded adds the last 200.
				fileSizeDownloaded = (uint)Mathf.CeilToInt(progress * downloadStatus.fileSize);
				
				diff = (fileSizeDownloaded - downloadStatus.fileSizeDownloaded) * 80 / 100;
				downloadStatus.fileSizeDownloaded = fileSizeDownloaded;
							
				downloadStatus.fileSizeAppended += diff;
				_updateStatus.totalSizeUpdated += diff;

                if (onOneUpdating != null)
                {
                    onOneUpdating(newUpdateInfo(downloadStatus));
                }
            }, e =>
            {
                error = e;
            }, () =>
			{
				StartCoroutine(fileDownloaded(downloadStatus, url, saveFilePath));
			}));

			if (!string.IsNullOrEmpty(error))
			{
				StartCoroutine(updateFailed(error, downloadStatus, url));
			}
		}

		/// <summary>
		/// With compression, the zip is extracted on a separate thread while the coroutine polls
		/// once a frame, and the zip is deleted whether extraction works or not. A failed
		/// extraction goes to updateFailed, which downloads the package again. On success the
		/// package's bundles update the map and the config is saved at once, so finished packages
		/// are kept if the run stops; single bundles are saved only at the end.
		/// </summary>
		private IEnumerator fileDownloaded(DownloadStatus downloadStatus, string url, string saveFilePath)
		{
			Thread unzipThread;
			Exception unzipException = null;
			List<BundleInfo> packageBundles;
			uint sizeLeft;
			int i;

			if (_configer.compressBundleFile)
			{
				var packageName = downloadStatus.updatingName;
				var baseDirectory = _remoteVersionConfig.getBundleRootPath();
				removeOldFiles(saveFilePath);

				unzipThread = new Thread(() => 
				{
					try
					{
						unzipPackage(saveFilePath, baseDirectory);
					}
					catch (Exception ex)
					{
						unzipException = ex;
					}
					finally
					{
						File.Delete(saveFilePath);
					}
				});
				unzipThread.Start();

				while (unzipThread.IsAlive)
				{
					yield return null;
				}
				unzipThread = null;

				if (unzipException != null)
				{
					StartCoroutine(updateFailed(unzipException.Message, downloadStatus, url));
					yield break;
				}

				packageBundles = _updatePackageBundleMap[packageName];
				for (i = 0; i < packageBundles.Count; ++i)
				{
					updateLocalBundleInfo(packageBundles[i]);
				}
				writeLocalVersionConfigFile();
			}
			else
			{
				updateLocalBundleInfo(_updateBundleList[downloadStatus.updatingIndex]);
			}

			// Tops the overall total up to the file's full size, adding the share that progress
			// reporting left out.
			sizeLeft = downloadStatus.fileSize - downloadStatus.fileSizeAppended;
			_updateStatus.totalSizeUpdated += sizeLeft;
			++_updateStatus.updatedFiles;

			if (onOneUpdated != null)
			{
				var updateInfo = newUpdateInfo(downloadStatus);
				onOneUpdated(updateInfo);
			}

			// Waits one frame before the collection and the next download.
			yield return null;

			GC.Collect();
			// A success closes the failure window, so the next failure gets a fresh 30 seconds.
			_queryRetryTimeout = 0f;
			StartCoroutine(updateNextFile());
		}

		/// <summary>
		/// Takes back this try's share of the total, and reports the failure only when some
		/// progress was counted. While another failure has paused downloads, this one waits and
		/// then retries. Otherwise it retries every 3 seconds. The first failure opens a 30-second
		/// window; a failure at or after its end pauses all downloads and calls onQueryRetry, whose
		/// action resumes them and retries this item.
		/// </summary>
		private IEnumerator updateFailed(string error, DownloadStatus downloadStatus, string url)
		{
			float now;

			if (downloadStatus.fileSizeAppended > 0)
			{
				_updateStatus.totalSizeUpdated -= downloadStatus.fileSizeAppended;
				onOneFailed(newUpdateInfo(downloadStatus), error);
			}

			if (_shouldPauseByError)
			{
				while (_shouldPauseByError)
				{
					yield return null;
				}
				StartCoroutine(downloadUpdatedFileHandler(downloadStatus, url));
				yield break;
			}

			now = Time.time;
			if (_queryRetryTimeout != 0f && !(now < _queryRetryTimeout))
			{
				_shouldPauseByError = true;
				onQueryRetry(() =>
				{
					_shouldPauseByError = false;
					_queryRetryTimeout = 0f;
					StartCoroutine(downloadUpdatedFileHandler(downloadStatus, url));
				});
				yield break;
			}

			if (_queryRetryTimeout == 0f)
			{
				_queryRetryTimeout = now + 30f;
			}
			yield return new WaitForSeconds(3f);
			StartCoroutine(downloadUpdatedFileHandler(downloadStatus, url));
		}

		/// <summary>
		/// Example: "root/pkg.zip" gives "root/pkg", which is deleted with all its contents if it
		/// exists.
		/// </summary>
		private void removeOldFiles(string zipFilename)
		{
			var path = zipFilename.Substring(0, zipFilename.LastIndexOf('.'));
			if (Directory.Exists(path))
			{
				Directory.Delete(path, true);
			}
		}

		/// <summary>
		/// Each entry is checked against the base folder before it is written; one bad entry
		/// throws, which stops the extraction and sends the package down the failure path. Any
		/// "&lt;entry&gt;.tmp" file in the target is deleted before that entry is extracted over
		/// existing files.
		/// </summary>
		private void unzipPackage(string zipFilename, string baseDirectory)
		{
			using (var zipFile = ZipFile.Read(zipFilename))
			{
				foreach (ZipEntry zipEntry in zipFile)
				{
					if (!isInsideDirectory(baseDirectory, zipEntry.FileName))
					{
						throw new IOException("Invalid entry path in package: " + zipEntry.FileName);
					}
                    var renamedFilePath = string.Format("{0}/{1}.tmp", baseDirectory, zipEntry.FileName);
					if (File.Exists(renamedFilePath))
					{
                        File.Delete(renamedFilePath);
                    }
					zipEntry.Extract(baseDirectory, ExtractExistingFileAction.OverwriteSilently);
				}
			}
		}

		/// <summary>
		/// Both paths are made absolute, and the base gets one trailing separator, so "root2/x" is
		/// not taken as inside "root", and "../x" resolves outside and fails. An empty base stands
		/// for the current folder.
		/// </summary>
		private static bool isInsideDirectory(string baseDirectory, string entryName)
		{
			var basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
			var entryPath = Path.GetFullPath(Path.Combine(basePath, entryName));
			return entryPath.StartsWith(basePath, StringComparison.Ordinal);
		}
		
		/// <summary>
		/// A known bundle takes the downloaded data in place; a new one is added to the map and may
		/// turn hasExtraBundle on.
		/// </summary>
		private void updateLocalBundleInfo(BundleInfo downloadedBundle)
		{
			var oldBundle = getLocalBundleInfo(downloadedBundle.name);
			if (oldBundle != null)
			{
				oldBundle.updateWith(downloadedBundle);
				return;
			}
			if (downloadedBundle.isExtraBundle(_extraBundleNamePrefix))
			{
				hasExtraBundle = true;
			}
			_bundleMap.Add(downloadedBundle.name, downloadedBundle);
		}
		
		/// <summary>
		/// With fromResourcesPath, the path is loaded as a TextAsset, and null is returned when
		/// none exists; otherwise the file is read from disk. The TextAsset is released after
		/// decryption, since only its bytes are needed.
		/// </summary>
		private byte[] decrypt(string path, bool fromResourcesPath)
		{
			byte[] bytes;
			byte[] decryptedBytes;
			TextAsset textAsset;
		    if (fromResourcesPath)
			{
				textAsset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
				if (textAsset == null) return null;
				bytes = textAsset.bytes;
			}
			else
			{
				textAsset = null;
				bytes = File.ReadAllBytes(path);
			}
			if (bytes == null) return null;
			decryptedBytes = AssetUpdaterUtility.decrypt(bytes, _configer.password);
            if (textAsset != null)
            {
                Resources.UnloadAsset(textAsset);
			}
			return decryptedBytes;
		}

		/// <summary>
		/// A remote config, when passed, is merged in first. The bundle list is filled from the map
		/// only for serializing and is emptied again even when writing fails. The list may be null
		/// after updateCompleted, so one is created here.
		/// </summary>
		private void writeLocalVersionConfigFile(VersionConfig remoteVersionConfig = null)
		{
			string json;
			if (remoteVersionConfig != null) _localVersionConfig.updateWith(remoteVersionConfig);
			if (_localVersionConfig.bundles == null)
			{
				_localVersionConfig.bundles = new List<BundleInfo>(_bundleMap.Count);
			}
			else
			{
				_localVersionConfig.bundles.Clear();
			}
			_localVersionConfig.bundles.AddRange(_bundleMap.Values);
			try
			{
				json = JsonUtility.ToJson(_localVersionConfig);
                System.IO.File.WriteAllText(getCachedVersionFilePath() + AssetUpdaterConst.suffix, json);
			}
			catch (Exception e)
			{
				onVersionFileError(e.Message);
			}
			finally
			{
				_localVersionConfig.bundles.Clear();
			}
		}
		
		/// <summary>
		/// Runs once per update: it clears the update lists, marks the default bundles usable for
		/// canUseAssetBundle, and fires onUpdateCompleted.
		/// </summary>
		private void updateCompleted()
		{
			UpdateInfo updateInfo;
			if (isUpdateCompleted) return;

			isUpdateCompleted = true;
			
			isDefaultAssetBundlesUpdated = true;
			_localVersionConfig.bundles = null;
			_updateBundleList = null;
            _updatePackageMap = null;
            _updatePackageBundleMap = null;
			updateInfo = newUpdateInfo(new DownloadStatus());
            onUpdateCompleted(updateInfo);
		}

		private string getCachedVersionFilePath()
		{
            return string.Format("{0}/{1}", AssetUpdaterConst.cacheDirectory, _localVersionFileRelativePath);
		}
		
		private BundleInfo getLocalBundleInfo(string bundleName, bool shouldRemapVariant = false)
		{
			BundleInfo localBundle;
			if (shouldRemapVariant)
			{
				bundleName = remapVariantName(bundleName);
			}
			_bundleMap.TryGetValue(bundleName, out localBundle);
			return localBundle;
		}
		
		/// <summary>
		/// Hands out each index once across all download coroutines, which all run on the main
		/// thread; returns -1 once every item is claimed.
		/// </summary>
		private int getAndSetNextUpatingIndex()
		{
			if (_currentUpdatingIndex >= _updateStatus.totalFiles) return -1;
			return _currentUpdatingIndex++;
		}

		private UpdateInfo newUpdateInfo(DownloadStatus downloadStatus)
		{
			return new UpdateInfo(downloadStatus.updatingName, downloadStatus.fileSizeDownloaded, downloadStatus.fileSize, _updateStatus.totalSizeUpdated, _updateStatus.totalSize, _updateStatus.updatedFiles, _updateStatus.totalFiles);
		}

        /// <summary>
        /// A struct, so changing a copy's count has no effect until it is stored back in the cache
        /// dictionary. A new entry starts at one reference.
        /// </summary>
        public struct LoadedAssetBundle
        {
            public AssetBundle assetBundle;
            public int refCount;
            
            public LoadedAssetBundle(AssetBundle ab) 
			{
                assetBundle = ab;
                refCount = 1;
            }

            public bool isValid()
            {
                return assetBundle != null && refCount > 0;
            }
        }

		/// <summary>
		/// Progress for one item; fileSizeAppended is how much of this item has been added to the
		/// overall total so far.
		/// </summary>
		internal struct DownloadStatus
		{
			public int updatingIndex;
			public string updatingName;
			public uint fileSizeDownloaded;
			public uint fileSizeAppended;
            public uint fileSize;
		}		

		/// <summary>
		/// Totals shared by one update run. totalFiles counts packages when compression is on, and
		/// bundles otherwise. isCompleted is already true when totalFiles is zero.
		/// </summary>
		internal struct UpdateStatus
		{
			public uint totalSizeUpdated;
			public uint totalSize;
			public int updatedFiles;
			public int totalFiles;

			public void reset()
			{
				totalSizeUpdated = 0;
				totalSize = 0;
				updatedFiles = 0;
				totalFiles = 0;
			}
			
			public bool isCompleted()
			{
				return updatedFiles >= totalFiles;
			}
		}
	}
}
