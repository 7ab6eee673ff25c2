/*
 * Loads a total-war HUD prefab under the main HUD's UIRoot and forwards calls to its ready and
 * play panels. Starting the cut scene also starts a coroutine that copies the current game mode's
 * ally and enemy HP rates to the play panel every frame. roundFinished clears the coroutine
 * handle, which lets that loop make one last update and end.
 */
using System.Collections;
using UnityEngine;

namespace Rs2
{
    public class HudTotalWarController : MonoBehaviour
    {
        [SerializeField]
        private GUITotalWarReady guiReady;

        [SerializeField]
        private GUITotalWarPlay guiPlay;

        /// <summary>
        /// These properties read straight from guiPlay, so that serialized field must be assigned.
        /// </summary>
        public UILabel playTime
        {
            get { return guiPlay.playTime; }
        }

        public SupporterPortrait[] allies
        {
            get { return guiPlay.allies; }
        }

        public SupporterPortrait[] enemies
        {
            get { return guiPlay.enemies; }
        }

        private Coroutine _stateCoroutine;

        public static HudTotalWarController instance { get; private set; }

        /// <summary>
        /// Returns null and leaves instance unchanged if the prefab is missing. Otherwise each call
        /// adds a new child and repoints instance at it.
        /// </summary>
        public static HudTotalWarController load()
        {
            GameObject prefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab("hud_totalwar");
            if (prefab == null)
            {
                return null;
            }

            UIRoot root = MonoSingleton<HudController>.instance.GetComponentInChildren<UIRoot>();
            var go = NGUITools.AddChild(root.gameObject, prefab);

            instance = go.GetComponent<HudTotalWarController>();
            return instance;
        }

        public void showGUI(bool on)
        {
            guiPlay.showGUI(on);
        }

        public void setAccountNames(string allyName, string enemyName)
        {
            guiPlay.setAccountNames(allyName, enemyName);
        }

        public void playStartCutScene()
        {
            // 盤面を非表示
            guiReady.hideGameObjects();

            guiReady.ready(true);

            guiReady.updateRound();

            // コルーチンいるの確認
            if (_stateCoroutine != null)
            {
                StopCoroutine(_stateCoroutine);
            }

            _stateCoroutine = StartCoroutine(doUpdateState());
        }

        public void stopStartCutScene()
        {
            guiReady.ready(false);
        }

        public void startFeverTime()
        {
            // フィーバー演出
            AlertMessage.showBottomMessage(L10n.getText("txt_msg_totalwar_fever_effects"), Colors.alertFeverEffectColor, 1f);

            guiPlay.showFever(true, this);
        }

        public void stopFeverTime()
        {
            guiPlay.showFever(false, this);
        }

        public void roundFinished(PlayResult result)
        {
            // Only clears the handle; the coroutine sees null on its next loop check, updates once
            // more and then finishes.
            if (null != _stateCoroutine)
            {
                _stateCoroutine = null;
            }

            guiPlay.updateRoundResult(result, this);
        }

        public Animation getStartAnimation()
        {
            return guiReady.getStartAnimation();
        }

        private void updateTotalHpBars()
        {
            // currentGameMode must stay set for as long as doUpdateState runs.
            GameMode gameMode = MonoSingleton<PlayManager>.instance.currentGameMode;
            float allyRemainedHpRate = gameMode.getAllyRemainedHpRate();
            float enemyRemainedHpRate = gameMode.getEnemyRemainedHpRate();

            guiPlay.updateState(allyRemainedHpRate, enemyRemainedHpRate);
        }

        private IEnumerator doUpdateState()
        {
            // 初回
            updateTotalHpBars();
            yield return null;

            while (_stateCoroutine != null)
            {
                updateTotalHpBars();
                yield return null;
            }

            updateTotalHpBars();
            yield return null;
        }
    }
}
