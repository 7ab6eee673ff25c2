/*
 * Displays one tower entry in a tower selection list and turns its button presses into events.
 * setData stores the template and rebuilds the widgets through updateContents, which picks one of
 * three layouts: no scene, level-locked, or open with the top-floor reward. A coroutine held in
 * _resetTimeCoroutine keeps the reset button's ready or waiting look in step with server time, and
 * starting a new one stops the old one first. The button handlers raise eventEnterTower or
 * eventResetFloor with the tower id taken from the template's tower code, and gevResetFloor first
 * repeats the reset checks and asks for confirmation.
 */
using System.Collections;
using UnityEngine;

namespace Rs2
{
    public class FiveTowerItem : MonoBehaviour
    {
        [SerializeField]
        private GUIFiveTower guiLinker;

        /// <summary>
        /// Both events start with an empty handler, so raising them needs no null check even when
        /// nothing has subscribed.
        /// </summary>
        public event System.Action<int> eventEnterTower = (towerId) => { };
        public event System.Action<int> eventResetFloor = (towerId) => { };

        /// <summary>
        /// Set by setData and read by updateContents and the button handlers, so setData has to run
        /// before any button is pressed.
        /// </summary>
        private TowerTemplate towerTemplate;

        private Coroutine _resetTimeCoroutine;

        public void setData(TowerTemplate template)
        {
            towerTemplate = template;
            updateContents();
        }

        private void updateContents()
        {
            DataCode.Value towerCode;
            int maxClearedFloor;
            string towerImageName;
            ushort openLvLimit;
            bool overLimitLevel;
            int towerID, maxFloor;
            DataCode.Value itemDataCode;
            TowerTemplate rTemplate;
            DataCode.Value rewardCode;

            towerCode = towerTemplate.towerCode;
            guiLinker.towerTitle.text = L10n.getDataCodeName(towerCode);
            // The description panel starts hidden on every refresh, and gevToggleDesc opens it.
            guiLinker.objectDesc.SetActive(false);

            // A template with sceneCode 0 gets a disabled enter button and no lock or description
            // button, and the method returns before the progress, texture, reset timer or reward
            // are touched.
            if(towerTemplate.sceneCode == 0)
            {
                guiLinker.buttonEnter.isEnabled = false;
                guiLinker.buttonDesc.SetActive(false);
                guiLinker.lockRoot.SetActive(false);
                return;
            }

            maxClearedFloor = Singleton<Account>.instance.clearedTowersManager.getMaxClearedFloor(towerTemplate);
            guiLinker.progressingFloor.text = string.Format(L10n.getText("txt_ui_tower_floor_progress"), maxClearedFloor);
            startUpdateResetButton(maxClearedFloor);

            guiLinker.towerDesc.text = L10n.getDataCodeDesc(towerCode);
            towerImageName = string.Format("FTower_{0}", TowerCode.getTowerId(towerCode));
            guiLinker.towerTexture.mainTexture = MonoSingleton<ResourceManager>.instance.loadTowerTexture(towerImageName);

            openLvLimit = towerTemplate.levelLimit;
            // Reaching the limit exactly unlocks the tower: with levelLimit 20, an avatar at level
            // 20 gets the enabled enter button and the reward, while one at level 19 sees the lock
            // with the limit text.
            overLimitLevel = Singleton<Account>.instance.activeAvatar.currentLevel >= openLvLimit;
            guiLinker.buttonDesc.SetActive(overLimitLevel);
            guiLinker.buttonEnter.isEnabled = overLimitLevel;
            guiLinker.lockRoot.SetActive(!overLimitLevel);
            guiLinker.lockLevel.text = string.Format(L10n.getText("txt_ui_open_level_limit"), openLvLimit);
            guiLinker.rewardRoot.SetActive(overLimitLevel);

            if(!overLimitLevel)
            {
                return;
            }

            towerID = towerTemplate.towerID;
            // The reward shown comes from the highest floor: the tower id and its max floor are
            // packed back into a tower code to look up that floor's template.
            maxFloor = BaseDataTable<TowerTable, TowerTemplate, DataCode.Value>.instance.getMaxFloor(towerID);
            itemDataCode = TowerCode.makeTowerCode((ushort)towerID, (byte)maxFloor);
            rTemplate = BaseDataTable<TowerTable, TowerTemplate, DataCode.Value>.instance.getTemplate(itemDataCode);
            rewardCode = rTemplate.reward_code;

            guiLinker.rewardIcon.atlas = ContentHelper.Item.getAtlas(rewardCode);
            guiLinker.rewardIcon.spriteName = ContentHelper.Item.getIconName(rewardCode);
            guiLinker.rewardTitle.text = L10n.getText("txt_ui_top_floor_reward");
            guiLinker.rewardDesc.text = L10n.getDataCodeName(rewardCode);
        }

