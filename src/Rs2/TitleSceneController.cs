/*
 * Drives the title screen from startup to the character-select scene. Init scales the particles
 * and calls initPublic, which asks Four33Manager.checkUDW for an update URL and starts
 * AssetUpdateManager with this object as its callback. Each update path ends in reloadDataTables,
 * which is followed by resource cleanup, the terms from Four33Manager and then auto-login or the
 * login buttons. A successful login shows the initial notices, and then the touch message that
 * changes scene. _canQuitByEscape is cleared while those notices are up, so the escape handler in
 * quit does nothing until their close callbacks run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Lanroto;
using Rs2.Protocol;

namespace Rs2
{
    /// <summary>
    /// Receives asset-update progress through AssetUpdateManager.ICallback. It is registered by
    /// startUpdate before the updater starts, so all the update callbacks below come back here.
    /// </summary>
    public class TitleSceneController : MonoSingleton<TitleSceneController>, AssetUpdateManager.ICallback
    {
        // -------------------------------------------
        // inner classes
        [System.Serializable]
        class UpdateInfo
        {
            /// <summary>
            /// Panel shown while assets update and while data tables load. setProgress writes the
            /// slider and label, and the callers change the message text for each phase.
            /// </summary>
            public GameObject root;
            public UISlider   progressSlider;
            public UILabel    progressLabel;
            public UILabel    message;
        }

        // -------------------------------------------
        // serialize fields

        // ui element root
        [SerializeField]
        UIRoot uiRoot;

        // version at title screen
        [SerializeField]
        UILabel version;

        // touch message
        [SerializeField]
        GameObject touchMessage;

        // login section
        [SerializeField]
        GameObject login;
        /// <summary>
        /// Holds the account id that connectAndLogin sends. setOnlineMode and tryAutoLogin fill it
        /// from the saved dev login, or clear it.
        /// </summary>
        [SerializeField]
        UIInput id;
        [SerializeField]
        UIInput password;

        /// <summary>
        /// Its value is passed to Settings.setLanguage by gevLanguageChanged, although initPublic
        /// hides it.
        /// </summary>
        [SerializeField]
        UIPopupList langPopupList;

        // logout message
        [SerializeField]
        GameObject logout;

        //login button.
        [SerializeField]
        GameObject lanrotoLoginBtn;
        /// <summary>
        /// The Facebook and Google Play buttons are the only ones showLoginButton re-enables.
        /// hideLoginButton also hides the Lanroto button, and hideAllLoginButtons hides every
        /// button in this group.
        /// </summary>
        [SerializeField]
        GameObject facebookBtn;
        [SerializeField]
        GameObject googlePlayBtn;
        [SerializeField]
        GameObject gameCenterBtn;
        [SerializeField]
        GameObject guestLoginBtn;

        //stand alone btn
        [SerializeField]
        GameObject standAloneBtn;

        // logo
        [SerializeField]
        GameObject titleLogo;

        // update information
        [SerializeField]
        UpdateInfo updateInfo;

        // message box
        [SerializeField]
        DialogMessageBox messageBox;

        // particles
        [SerializeField]
        GameObject[] titleParticles;

        // cartoon loading
        [SerializeField]
        CartoonLoading cartoonLoading;

        // -------------------------------------------
        // member variables

        bool _isOnlineMode;

        // if false, cannot exit game with escape key.
        // it prevents games from exiting before loading Dormenia, resulting in failure to display mandatory notices.
        bool _canQuitByEscape;

        // atlas materials used at title.
        HashSet<Material> _atlasMaterials;

        // truetype fonts used at title.
        HashSet<Font> _truetypeFonts;

        // -------------------------------------------
        // public methods

        // called by Bootstrap
        public override void Init()
        {
            // Runs before the editor early return, so the camera ratio is refreshed even when the
            // rest of the title setup is skipped.
            MonoSingleton<GameManager>.instance.forceUpdateCameraRatio();

            // when running from unity editor
            if (GameManager.isConnectToLiveOnEditor())
                return;

            // Divides the design height by the height the design width would need at the screen's
            // aspect. With a 1280x720 design, a 1920x1080 screen gives 720 and a scale of 1, and a
            // 2048x1536 screen gives 960 and a scale of 0.75.
            float baseScale = Common.uiHeight / ((float)Screen.height / Screen.width * Common.uiWidth);
            for (int i = 0; i < titleParticles.Length; i++)
            {
                titleParticles[i].transform.localScale = baseScale * Vector.one3;
            }

            // do public part explicitly
            initPublic();
        }

        void OnEnable()
        {
            // Takes a snapshot of the atlas materials and fonts in use, so OnDisable unloads
            // exactly this set.
            _atlasMaterials = ResourceManager.getNguiAtlasMaterials();
            _truetypeFonts = ResourceManager.getTruetypeFonts();
        }

        void OnDisable()
        {
            // Clears the message callback that initPublic installed, so Four33Manager stops
            // calling into this disabled object. The hasInstance guard keeps this from creating
            // the singleton.
            if (MonoSingleton<Four33Manager>.hasInstance())
            {
                MonoSingleton<Four33Manager>.instance.setMessageCallback(null);
            }

            ResourceManager.unloadNguiAtlasMaterials(_atlasMaterials);
            ResourceManager.unloadTruetypeFonts(_truetypeFonts);
        }

        /// <summary>
        /// Back-key handler. It is ignored while mandatory notices are pending, closes an open
        /// message box first, and only otherwise asks whether to quit.
        /// </summary>
        public void quit()
        {
            if (!_canQuitByEscape)
            {
                return;
            }

            if (messageBox.isOpen)
            {
                messageBox.backBtnAction();
                return;
            }

            GameManager.queryAndQuitApplication(messageBox);
        }

        // called by POPUP list value changed event
        public void gevLanguageChanged()
        {
            // Data tables are reloaded only when setLanguage reports a change, so picking the
            // current language again costs nothing.
            if (Settings.setLanguage(langPopupList.value))
            {
                reloadDataTables();
            }
        }

        // called by Login button click event
        public void gevLogin()
        {
            connectAndLogin();
        }
        public void gevStandAlone()
        {
            // Offline play needs an existing login. It switches GameManager to offline mode before
            // changing scene.
            if (!MonoSingleton<GameManager>.instance.isLoggedIn)
            {
                return;
            }
            MonoSingleton<GameManager>.instance.setOnlineMode(false);
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneType.CharacterSelect);
        }

        // called by Logout button click event
        public void gevLogout()
        {
            MonoSingleton<GameManager>.instance.logout();
        }

        public void gevLanrotoLogin()
        {
            // Sets the flag and shows the id entry section through setOnlineMode(true), which also
            // hides the social login buttons.
            _isOnlineMode = true;
            setOnlineMode(_isOnlineMode);
        }

        public void gevGooglePlayLogin()
        {
            MonoSingleton<GoogleService>.instance.login();
        }

        public void gevFacebookLogin()
        {
            MonoSingleton<FacebookService>.instance.login();
        }

        public void gevGameCenterLogin()
        {
        }

        public void gevGuestLogin()
        {
        }

        // called by touchMessage click event
        public void gevNextScene()
        {
            touchMessage.SetActive(false);

            // Online mode is set before the scene change so the next scene starts online. The
            // sales flag is reset afterwards for that scene to read.
            MonoSingleton<GameManager>.instance.setOnlineMode(true);
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneType.CharacterSelect);

            // reset flag for initial sales.
            Settings.setOpenSalesPopupFlag(true);
        }

        // AssetUpdateManager.ICallback implements

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void onUpdateStarted()
        {
            // Shows the update panel from 0%. Passing 0 always gets through setProgress's check,
            // which rejects lower values.
            updateInfo.root.SetActive(true);
            updateInfo.message.text = L10n.getText("txt_ui_assetupdate_check_file");
            setProgress(0f);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void onUpdateNeeded(Lanroto.UpdateInfo info, System.Action yesCallback, System.Action noCallback)
        {
            string totalSize = Gui.getSizeString(info.totalSize);

            string message = null;
            // The prompt wording depends on whether the updater is fetching the extra (voice)
            // bundles or the main asset bundles. Both show the bundle count and the readable total
            // size.
            if (MonoSingleton<AssetUpdateManager>.instance.isUpdatingExtraBundles)
            {
                message = string.Format(L10n.getText("txt_msg_voice_download"), info.numBundle, totalSize);
            }
            else
            {
                message = string.Format(L10n.getText("txt_msg_assetupdate_updatefile"), info.numBundle, totalSize);
            }

            // On Yes the update is allowed to continue and the cartoon loading overlay appears. On
            // No the updater's decline path runs and nothing is shown here.
            messageBox.showYesNo(message, (value) =>
                {
                    if (value == MessageBoxAction.Yes)
                    {
                        yesCallback();
                        showCartoonLoading(true);
                    }
                    else
                    {
                        noCallback();
                    }
                }
            );
        }

        // called before popping resoruce list window
        // if there is no bundle to update then called after updated.
        public void onUpdateCompleted(bool byUpdater)
        {
            // Only an update that actually ran shows 100% and hides the cartoon overlay. When
            // nothing was downloaded the panel is left as it was.
            if (byUpdater)
            {
                setProgress(1f);
                updateInfo.message.text = L10n.getText("txt_ui_assetupdate_complete");
                showCartoonLoading(false);
            }

            // After the extra bundles finish, the voices are recorded as downloaded. After the
            // main bundles, the voice download may start instead of the reload.
            if (MonoSingleton<AssetUpdateManager>.instance.isUpdatingExtraBundles)
            {
                Settings.setScenarioVoicesDownloaded();
            }
            else
            {
                // Returns early because the extra-bundle update was handed reloadDataTables as its
                // own completion callback.
                if (downloadScenarioVoices())
                    return;
            }

            reloadDataTables();
        }

        public void onUpdateFailed(string message)
        {
            // Any update failure ends in an OK box whose only action restarts the application.
            messageBox.showOk(message, (param) => GameManager.resetApplication());
        }

        public void onUpdating(Lanroto.UpdateInfo info)
        {
            // Fraction of the total bytes downloaded, for example 30 MB of 120 MB gives 0.25.
            float progress = (float)info.totalSizeUpdated / (float)info.totalSize;
            // A value lower than the slider shows is dropped, and the label text is then left
            // unchanged too.
            if (!setProgress(progress))
                return;

            string sizeText = string.Format("{0} / {1}",
                Gui.getSizeString(info.totalSizeUpdated), Gui.getSizeString(info.totalSize));
            updateInfo.message.text = string.Format(L10n.getText("txt_ui_assetupdate_updating"), sizeText);
        }

        public void onQueryRetry(string message, System.Action callback)
        {
            // Yes retries through the updater's callback. No quits the app during the main update,
            // but during the extra-bundle update it skips the voices and goes on to load the data
            // tables.
            queryMessage(message, (yes) =>
            {
                if (yes)
                {
                    callback();
                    return;
                }

                if (!MonoSingleton<AssetUpdateManager>.instance.isUpdatingExtraBundles)
                {
                    GameManager.quitApplication();
                    return;
                }

                reloadDataTables();
            });
        }

        // called by GameManager
        // can called on non-main thread
        public void showMessage(string msg, System.Action callback)
        {
            showMessageBox(msg, callback);
        }

        // called by GameManager
        // can called on non-main thread
        public void queryMessage(string msg, System.Action<bool> callback, string yesText = null)
        {
            showQueryMessageBox(msg, callback, yesText);
        }

        // called by GameManager
        public void lockGui(bool on)
        {
            // Locking only hides the login buttons. Unlocking shows the Facebook and Google Play
            // buttons and hides the logout object.
            if (on)
            {
                hideLoginButton();
            }
            else
            {
                showLoginButton();
            }
        }

        // called by server
        public void loginSucceeded(RS2M_LoginResult result)
        {
            // The account id and online mode are recorded before GameManager.login runs, so that
            // call sees them.
            _isOnlineMode = true;
            Singleton<Account>.instance.id = result.accountId;
            MonoSingleton<GameManager>.instance.setOnlineMode(true);

            // The id entry section and every login button are hidden once the server has accepted
            // the login.
            login.SetActive(false);

            // for android only
            androidLoginSucceeded(result);

            // go to title
            MonoSingleton<GameManager>.instance.login();

            titleLogo.SetActive(true);
            hideAllLoginButtons();

            PlatFormService.sendAdId();

            // Notices and the touch-to-start message follow after a short delay in the coroutine.
            StartCoroutine(waitAndShow433Popup());
        }

        void enableStart()
        {
            // In-app purchases are set up only after the initial notices close, just before the
            // player can touch to start.
            Singleton<InAppPurchaseManager>.instance.initialize();
            touchMessage.SetActive(true);
        }

        IEnumerator waitAndShow433Popup()
        {
            yield return new WaitForSeconds(1.2f);
            // Escape is disabled while the initial notices are open. The close callback turns it
            // back on and enables the start prompt.
            _canQuitByEscape = false;
            Four33Manager four33Manager = MonoSingleton<Four33Manager>.instance;
            four33Manager.showInitialNotices(uiRoot, () =>
            {
                _canQuitByEscape = true;

                enableStart();
            });
        }

        //! starts updating.
        void startUpdate(string updateUrl = null)
        {
            // Gets the saved voice-download flag and passes it to the updater's initialize.
            bool downloadScenarioVoices = Settings.wasScenarioVoicesDownloaded();

            string[] qualityLevels = { "normal" };

            if (Settings.getLowResolutionTextures())
            {
                // The low-resolution setting adds "low" before "normal". Otherwise only "normal"
                // is requested.
                qualityLevels = new string[] { "low", "normal" };
            }

            AssetUpdateManager updater = MonoSingleton<AssetUpdateManager>.instance;
            // The callback must be set before start, or the progress and completion events would
            // not reach this screen.
            updater.setCallback(this);
            updater.initialize(downloadScenarioVoices, qualityLevels);
            updater.start(updateUrl);
        }

        // set online mode state
        void setOnlineMode(bool isOnline)
        {
            if (isOnline)
            {
                hideLoginButton();

                Rs2AppInfo.PlatformCode platform = Settings.getAutoLoginPlatform();
                // Only the dev platform pre-fills the saved id. For any other platform the field
                // is cleared.
                if (platform == Rs2AppInfo.PlatformCode.dev)
                {
                    id.value = Settings.getAutoLoginPlatformUsn();
                }
                else
                {
                    id.value = string.Empty;
                }
            }
            else
            {
                showLoginButton();
            }

            // Shows the id entry section when online and hides it when offline.
            login.SetActive(isOnline);
        }

        // connect to server and try to login
        void connectAndLogin()
        {
            // The buttons are hidden before the id is checked, so a second click cannot start
            // another login while one is in progress.
            lockGui(true);

            string ID = id.value;
            {
                if (string.IsNullOrEmpty(ID))
                {
                    messageBox.showOk(L10n.getText("txt_ui_login_accountinfo"), null);
                    return;
                }
            }

            // Sends the typed id as both of the first two credentials, under the Lanroto platform
            // code with a "dev" prefix. The result comes back through loginSucceeded.
            PlatFormService.gameLogin("dev", Rs2AppInfo.PlatformCode.Lanroto, ID, ID, null);
        }

        void setVersionNumber()
        {
            if (version != null)
            {
                // Displays the bundle version with a "v" in front. Nothing happens when no label
                // is assigned.
                version.text = "v" + CurrentBundleVersion.version;
            }
        }

        // download scenario voices
        // return true if downloading is needed.
        bool downloadScenarioVoices()
        {
            bool wasLoggedIn = Settings.wasLoggedIn();
            bool wasDownloaded = Settings.wasScenarioVoicesDownloaded();

            // A download is needed only when the player has never logged in and the voices are not
            // yet on the device. Any earlier login skips it.
            bool needsDownload = wasLoggedIn ? false : !wasDownloaded;
            if (needsDownload)
            {
                // The slider is set to 0 directly so the new download's progress is not rejected
                // as lower than the finished main update.
                updateInfo.progressSlider.value = 0f;
                MonoSingleton<AssetUpdateManager>.instance.updateExtraBundles(reloadDataTables);
                return true;
            }

            return false;
        }

        void reloadDataTables()
        {
            // Screen dimming is off while the tables load, and the saved setting is applied again
            // only after a successful load.
            Mobile.setScreenDimming(false);
            updateInfo.root.SetActive(true);

            updateInfo.message.text = L10n.getText("txt_ui_loading_gamedata");
            setProgress(0f);
            // Loader progress goes through setProgress, so it only moves forward. On success
            // unused assets are released before resourcesLoaded, and on failure the app restarts
            // after a message.
            StartCoroutine(Singleton<DataTableLoader>.instance.reloadAllAsync(this, (progress) => setProgress(progress), (succeeded)=> 
                {
                    if (succeeded)
                    {
                        Mobile.setScreenDimmingBySettings();
                        MonoSingleton<ResourceManager>.instance.unloadUnusedAssets(()=> 
                        {
                            resourcesLoaded();
                        });
                    }
                    else
                    {
                        string message = L10n.getText("txt_msg_error_restart");
                        showMessageBox(message, () => GameManager.resetApplication());
                    }
                }));
        }

        void resourcesLoaded()
        {
            // Hides the panel and disables escape until the terms are accepted. Acceptance calls
            // readyToStart.
            _isOnlineMode = true;

            updateInfo.root.SetActive(false);

            _canQuitByEscape = false;

            // show mandatory notice and initial sales
            MonoSingleton<Four33Manager>.instance.showTerms(uiRoot, readyToStart);
        }

        void readyToStart()
        {
            // Runs when the terms are closed. It allows escape again, applies the saved language
            // once more, and then starts the login sequence.
            _canQuitByEscape = true;
            initLanauges();

            initLoginSequence();
        }

        // init language
        void initLanauges()
        {
            // Sets the current language again, which applies it without changing it.
            Settings.setLanguage(Settings.currentLanguage);
        }

        // login if auto login, otherwise show login section
        void initLoginSequence()
        {
            // The login buttons appear only when no automatic login was started.
            if (!tryAutoLogin())
            {
                showLoginButton();
            }
        }

        bool tryAutoLogin()
        {
            // A saved auto-login choice keeps its platform. A player who has never logged in is
            // sent to Facebook login instead.
            bool isAutologin = Settings.shouldLoginAuto();
            Rs2AppInfo.PlatformCode platform = Settings.getAutoLoginPlatform();

            if (!isAutologin)
            {
                isAutologin = !Settings.wasLoggedIn();
                if (isAutologin)
                {
                    platform = Rs2AppInfo.PlatformCode.Facebook;
                }
            }

            if (!isAutologin)
                return false;

            // Facebook and googlePlus logins start through their services and report success. dev
            // needs a saved id, and any other platform falls back to the buttons.
            if (platform == Rs2AppInfo.PlatformCode.Facebook)
            {
                MonoSingleton<FacebookService>.instance.login();
                return true;
            }
            else if (platform == Rs2AppInfo.PlatformCode.googlePlus)
            {
                MonoSingleton<GoogleService>.instance.login();
                return true;
            }

            if (platform != Rs2AppInfo.PlatformCode.dev)
                return false;

            string usn = Settings.getAutoLoginPlatformUsn();
            if (string.IsNullOrEmpty(usn))
            {
                return false;
            }

            // Fills in the saved id so connectAndLogin reads it the same way as a typed one.
            id.value = usn;
            connectAndLogin();
            return true;
        }

        bool setProgress(float progress)
        {
            // Zero always passes, which resets the bar. Any other value below the current slider
            // is rejected and false is returned, so callers can skip the text update.
            if (progress > 0f && progress < updateInfo.progressSlider.value)
                return false;

            updateInfo.progressSlider.value = progress;
            // Rounds up to a whole percent, so 0.421 shows as 43% and 1.0 shows as 100%.
            updateInfo.progressLabel.text = string.Format("{0}%", Mathf.CeilToInt(progress * 100f));

            if (null != cartoonLoading)
            {
                // The cartoon overlay, when assigned, follows the same value as the slider.
                cartoonLoading.updateProgressBar(progress);
            }
            return true;
        }

        void showMessageBox(string msg, System.Action callback)
        {
            // hide dormenia notice before show dlg.
            Four33Notice.hide();
            // Both boxes hide the on-screen notice first so the native popup is not covered by it.
            CommonMessageBox.showNativeOkPoup(msg, callback);
        }

        void showQueryMessageBox(string msg, System.Action<bool> callback, string yesText = null)
        {
            // hide dormenia notice before show dlg.
            Four33Notice.hide();
            // The wrapper passes the popup's yes/no result straight to the caller. The optional
            // yesText replaces the Yes label.
            CommonMessageBox.showNativeYesNoPoup(msg,
                (action) =>
                {
                    callback(action);
                }, null, yesText);
        }

        void initPublic()
        {
            // disable all unused objects at public side
            // because we don't have online mode at the momment.

            touchMessage.SetActive(false);
            // Hides the objects that later steps show on demand, such as the touch message, the
            // update panel and the logo.
            langPopupList.gameObject.SetActive(false);
            updateInfo.root.SetActive(false);

            guestLoginBtn.SetActive(false);
            standAloneBtn.SetActive(false);

            logout.SetActive(false);
            titleLogo.SetActive(false);
            setVersionNumber();

            // Four33Manager messages are routed through this screen's native popup until OnDisable
            // clears the callback.
            MonoSingleton<Four33Manager>.instance.setMessageCallback((msg, callback) => showMessageBox(msg, callback));

            // The update URL from checkUDW is passed to startUpdate, which starts the whole
            // update, reload and login sequence.
            MonoSingleton<Four33Manager>.instance.checkUDW(true, (updateUrl) =>
            {
                startUpdate(updateUrl);
            });
        }

        void showCartoonLoading(bool value)
        {
            // The overlay is optional, and nothing happens when it is not assigned.
            if (null == cartoonLoading)
            {
                return;
            }

            cartoonLoading.show(value);
        }

        void hideAllLoginButtons()
        {
            // Used after a login succeeds, this hides every login-related button, including the
            // Game Center, guest and standalone ones.
            lanrotoLoginBtn.SetActive(false);
            googlePlayBtn.SetActive(false);
            gameCenterBtn.SetActive(false);
            facebookBtn.SetActive(false);
            guestLoginBtn.SetActive(false);
            standAloneBtn.SetActive(false);
        }

        void hideLoginButton()
        {
            // Hides only the three buttons that showLoginButton or setup may have shown. The other
            // buttons keep their state.
            lanrotoLoginBtn.SetActive(false);
            googlePlayBtn.SetActive(false);
            facebookBtn.SetActive(false);
        }

        void showLoginButton()
        {
            // The Lanroto button is not re-enabled here, and the logout object is hidden again.
            googlePlayBtn.SetActive(true);
            facebookBtn.SetActive(true);
            logout.SetActive(false);
        }

        void androidLoginSucceeded(RS2M_LoginResult result)
        {
            // Sends the push registration id after login. The login result is not used.
            MonoSingleton<GoogleService>.instance.sendGcmId();
        }
    }
}
