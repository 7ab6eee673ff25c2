/*
 * Shows either an add button or an edit button for the account's friend supporter, depending on
 * whether the account holds supporter data. When data exists, a mini avatar card is activated
 * under the given transform and filled from the supporter info. A coroutine refreshes the cooldown
 * label until the release time passes, then hides the cooldown UI. The coroutine handle is shared
 * state: setButtonUI restarts it and OnDisable stops it. The click action is injected through
 * setClickAction and run by gevOpenFriendSupportersPopup.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.CompilerServices;
using System;

namespace Rs2
{
public class AddFriendSupporterButton : MonoBehaviour {

    // 추가버튼 UI
    [SerializeField] private GameObject _addButtonUI;
    // 수정버튼 UI
    [SerializeField] private GameObject _editButtonUI;
    // 쿨타임 UI
    [SerializeField] private GameObject _coolTimeUI;
    // 쿨타임 라벨
    [SerializeField] private UILabel _coolTimeLabel;
    // 표시될 카드 프리팹 위치
    [SerializeField] private Transform _avatarCardTransfrom;
    // AvatarCard
    private AvatarCard _avatarCard;
    // AvatarCard 게임오브젝트
    private GameObject _avatarCardObject;
    // 쿨타임 UI 업데이트 코루틴
    private Coroutine _updateUseTimeCoroutine;
    // Account
    private Account _account;
    // 팝업 클릭시 행동
    private Action _openPopup;

    [MethodImpl(MethodImplOptions.NoInlining)]
    void Awake()
    {
        // Cached here, so setButtonUI and the coroutine expect Awake to have run first.
        _account = Singleton<Account>.instance;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnDisable()
    {
        if (_updateUseTimeCoroutine != null)
        {
            StopCoroutine(_updateUseTimeCoroutine);
            // Clearing the handle lets a later setButtonUI start a fresh coroutine without trying
            // to stop a stale one.
            _updateUseTimeCoroutine = null;
        }
    }

    // 추가 버튼 UI 설정
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void setButtonUI()
    {
        bool hasFriendSupporterData = _account.hasFriendSupporterData();
        _addButtonUI.SetActive(!hasFriendSupporterData);
        _editButtonUI.SetActive(hasFriendSupporterData);

        if (hasFriendSupporterData)
        {
            _avatarCard = GUIObject.activate<AvatarCard>(ref _avatarCardObject, "AvatarCardMini", _avatarCardTransfrom);
            _avatarCard.updateFriendSupporterInfo(_account.friendSupporterData.info.representSupporterId, _account.friendSupporterData.info.representExperience, false);

            _coolTimeUI.SetActive(_account.friendSupporterData.hasCoolTime);
            if (_account.friendSupporterData.hasCoolTime)
            {
                // Any running countdown is stopped before another starts, so repeated calls leave
                // a single coroutine updating the label.
                if (_updateUseTimeCoroutine != null)
                {
                    StopCoroutine(_updateUseTimeCoroutine);
                    _updateUseTimeCoroutine = null;
                }
                _updateUseTimeCoroutine = StartCoroutine(updateUseTime());
            }
        }
        else
        {
            // The card object is only hidden, not destroyed, so setButtonUI can reuse it when
            // supporter data returns.
            if (_avatarCardObject != null && _avatarCardObject.activeInHierarchy)
                _avatarCardObject.SetActive(false);
            _coolTimeUI.SetActive(false);
        }
    }

    // 팝업 클릭시 행동 설정
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void setClickAction(Action openPopup)
    {
        _openPopup = openPopup;
    }

    // 쿨타임 UI 업데이트
    [MethodImpl(MethodImplOptions.NoInlining)]
    IEnumerator updateUseTime()
    {
        WaitForSeconds waitFrame = new WaitForSeconds(0.45f);

        while (true)
        {
            if (_account.friendSupporterData != null)
            {
                TimeSpan timeSpan = _account.friendSupporterData.releaseTimeUTC.Subtract(TimeManager.serverTimeUTC);
                // Remaining cooldown is truncated toward zero: a release 90.7 seconds after server
                // time gives 90, and a past release gives zero or a negative value.
                int nSeconds = (int)timeSpan.TotalSeconds;

                _coolTimeLabel.text = GUITime.elapsedTimeToString(nSeconds);

                // While time remains, the label is refreshed about every 0.45 seconds; once the
                // value reaches zero or below, control falls through to hide the cooldown UI and
                // end the loop.
                if (nSeconds > 0)
                {
                    yield return waitFrame;
                    continue;
                }
            }
            else
            {
                // Without supporter data the handle is cleared, and the loop falls through to hide
                // the cooldown UI.
                StopCoroutine(_updateUseTimeCoroutine);
                _updateUseTimeCoroutine = null;
            }

            _coolTimeUI.SetActive(false);
            break;
        }
    }

    // 팝업 열기
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void gevOpenFriendSupportersPopup()
    {
        // Does nothing if no action has been set yet.
        if (_openPopup != null)
            _openPopup();
    }

}
}
