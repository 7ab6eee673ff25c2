/*
 * Handles the dialog panel's button and toggle events: skip, next, reward close and the auto-play
 * toggle. Skip and next do nothing until startDialog has shown the first line and set _isStarted.
 * Both stop any playing voice before they move on. Next and the toggle cancel the pending
 * auto-advance coroutine first, so only one timed advance can be waiting at a time.
 */
using UnityEngine;
using Rs2;
using Schemas;
using Rs2.Protocol;

namespace Rs2
{
    public partial class DialogEventController : MonoBehaviour
    {
        #region Event Functions

        // 대사 넘기기 스킵 버튼
        public void gevSkip()
        {
            if (false == _isStarted)
            {
                return;
            }

            guiLinkers.skip.SetActive(false);

            MonoSingleton<AudioManager>.instance.stopVoices();

            // Skip runs the reward step first; when it reports that a reward popup is showing,
            // finishing is left to gevRewardClose.
            if (rewardEvent != null && rewardEvent())
                return;

            finishDialog();
        }

        // 대사 넘기기 다음 버튼
        public void gevNext()
        {
            if (false == _isStarted)
            {
                return;
            }

            // During a continuous battle, pages are turned by the timer in updateContinuousBattle,
            // so manual next presses are ignored.
            if (MonoSingleton<ContinuousBattleManager>.hasInstance() && MonoSingleton<ContinuousBattleManager>.instance.isContinuousBattle())
                return;

            if (null != _waitAndNextDialogCoroutine)
            {
                StopCoroutine(_waitAndNextDialogCoroutine);
                _waitAndNextDialogCoroutine = null;
            }

            MonoSingleton<AudioManager>.instance.stopVoices();

            nextDialog();
        }

        public void gevRewardClose()
        {
            finishDialog();
        }

        public void gevSetAutoPlay() //오토 토글
        {
            if (!MonoSingleton<SessionManager>.instance.isLoggedIn)
                return;

            // The setting is saved before the timer restarts, so updateDialog reads the new value
            // on later lines.
            Singleton<AccountSettingManager>.instance.setting.scenarioAutoPlay = guiLinkers.autoPlayToggle.value;
            Singleton<AccountSettingManager>.instance.save(false);

            if (null != _waitAndNextDialogCoroutine)
            {
                StopCoroutine(_waitAndNextDialogCoroutine);
                _waitAndNextDialogCoroutine = null;
            }

            if (Singleton<AccountSettingManager>.instance.setting.scenarioAutoPlay && false == isTutorialDialog())
                _waitAndNextDialogCoroutine = StartCoroutine(waitAndNextDialog());
        }

        #endregion Event Functions
    }
}
