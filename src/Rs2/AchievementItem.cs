/*
 * Shows one achievement row: its title, a progress bar with a count, and whichever of the
 * in-progress, claimable or claimed visuals applies. update reads progress from the account's
 * achievement manager. checkStatus then turns the info's completed and rewarded flags into the
 * status that updateStatus and gevAcquire read. Pressing the claim button raises buttonPressed
 * with the row's code, but only while the achievement is completed and not yet rewarded.
 */
namespace Rs2
{
    using System;
    using UnityEngine;
    using Mathf = UnityEngine.Mathf;
    using Debug = UnityEngine.Debug;
    public class AchievementItem : MonoBehaviour
    {
        public event Action<DataCode.Value> buttonPressed;

        public GUIAchievementItem guiLinker;
        private DataCode.Value _achivementCode;

        /// <summary>
        /// Stays None until update runs with a valid code, so gevAcquire ignores presses before
        /// then.
        /// </summary>
        private AchievementStatus status = AchievementStatus.None;


        void checkStatus(AchievementInfo info)
        {
            // Not completed is Ing, completed but unrewarded is Cleared, and completed and
            // rewarded is Rewarded.
            if (!info.isCompleted)
            {
                status = AchievementStatus.Ing;
                return;
            }
            if (!info.isRewarded)
            {
                status = AchievementStatus.Cleared;
                return;
            }
            status = AchievementStatus.Rewarded;
        }

        void updateStatus(AchievementInfo info)
        {
            if (info == null) return;

            guiLinker.ing.SetActive(status == AchievementStatus.Ing);
            bool status_rewarded = status == AchievementStatus.Rewarded;
            guiLinker.clear.SetActive(status == AchievementStatus.Cleared);
            guiLinker.clearAfter.SetActive(status_rewarded);

            var btnClear = guiLinker.clear.GetComponent<UIButton>();
            if (btnClear != null)
                btnClear.isEnabled = !status_rewarded;
            // Matches the Cleared status, since both come from completed and not rewarded.
            guiLinker.clearedNew.SetActive(info.isCompleted && !info.isRewarded);

            // The description sits inside a color tag that changes once rewarded, and [-] closes
            // the tag.
            guiLinker.rewardText.text = string.Format("[{0}]{1} + {2}[-]", status_rewarded ? "50FF25FF" : "FFFFFFFF", L10n.getDataCodeDesc(this._achivementCode), L10n.getDataCodeSubDesc(this._achivementCode));
        }

        public void update(AchievementInfo info)
        {
            int value = 0;
            int target = 0;

            //update achievement code
            _achivementCode = info.achievementCode;

            // An invalid code returns before any text, progress or status changes, so the row
            // keeps its earlier display.
            if (!DataCode.isValid(_achivementCode)) return;
            this.guiLinker.title.text = L10n.getDataCodeName(_achivementCode);

            target = (int)info.target_count;
            // Type 5 passes target_value to the manager and keeps target_count as the goal. Other
            // types pass 0 and use target_value as the goal.
            switch (info.targetType)
            {
                case 5:
                    value = Singleton<Account>.instance.achieveMgr.GetAchievementTypeValue((AchievementTargetType)info.targetType, (int)info.target_value);
                    break;
                default:
                    value = Singleton<Account>.instance.achieveMgr.GetAchievementTypeValue((AchievementTargetType)info.targetType, 0);
                    target = (int)info.target_value;
                    break;
            }

            // Clamping keeps the bar no more than full: value 12 with target 10 shows 1.0 and "10
            // / 10".
            if (target < value)
                value = target;
            guiLinker.progress.value = (float)value / (float)target;
            guiLinker.progressText.text = string.Format("{0} / {1}", L10n.toIntString(value), L10n.toIntString(target));

            //check status
            checkStatus(info);
            updateStatus(info);
        }

        //////////////////////////
        // GUI-event
        /////////////////////////

        public void gevAcquire()
        {
            if (this.status == AchievementStatus.Ing)
                return;
            if (status != AchievementStatus.Cleared)
                return;
            if (buttonPressed != null) buttonPressed(_achivementCode);
        }

        enum AchievementStatus
        {
            None,
            Ing,
            Cleared,
            Rewarded,
        }
    }
}
