/*
 * Runs an asset-bundle update through the shared AssetUpdater instance and passes its progress,
 * prompts and failures to a single ICallback. Call setCallback first, then initialize, which
 * attaches the updater events, then start or updateExtraBundles, since every path reports through
 * _callback. Both start paths end in updateNeeded, which asks the callback for confirmation only
 * when bundles must be downloaded. Completion flows through onAllUpdated to updateCompleted, and
 * the isUpdatingExtraBundles flag decides both what declining does and whether preloading runs.
 */
using Lanroto;
using System;
using UnityEngine;

namespace Rs2
{
    public class AssetUpdateManager : MonoSingleton<AssetUpdateManager>
    {
        public interface ICallback
        {
            void onUpdateStarted();
            void onUpdateNeeded(UpdateInfo info, Action yesCallback, Action noCallback);
            void onUpdateCompleted(bool byUpdater);
            void onUpdateFailed(string message);
            void onUpdating(UpdateInfo info);
            void onQueryRetry(string message, Action callback);
        }

        /// <summary>
        /// Every handler and public entry point calls this without a null check, so it must be set
        /// before initialize or start.
        /// </summary>
        private ICallback _callback;

        private AssetUpdater _updater;

        private DateTime _startTime;

        [SerializeField]
        private string[] preloadAssetBundles;
        /// <summary>
        /// start sets this false and updateExtraBundles sets it true; updateNeeded and
        /// updateCompleted read it.
        /// </summary>
        public bool isUpdatingExtraBundles { get; private set; } = false;

        public override void Init()
        {
            _updater = AssetUpdater.instance;
            DontDestroyOnLoad(this);
        }

        private void onOneUpdating(UpdateInfo info)
        {
            _callback.onUpdating(info);
        }
        /// <summary>
        /// Per-bundle success and failure are both forwarded as onUpdating with the same info, and
        /// the error text from onOneFailed is not passed on.
        /// </summary>
        private void onOneUpdated(UpdateInfo info)
        {
            _callback.onUpdating(info);
        }
        private void onAllUpdated(UpdateInfo info)
        {
            Mobile.setScreenDimmingBySettings();

            updateCompleted();
        }

        private void onOneFailed(UpdateInfo info, string error)
        {
            _callback.onUpdating(info);
        }

        private void onQueryRetry(Action callback)
        {
            var text = L10n.getText("txt_msg_assetupdate_cant_update");
            _callback.onQueryRetry(text, callback);
        }

        private void onVersionFileError(string error)
        {
            // Screen dimming was turned off when the download began, so it is restored here as
            // well as on completion.
            Mobile.setScreenDimmingBySettings();

            string message = L10n.getText("txt_msg_assetupdate_notfound_file");

            _callback.onUpdateFailed(message);
        }

        public void setCallback(ICallback callback)
        {
            _callback = callback;
        }

        public void initialize(bool shouldIncludeExtraBundles, string[] activeVariants = null)
        {
            // On failure the event handlers are not attached, and the callback gets a localized
            // restart message.
            if (!initAssetUpdater(shouldIncludeExtraBundles, activeVariants))
            {
                _callback.onUpdateFailed(L10n.getText("txt_msg_assetupdate_error_restart"));
            }
        }

        public void start(string updateUrl = null)
        {
            _startTime = System.DateTime.Now;
            isUpdatingExtraBundles = false;

            _callback.onUpdateStarted();

            // A null or empty URL uses the base update URL and is treated as an extra bundle. A
            // URL ending with the version filename is cut back to its directory, for example
            // "a/b/" plus that name becomes "a/b". Any other URL is used unchanged with
            // isExtraBundle false.
            bool isExtraBundle = true;
            if (string.IsNullOrEmpty(updateUrl))
            {
                updateUrl = Url.getBaseUpdateUrl();
            }
            else
            {
                isExtraBundle = updateUrl.EndsWith(AssetUpdaterConst.versionFilename);
                if (isExtraBundle)
                {
                    var index = updateUrl.LastIndexOf('/');
                    updateUrl = updateUrl.Substring(0, index);
                }
            }

            // The prepare result goes to updateNeeded with no decline callback. On this path the
            // flag is false, so declining resets the application.
            _updater.prepare(updateUrl, isExtraBundle, ((info) =>
            {
                updateNeeded(info, null);
            }));
        }

        public void stop()
        {
            _updater.stop();
        }
        public void pause()
        {
            _updater.pause();           
        }
        public void resume()
        {
            _updater.resume();
        }

        /// <summary>
        /// The callback runs only if the user declines the download; completion is still reported
        /// through ICallback.onUpdateCompleted.
        /// </summary>
        public void updateExtraBundles(Action callback)
        {
            isUpdatingExtraBundles = true;
            _startTime = System.DateTime.Now;
            _updater.updateExtraBundles(info => updateNeeded(info, callback));
        }
        

        private bool initAssetUpdater(bool shouldIncludeExtraBundles, string[] activeVariants)
        {
            var downloader = new BestFileDownloader();

            string assetNameSuffix = AppSettings.instance.assetNameSuffix;
            string extraBundleNamePrefix = AppSettings.instance.extraBundleNamePrefix;

            if (!_updater.initialize(getConfigFilename(), downloader, extraBundleNamePrefix, assetNameSuffix, shouldIncludeExtraBundles, activeVariants, false))
                return false;

            // Each successful initialize adds these handlers again with +=, so a second call makes
            // every event reach them twice.
            _updater.onUpdateCompleted += onAllUpdated;
            _updater.onOneUpdating += onOneUpdating;
            _updater.onOneUpdated += onOneUpdated;
            _updater.onOneFailed += onOneFailed;
            _updater.onQueryRetry += onQueryRetry;
            _updater.onVersionFileError += onVersionFileError;

            return true;
        }

        private void updateNeeded(UpdateInfo info, Action callback = null)
        {
            // When nothing needs downloading, the update starts with no prompt and goes straight
            // on to completion handling.
            if(info.numBundle > 0)
            {
                _callback.onUpdateNeeded(info, 
                () =>
                {
                    Mobile.setScreenDimming(false);
                    _updater.start();
                },
                () =>
                {
                    // The callback from start is null, but the flag is false there, so that null
                    // is never invoked.
                    if (isUpdatingExtraBundles)
                        callback();
                    else
                        GameManager.resetApplication();
                });
            }
            else
            {
                _updater.start();
            }
        }

        private void updateCompleted()
        {
            // Required bundles are preloaded only after the main update; extra-bundle updates skip
            // it.
            if (!isUpdatingExtraBundles)
                preload();

            _callback.onUpdateCompleted(true);
        }

        /// <summary>
        /// Loads each configured bundle in array order through the shared updater; an empty array
        /// loads nothing.
        /// </summary>
        private void preload()
        {
            //preload packaging assetbundles.
            var count = preloadAssetBundles.Length;
            for (int i = 0; i < count; ++i)
            {
                string assetbundleName = preloadAssetBundles[i];
                AssetUpdater.instance.loadAssetBundle(assetbundleName);
            }
        }

        private string getConfigFilename()
        {
            // A fixed config name that is passed to the updater's initialize.
            return "AssetUpdaterConfig_433_shipping";
        }
    }
}
