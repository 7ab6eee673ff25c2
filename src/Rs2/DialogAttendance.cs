/*
 * Shows attendance reward books and their reward popups as a dialog whose close steps through
 * stages. On activation, account flags choose between showing an event book or the main book, or
 * showing the main book alone with popups suppressed. Each closeDialogMenu call advances one
 * stage: it hides an open event book and pops that day's reward, then pops the main book's day
 * reward, and only after that hides the main book and closes the base dialog. Popups are started
 * by coroutines that wait one frame, and their close callbacks lead to the main book, the
 * continuous-attendance popup or the close itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Rs2 {

    public class DialogAttendance : DialogBase {
        /// <summary>
        /// The 14-day layout is only used for the main book; the 3, 5 and 7 day books serve as
        /// either main or event book, chosen by the group's days type.
        /// </summary>
        [SerializeField] MainAttendanceBook attendance14Days;
        [SerializeField] MiniAttendanceBook attendance3Days;
        [SerializeField] MiniAttendanceBook attendance5Days;
        [SerializeField] MiniAttendanceBook attendance7Days;

        /// <summary>
        /// Reward list of whichever book was shown last; each show overwrites it, and day N's
        /// reward sits at index N-1.
        /// </summary>
        private List<AttendanceRewardTemplate> _rewardTemplates;

        /// <summary>
        /// Non-null while an event book is open; closeDialogMenu checks it first and
        /// closeEventAttendance clears it.
        /// </summary>
        AttendanceBook _eventAttendanceBook;
        AttendanceBook _mainAttendanceBook;

        /// <summary>
        /// False until the main day reward popup has been handled; while false, closeDialogMenu
        /// starts that popup instead of closing.
        /// </summary>
        bool _popupDisplayed = false;
        /// <summary>
        /// Day from the last attendance record of the book shown most recently, read again by the
        /// close stages to pick the reward.
        /// </summary>
        int _accruedAttendanceDay = 0;

        /// <summary>
        /// Set when the account says the menu need not be shown; it stops both close stages from
        /// starting reward popups.
        /// </summary>
        bool _alreadyRecieved = false;

        GameObject _rewardPopupObject;
        AttendanceAndPvPReward _rewardPopup;
        /// <summary>
        /// Holds the running popup coroutine; each starter stops it first so only one runs at a
        /// time.
        /// </summary>
        Coroutine _popAttendanceRewardCoroutine;

        public override void onActivateDialogMenu() {
            base.onActivateDialogMenu();

            if(!Singleton<Account>.instance.shouldShowAttendanceMenu) {
                _alreadyRecieved = true;

                _popupDisplayed = true;

                // With both flags set, the first close hides this book and closes the dialog
                // without any popup.
                showMainAttendanceBook();
            }
            else {
                checkEventAttendance();

                Singleton<Account>.instance.attendanceMenuChecked();
            }
        }


        public override void closeDialogMenu() {
            // First stage: an open event book is closed and its reward popup started, and the
            // dialog stays open.
            if(null != _eventAttendanceBook) {
                closeEventAttendance();
                return;
            }

            // Second stage: the main day reward popup. showMainAttendancePop may call back here
            // after setting _popupDisplayed, which then falls through to the final stage.
            if(!_popupDisplayed) {
                showMainAttendancePop();
                return;
            }

            // Final stage: hides the main book before the base dialog closes.
            if(null != _mainAttendanceBook) {
                _mainAttendanceBook.gameObject.SetActive(false);
                _mainAttendanceBook = null;
            }

            base.closeDialogMenu();
        }



        public void showEventAttendanceBook() {
            DataCode.Value code;
            // Index 0 builds a code for the event group, used only to look up its days type; the
            // rewards come from the record's group below.
            code = AttendanceRewardCode.getMakeCode(Singleton<Account>.instance.attendanceEventGroup, 0);

            AttendanceRewardGroupTemplate groupTemplate = AttendanceRewardGroupTable.instance.getTemplate(code);
            uint groupIndex;
            // The block runs once, reading the last event record for the day and reward group.
            do {
                Rs2.Protocol.AttendanceEventReward attendanceEventReward = Singleton<Account>.instance.getLastAttendanceEventRecord();
                _accruedAttendanceDay = attendanceEventReward.day;

                groupIndex = (uint)attendanceEventReward.group;
            } while (false);


            _rewardTemplates = AttendanceRewardTable.instance.getGroup(groupIndex);

            activeEventAttendanceBook(groupTemplate.daysType);

            // The event book gets false for already received, plus zeros and false for the
            // continuous values.
            _eventAttendanceBook.setAttendanceBook(_rewardTemplates, code, _accruedAttendanceDay, false, 0, 0, false);
        }

        public void showMainAttendanceBook() {
            DataCode.Value code;
            code = AttendanceRewardCode.getMakeCode(Singleton<Account>.instance.attendanceGroup, 0);
            
            Rs2.Protocol.AttendanceReward attendanceReward;
            attendanceReward = Singleton<Account>.instance.getLastAttendanceRecord();
            _accruedAttendanceDay = attendanceReward.day;
            
            AttendanceRewardGroupTemplate groupTemplate = AttendanceRewardGroupTable.instance.getTemplate(code);
            uint groupIndex = (uint)attendanceReward.group;
            
            _rewardTemplates = AttendanceRewardTable.instance.getGroup(groupIndex);

            activeMainAttendanceBook(groupTemplate.daysType);

            // Continuous attendance values come from the same record and are passed to the book
            // unchanged.
            int contCurrDay = attendanceReward.contCurrDay;
            int contRecvDay = attendanceReward.contRecvDay;

            bool hasContReward = attendanceReward.hasContReward;
            
            _mainAttendanceBook.setAttendanceBook(_rewardTemplates, code,
                                                  _accruedAttendanceDay, _alreadyRecieved, contCurrDay, contRecvDay, hasContReward);
        }



        /// <summary>
        /// Any days type other than 3, 5 or 7 leaves _eventAttendanceBook as it was before it is
        /// activated.
        /// </summary>
        void activeEventAttendanceBook(AttendanceDaysType dayType) {
            if(dayType == AttendanceDaysType.AttendanceDays_3) {
                _eventAttendanceBook = attendance3Days;
            }
            else if(dayType == AttendanceDaysType.AttendanceDays_5) {
                _eventAttendanceBook = attendance5Days;
            }
            else if(dayType == AttendanceDaysType.AttendanceDays_7) {
                _eventAttendanceBook = attendance7Days;
            }

            _eventAttendanceBook.gameObject.SetActive(true);
        }

        /// <summary>
        /// Any days type other than 14, 3, 5 or 7 leaves _mainAttendanceBook as it was before it is
        /// activated.
        /// </summary>
        void activeMainAttendanceBook(AttendanceDaysType dayType) {
            if(dayType == AttendanceDaysType.AttendanceDays_14) {
                _mainAttendanceBook = attendance14Days;
            }
            else if(dayType == AttendanceDaysType.AttendanceDays_3) {
                _mainAttendanceBook = attendance3Days;
            }
            else if(dayType == AttendanceDaysType.AttendanceDays_5) {
                _mainAttendanceBook = attendance5Days;
            }
            else if(dayType == AttendanceDaysType.AttendanceDays_7) {
                _mainAttendanceBook = attendance7Days;
            }

            _mainAttendanceBook.gameObject.SetActive(true);
        }

        void checkEventAttendance() {
            // When the event menu is due, only the event book is shown now; the main book follows
            // when the event popup closes, or directly in closeEventAttendance when the day has no
            // reward.
            if(Singleton<Account>.instance.shouldShowEventAttendanceMenu) {
                showEventAttendanceBook();

                Singleton<Account>.instance.attendanceEventMenuChecked();
            }
            else {
                showMainAttendanceBook();
            }
        }

        void closeEventAttendance() {
            _eventAttendanceBook.gameObject.SetActive(false);
            _eventAttendanceBook = null;

            if(null != _popAttendanceRewardCoroutine) {
                StopCoroutine(_popAttendanceRewardCoroutine);
                _popAttendanceRewardCoroutine = null;
            }

            if(_alreadyRecieved) {
                return;
            }

            // A day past the last template has no reward entry, so no popup is started and the
            // main book is shown directly.
            if(_accruedAttendanceDay > _rewardTemplates.Count) {
                showMainAttendanceBook();
                return;
            }

            // The popup's close shows the main book after the event book.
            _popAttendanceRewardCoroutine = StartCoroutine(popAttendanceEventReward(_accruedAttendanceDay));
        }

        void showMainAttendancePop() {
            if(null != _popAttendanceRewardCoroutine) {
                StopCoroutine(_popAttendanceRewardCoroutine);
                _popAttendanceRewardCoroutine = null;
            }


            if(_alreadyRecieved) {
                return;
            }

            // A day greater than the group's template count has no reward to show. _popupDisplayed
            // is set and the dialog closes at once.
            if(_accruedAttendanceDay > _rewardTemplates.Count) {
                _popupDisplayed = true;
                closeDialogMenu();
                return;
            }

            _popAttendanceRewardCoroutine = StartCoroutine(popAttendanceReward(_accruedAttendanceDay));
        }

        /// <summary>
        /// Started from the main reward popup's close callback; it replaces any running popup
        /// coroutine.
        /// </summary>
        void showContinuousAttendancePop() {
            if(null != _popAttendanceRewardCoroutine) {
                StopCoroutine(_popAttendanceRewardCoroutine);
                _popAttendanceRewardCoroutine = null;
            }

            _popAttendanceRewardCoroutine = StartCoroutine(popContinuousAttendanceReward());
        }



        private IEnumerator popAttendanceEventReward(int days) {
            // Waits one frame before showing the popup. Days outside 1 to Count give no popup; for
            // example, day 3 with 7 templates shows _rewardTemplates[2].
            yield return null;

            if(days < 1) {
                yield break;
            }
            else if(days > _rewardTemplates.Count) {
                yield break;
            }

            AttendanceRewardTemplate attendanceRewardTemplate = _rewardTemplates[days - 1];

            _rewardPopup = GUIObject.activate<AttendanceAndPvPReward>(ref _rewardPopupObject,
                               "AttendanceAndPvPRewardPopup", this.transform);

            _rewardPopup.update(days, attendanceRewardTemplate);

            _rewardPopup.doWhenPopupClose = showMainAttendanceBook;
        }


        private IEnumerator popAttendanceReward(int days) {
            yield return null;

            // Days outside 1 to Count end the coroutine before _popupDisplayed is set.
            if(days < 1) {
                yield break;
            }
            else if(days > _rewardTemplates.Count) {
                yield break;
            }

            AttendanceRewardTemplate attendanceRewardTemplate = _rewardTemplates[days - 1];

            _rewardPopup = GUIObject.activate<AttendanceAndPvPReward>(ref _rewardPopupObject,
                               "AttendanceAndPvPRewardPopup", this.transform);

            _rewardPopup.update(days, attendanceRewardTemplate);

            // The continuous popup is chained only when the received and current continuous days
            // match, a continuous reward exists and the record's group is 4000; otherwise no close
            // callback is set here.
            Rs2.Protocol.AttendanceReward attendanceReward = Singleton<Account>.instance.getLastAttendanceRecord();
            if(attendanceReward.contRecvDay == attendanceReward.contCurrDay
               && attendanceReward.hasContReward
               && attendanceReward.group == 4000) {
                _rewardPopup.doWhenPopupClose = showContinuousAttendancePop;
            }

            // Set only after the popup is shown, so the next close moves on to the final stage.
            _popupDisplayed = true;
        }


        private IEnumerator popContinuousAttendanceReward() {
            yield return null;

            // The continuous reward is looked up from the record's data code, not from
            // _rewardTemplates; an invalid code ends the coroutine without a popup.
            DataCode.Value datacode = Singleton<Account>.instance.getLastAttendanceRecord().getContDataCode;
            if(!DataCode.isValid(datacode)) {
                yield break;
            }

            AttendanceRewardTemplate attendanceRewardTemplate = AttendanceRewardTable.instance.getTemplate(datacode);

            _rewardPopup = GUIObject.activate<AttendanceAndPvPReward>(ref _rewardPopupObject,
                               "AttendanceAndPvPRewardPopup", this.transform);

            // The popup gets the index part of the code in place of a day number.
            _rewardPopup.updateContinuousAttendance(AttendanceRewardCode.getIndex(datacode), attendanceRewardTemplate);

            // Closing this popup re-enters closeDialogMenu, which, with _popupDisplayed already
            // true, goes to the final stage.
            _rewardPopup.doWhenPopupClose = closeDialogMenu;
        }

        /// <summary>
        /// Entry for a close control; each call advances closeDialogMenu by one stage.
        /// </summary>
        public void gevClose() {
            closeDialogMenu();
        }
    }
}