        /// <summary>
        /// Stops any running reset-button coroutine and forgets it, so only one poll loop drives
        /// the buttons at a time.
        /// </summary>
        private void clearResetTimeCoroutine()
        {
            if (_resetTimeCoroutine != null)
            {
                StopCoroutine(_resetTimeCoroutine);
            }

            _resetTimeCoroutine = null;
        }

        private void startUpdateResetButton(int maxClearedFloor)
        {
            clearResetTimeCoroutine();
            _resetTimeCoroutine = StartCoroutine(updateResetButton(maxClearedFloor));
        }

        private void showResetButton(bool value)
        {
            // Index 0 is the waiting variant and index 1 is the ready variant, and exactly one of
            // them is active.
            guiLinker.resetButton[0].SetActive(!value);
            guiLinker.resetButton[1].SetActive(value);
        }

        private IEnumerator updateResetButton(int maxClearedFloor)
        {
            // With one floor or none cleared there is nothing to reset, so the waiting variant
            // stays and the coroutine ends at once; gevResetFloor applies the same test.
            if (1 >= maxClearedFloor)
            {
                showResetButton(false);
                yield break;
            }

            System.DateTime maxClearedTime = Singleton<Account>.instance.clearedTowersManager.resetTowerTime;
            // The deadline is computed once when the coroutine starts, so a later change to
            // resetTowerTime only shows after setData runs again.
            System.DateTime resetTimeToServerTime = maxClearedTime.AddSeconds(PropertyTable.towerFloorResetTermSec);
            System.DateTime localTime = System.DateTime.MinValue.ToLocalTime();

            while (true)
            {
                System.TimeSpan dt = resetTimeToServerTime - TimeManager.serverTime;

                // A reset time equal to DateTime.MinValue converted to local time counts as ready
                // straight away. Otherwise the loop checks every quarter second until server time
                // passes the deadline, then shows the ready variant and stops.
                if (localTime == maxClearedTime || dt.TotalSeconds <= 0)
                {
                    showResetButton(true);
                    yield break;
                }

                showResetButton(false);

                yield return new WaitForSeconds(0.25f);
            }
        }

        public void gevToggleDesc()
        {
            bool yesOrNo = guiLinker.objectDesc.activeSelf;
            guiLinker.objectDesc.SetActive(!yesOrNo);
            // The description button is visible only while the panel is hidden, so the two swap on
            // each press.
            guiLinker.buttonDesc.SetActive(yesOrNo);
        }

        public void gevEnterTower()
        {
            this.eventEnterTower(TowerCode.getTowerId(towerTemplate.towerCode));
        }

        public void gevResetFloor()
        {
            int maxClearedFloor;
            Account account = Singleton<Account>.instance;
            DataCode.Value towerCode;
            System.DateTime maxClearedTime;
            System.TimeSpan dt;
            string remainTime;

            maxClearedFloor = account.clearedTowersManager.getMaxClearedFloor(towerTemplate);
            if (1 >= maxClearedFloor)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_tower_floor_can_not_reset_by_min_floor"));
                return;
            }

            maxClearedTime = account.clearedTowersManager.resetTowerTime;
            System.DateTime overCheckTomorrow = maxClearedTime.AddSeconds(PropertyTable.towerFloorResetTermSec);
            dt = overCheckTomorrow - TimeManager.serverTime;

            // While the deadline is still ahead, the player only gets the remaining time. At 30
            // hours left the day format gets 1, 6 and the minutes; at 5 h 3 min 10 s the hour
            // format gets 5, 3 and 10.
            if (0 < dt.TotalSeconds)
            {
                if(24f <= dt.TotalHours)
                {
                    remainTime = string.Format(L10n.getText("txt_ui_time_type_02"), dt.Days, dt.Hours, dt.Minutes);
                }
                else
                {
                    remainTime = string.Format(L10n.getText("txt_ui_time_type_03"), dt.Hours, dt.Minutes, dt.Seconds);
                }

                MonoSingleton<CommonMessageBox>.instance.showOk(string.Format(L10n.getText("txt_msg_tower_floor_cant_reset"), remainTime));
                return;
            }

            towerCode = towerTemplate.towerCode;
            // Only a Yes answer raises eventResetFloor, and the template is read again inside the
            // callback when the dialog closes.
            MonoSingleton<CommonMessageBox>.instance.showYesNo(string.Format(L10n.getText("txt_msg_tower_floor_reset"), L10n.getDataCodeName(towerCode)), delegate(MessageBoxAction actionType)
            {
                if (actionType == MessageBoxAction.Yes)
                {
                    this.eventResetFloor(TowerCode.getTowerId(towerTemplate.towerCode));
                }
            });
        }
    }
}
