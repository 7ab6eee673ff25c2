/*
 * Runs a loading screen that persists across scene loads, with a progress bar, a percent label, a
 * background texture and a localized tip chosen by stage type. Init shows zero and waits for a
 * main camera before turning off its own audio listener. After sceneLoaded, progress creeps up
 * each frame. The static hide stops that creep, fills the bar over 5 or 15 frames, destroys the
 * screen, then runs the callback. Shown values sit 0.2 below the raw input, so the coroutines add
 * 0.2 back before passing values in.
 */
using System;
using UnityEngine;

namespace Rs2
{
    public class LoadingSceneController : MonoSingleton<LoadingSceneController>
    {

        #region inspector variables
        [SerializeField]
        private UIProgressBar progressBar;
        [SerializeField]
        private UILabel progressText;
        [SerializeField]
        private UITexture background;
        [SerializeField]
        private UILabel tip;
        #endregion
        
        #region local variables
        private Coroutine _fakeProgress;
        /// <summary>
        /// Static so hide can see that a hide is already running; OnDisable clears it so a later
        /// instance can hide again.
        /// </summary>
        private static Coroutine _hideCoroutine;
        #endregion
        
        #region local functions
        public override void Init()
        {
            // Keeps the screen through scene loads until doHideLater destroys it.
            DontDestroyOnLoad(this);

            MonoSingleton<GameManager>.instance.forceUpdateCameraRatio();

            setProgress(0.0f);

            base.StartCoroutine(doCheckOtherMainCamera());
        }
        
        private void OnDisable()
        {
            _hideCoroutine = null;
        }

        public static void hide(Action callback = null)
        {
            // With no instance, or a hide already under way, the callback runs at once instead of
            // after the fill.
            if (!hasInstance() || _hideCoroutine != null)
            {
                if (callback == null)
                    return;
                callback();
                return;
            }

            var instance = MonoSingleton<LoadingSceneController>.instance;
            _hideCoroutine = instance.StartCoroutine(instance.doHideLater(callback));
        }

        public void loadTip(StageType.Value stageType)
        {
            var loadingTipTemplateBy = BaseDataTable<LoadingTipTable, LoadingTipTemplate, DataCode.Value>.instance.getTemplateByStageType(stageType);
            if (loadingTipTemplateBy == null)
                return;

            string texture;
            // Daily dungeons take a background from the current scene's nation; other stages use
            // the texture named in the tip entry.
            if (stageType == StageType.Value.DailyDungeon)
            {
                texture = this.getElementalLoadingBG();
            }
            else
                texture = loadingTipTemplateBy.entry.texture;

            background.mainTexture = MonoSingleton<ResourceManager>.instance.loadLoadingTipTexture(texture);
            tip.text = L10n.getDataCodeName(loadingTipTemplateBy.loadingTipCode);
        }

        public void setProgress(float progress)
        {
            // A raw value of 0.2 or less shows 0%, 0.75 shows 0.55 as "55%", and 1.2 or more shows
            // 100%.
            progress = Mathf.Clamp(progress - 0.2f, 0.0f, 1f);
            this.progressBar.value = progress;
            this.progressText.text = string.Format("{0}%", (object) Mathf.CeilToInt(progress * 100f));
        }

        public void sceneLoaded()
        {
            this._fakeProgress = base.StartCoroutine(this.doFakeProgress());
        }

        private string getElementalLoadingBG()
        {
            StageNation nation = SceneCode.getNation(MonoSingleton<SceneManager>.instance.currentSceneCode);
            switch (nation)
            {
                case StageNation.DailyNeutral:
                    return "tip_dailydungeon_Neutral";
                case StageNation.DailyFire:
                    return "tip_dailydungeon_Fire";
                case StageNation.DailyWater:
                    return "tip_dailydungeon_Water";
                case StageNation.DailyWind:
                    return "tip_dailydungeon_Wind";
                case StageNation.DailyEarth:
                    return "tip_dailydungeon_Earth";
                case StageNation.DailyLight:
                    return "tip_dailydungeon_Light";
                case StageNation.DailyDarkness:
                    return "tip_dailydungeon_Dark";
                default:
                    return string.Empty;
            }
        }
        #endregion

        #region coroutine

        private System.Collections.IEnumerator doFakeProgress()
        {
            // Adding 0.2 back continues from the shown value; at 0.01 a frame it takes about 100
            // frames from empty to full, and it runs until doHideLater stops it.
            var progress = this.progressBar.value + 0.2f;
            while (true)
            {
                progress += 0.01f;
                this.setProgress(progress);
                yield return (object) null;
            }
        }
        private System.Collections.IEnumerator doHideLater(Action callback)
        {
            if(_fakeProgress!=null)
                StopCoroutine(_fakeProgress);
            _fakeProgress = null;

            // Example: shown 0.4 over 15 frames gives from 0.6 and by 0.6, so frame i sets raw 0.6
            // + 0.04(i+1), ending at 1.2, which shows as full.
            var from = progressBar.value + 0.2f;
            var by = 1-progressBar.value;
            // A hide with no callback fills in 5 frames; one with a callback takes 15.
            var frames = callback == null ? 5 : 15;
            for (var i=0; i<frames; i++)
            {
                var progress = from + (i+1)/(float)frames*by;
                setProgress(progress);
                yield return null;
            }

            Destroy(this.gameObject);
            MonoSingleton<LoadingSceneController>.destroy();

            if (callback!=null)
            {
                callback.Invoke();
            }
        }

        private System.Collections.IEnumerator doCheckOtherMainCamera()
        {
            var audioListener = this.GetComponentInChildren<AudioListener>();
            // Checks once a frame until Camera.main is not null, then disables the listener found
            // under this screen.
            do
            {
                yield return null;
            }
            while (!(Camera.main != (UnityEngine.Object) null));

            audioListener.enabled = false;
        }

        #endregion
    }
}
