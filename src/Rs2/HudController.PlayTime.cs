/*
 * Runs the HUD play-time clock as a coroutine that polls PlayManager every 0.1 seconds until play
 * finishes, and shows the multi-play raid result menu. When the mode's limit is positive, the
 * clock counts down from it, and it calls playTimeout once the remaining time drops below zero.
 * Otherwise it counts elapsed time up. In duals and total-war scenes it writes to that HUD's label
 * instead.
 */
using System.Collections;
using UnityEngine;
using Rs2.Multi;

namespace Rs2
{
    public partial class HudController : MonoSingleton<HudController>
    {
        private IEnumerator updatePlayTime()
        {
            PlayManager playManager = MonoSingleton<PlayManager>.instance;
            int limitTime = playManager.currentGameMode.getPlayLimitTime();
            bool applyRankColor = playManager.currentGameMode.shouldApplyClearRankColor();
            WaitForSeconds wait = new WaitForSeconds(0.1f);
            UILabel label = playTime;
            SceneManager sceneManager = MonoSingleton<SceneManager>.instance;
            if (sceneManager.isTower)
            {
                tcPlayTime.enabled = true;
                hourGlass.spriteName = "BT_Timeout";
            }
            else
            {
                tcPlayTime.enabled = false;
                hourGlass.spriteName = "BT_Timer";
            }
            if (sceneManager.isDuals)
            {
                label = HudPvPController.instance.playTime;
            }
            else if (sceneManager.isTotalWar)
            {
                label = HudTotalWarController.instance.playTime;
            }
            // Starting at -1 forces a draw on the first pass for any non-negative time.
            int lastTime = -1;
            while (!playManager.isFinished)
            {
                int elapsed = playManager.getPlayTime();
                int time = elapsed;
                if (limitTime > 0)
                {
                    time = limitTime - elapsed;
                    // A remaining time of exactly 0 still shows 00:00, and the timeout fires on a
                    // later poll once the limit is exceeded.
                    if (time < 0)
                    {
                        playManager.playTimeout();
                        yield break;
                    }
                }
                // The label, rank color and game mode are updated only when the shown second
                // changes, not on every 0.1-second poll.
                if (time != lastTime)
                {
                    // For example, 3725 gives 1 hour, (3725-3600)/60 = 2 minutes and 5 seconds,
                    // shown as 01:02:05, while 125 shows as 02:05.
                    int hours = time / 3600;
                    int minutes = (time - hours * 3600) / 60;
                    int seconds = time % 60;
                    if (hours > 0)
                    {
                        label.text = string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
                    }
                    else
                    {
                        label.text = string.Format("{0:00}:{1:00}", minutes, seconds);
                    }
                    if (applyRankColor)
                    {
                        label.color = getClearRankColor(time);
                    }
                    lastTime = time;
                    playManager.currentGameMode.timeElapsed(time);
                }
                yield return wait;
            }
        }

        private IEnumerator multiPlayRaidResultProcess(Rs2.Multi.RaidReward.PersonalReward reward)
        {
            createResultMenus();
            // Waits one frame after createResultMenus before activating and filling the menu.
            yield return null;
            _clearResultMenuObject.SetActive(true);
            _clearResultMenu.setDimAlphaZero();
            _clearResultMenu.updateRewardMultiPlayRaid(reward);
            _clearResultMenu.storeLevel();
        }
    }
}
