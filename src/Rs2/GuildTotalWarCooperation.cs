/*
 * Drives the cooperation-mode panel of the guild total war. It shows personal and guild
 * contribution gauges, a row of reward boxes whose states come from the last received index and
 * the maximum index, and a countdown to the next server-day refresh. open sets the refresh time,
 * lobby dialog and box states and starts the countdown coroutine, and close stops it. The
 * single-box handler and the receive-all button send requests through SessionManager. On success
 * they show the obtained rewards and pass the new reward count to the lobby dialog, which is also
 * asked to refresh when the countdown runs out.
 */
using Rs2.Protocol;
using System;
using System.Collections;
using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// 합동 모드
    /// </summary>
    public class GuildTotalWarCooperation : MonoBehaviour
    {
        [SerializeField]
        private GuildTotalWarRankInfo _guildTotalWarRankInfo; // 상세 정보 > 순위
        [SerializeField]
        private GuildTotalWarRewardInfo _guildTotalWarRewardInfo; // 상세 정보 > 보상
        [SerializeField]
        private GuildTotalWarReward _guildTotalWarReward; // 보상 받기
        [SerializeField]
        private UIProgressBar _playerTotalDamageBar; // 개인 기여도 게이지
        [SerializeField]
        private UIProgressBar _guildTotalDamageBar; // 길드 기여도 게이지
        [SerializeField]
        private GuildTotalWarRewardBoxInfo[] _rewardBoxInfo; // 보상 배열
        [SerializeField]
        private UILabel _remainTimeLabel; // 보상 갱신까지 남은 시간
        [SerializeField]
        private DialogGuildTotalWarLobby _dialogGuildTotalWarLobby; // 합동 모드 홈

        private Coroutine _checkRemainTimeCoroutine; // 보상 갱신까지 남은 시간 체크 코루틴
        /// <summary>
        /// The box whose zero-based position equals this value is shown as claimable and lower ones
        /// as received, while reward requests send this value plus one.
        /// </summary>
        private int _receivedIndex; // 마지막으로 받은 보상 인덱스
        /// <summary>
        /// Boxes at positions above this value stay Idle, and receive-all refuses when the received
        /// index has passed it.
        /// </summary>
        private int _maximumIndex; // 보상 최대 인덱스
        /// <summary>
        /// Midnight at the start of the next server day, set in open and polled by checkRemainTime.
        /// </summary>
        private DateTime _refreshTime; // 보상 갱신일
        private Account _account;

        /// <summary>
        /// Icons, labels and click handlers are set here once per box; per-state visuals are
        /// applied later by open.
        /// </summary>
        private void Awake()
        {
            // 보상 상자 초기화
            initRewardBoxes();

            _account = Account.instance;
        }

        /// <summary>
        /// 합동 모드 열기
        /// </summary>
        /// <param name="rewardCount">최근 받은 보상</param>
        /// <param name="maxIndex">보상 최대 인덱스</param>
        /// <param name="playerTotalDamage">개인 기여도</param>
        /// <param name="guildTotalDamage">기여도</param>
        public void open(int rewardCount, int maxIndex, ulong playerTotalDamage, ulong guildTotalDamage, DialogGuildTotalWarLobby dialogLobby)
        {
            // Date drops the time part, so a server time of 14:30 gives midnight of the following
            // day and a countdown of 9 h 30 m.
            _refreshTime = TimeManager.serverTime.AddDays(1).Date;

            _dialogGuildTotalWarLobby = dialogLobby;

            this.gameObject.SetActive(true);

            // 보상 표시
            setRewardBoxes(rewardCount, maxIndex, playerTotalDamage, guildTotalDamage);

            // Stopping an existing loop keeps a repeated open from running two coroutines that
            // both write the label and both refresh the lobby at zero.
            if (_checkRemainTimeCoroutine != null)
            {
                StopCoroutine(_checkRemainTimeCoroutine);
                _checkRemainTimeCoroutine = null;
            }

            _checkRemainTimeCoroutine = StartCoroutine(checkRemainTime());
        }

        public void close()
        {
            if (_checkRemainTimeCoroutine != null)
            {
                StopCoroutine(_checkRemainTimeCoroutine);
                _checkRemainTimeCoroutine = null;
            }   

            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// 보상 상자 초기화
        /// </summary>
        private void initRewardBoxes()
        {
            for (int i = 0; i < _rewardBoxInfo.Length; i++)
            {
                // setRewardBoxes uses the same makeCode(i) mapping, so each box is configured and
                // updated from the same template.
                initRewardBoxInfo(_rewardBoxInfo[i], GuildTotalWarCoopRewardCode.makeCode(i));
            }
        }

        /// <summary>
        /// 보상 상자 정보 초기화
        /// </summary>
        /// <param name="rewardInfo">보상 정보</param>
        /// <param name="value">보상 코드</param>
        private void initRewardBoxInfo(GuildTotalWarRewardBoxInfo rewardInfo, DataCode.Value value)
        {
            // 정상이 아닌 값
            if (!DataCode.isValid(value))
            {
                // An invalid code leaves this box untouched, with no template lookup and no click
                // handler.
                return;
            }

            //  합동 모드 보상 데이터 가져오기
            GuildTotalWarCoopRewardTemplate template = GuildTotalWarCoopRewardTable.instance.getTemplate(value);

            // 보상 상자 아이콘 설정
            rewardInfo.activeRewardIcon.spriteName = template.idleIconName;
            // Both icons start on the idle sprite; setRewardBoxInfo later swaps rewardIcon to the
            // received sprite.
            rewardInfo.rewardIcon.spriteName = template.idleIconName;

            // 보상 상자 기여도 텍스트
            rewardInfo.totalDamageLabel.text = L10n.getDataCodeName(template.rewardCode);

            // 버튼 초기화
            rewardInfo.button.openRewardPopup = receiveRewardBox; // 보상 수령
        }

        /// <summary>
        /// 보상 설정
        /// </summary>
        /// <param name="rewardCount">최근 받은 보상</param>
        /// <param name="maxIndex">보상 최대 인덱스</param>
        /// <param name="playerTotalDamage">개인 기여도</param>
        /// <param name="guildTotalDamage">길드 기여도</param>
        private void setRewardBoxes(int rewardCount, int maxIndex, ulong playerTotalDamage, ulong guildTotalDamage)
        {
            _receivedIndex = rewardCount;
            _maximumIndex = maxIndex;
            // The table's getRatio turns a raw damage total into the gauge value, with one scale
            // for both bars.
            _playerTotalDamageBar.value = GuildTotalWarCoopRewardTable.instance.getRatio(playerTotalDamage);
            _guildTotalDamageBar.value = GuildTotalWarCoopRewardTable.instance.getRatio(guildTotalDamage);

            GuildTotalWarRewardBoxState rewardBoxState;
            int rewardBoxInfoCount = _rewardBoxInfo.Length;

            for (int i = 0; i < rewardBoxInfoCount; i++)
            {
                rewardBoxState = GuildTotalWarRewardBoxState.Idle;
                // Example with six boxes, received index 2 and maximum 4: boxes 0 and 1 are
                // Received, 2 is Activated, 3 and 4 are Ready, and 5 is Idle. If the received
                // index is past the maximum, no box is Activated.
                if (i <= _maximumIndex)
                {
                    if (i == _receivedIndex)
                    {
                        rewardBoxState = GuildTotalWarRewardBoxState.Activated;
                    }
                    else if (i < _receivedIndex)
                    {
                        rewardBoxState = GuildTotalWarRewardBoxState.Received;
                    }
                    else
                    {
                        rewardBoxState = GuildTotalWarRewardBoxState.Ready;
                    }
                }
                
                setRewardBoxInfo(_rewardBoxInfo[i], GuildTotalWarCoopRewardCode.makeCode(i), rewardBoxState);
            }
        }

        /// <summary>
        /// 합동 모드 보상 정보 설정
        /// </summary>
        /// <param name="rewardInfo">보상 데이터</param>
        /// <param name="value">합동 모드 보상 코드</param>
        /// <param name="state">보상 상자 상태</param>
        private void setRewardBoxInfo(GuildTotalWarRewardBoxInfo rewardInfo, DataCode.Value value, GuildTotalWarRewardBoxState state)
        {
            GuildTotalWarCoopRewardTemplate template;

            // 정상이 아닌 값
            if (!DataCode.isValid(value))
            {
                return;
            }

            template = GuildTotalWarCoopRewardTable.instance.getTemplate(value);

            // 수령 상태
            if (state == GuildTotalWarRewardBoxState.Received)
            {
                // Turning off the collider stops a received box from being clicked again.
                rewardInfo.buttonCollider.enabled = false;
                rewardInfo.activeRewardButton.SetActive(false);
                rewardInfo.rewardIcon.spriteName = template.receivedIconName;
            }
            // 수령 가능 상태
            else if (state == GuildTotalWarRewardBoxState.Activated)
            {
                // Activated is the only state that enables the collider, the balloon border and
                // the position tween, so only this box reacts to a click.
                rewardInfo.rewardIcon.spriteName = template.idleIconName;
                rewardInfo.activeRewardButton.SetActive(true);
                rewardInfo.balloonBorder.enabled = true;
                rewardInfo.tweenPosition.enabled = true;
                rewardInfo.buttonCollider.enabled = true;
            }
            // 비활성 상태
            else if (state == GuildTotalWarRewardBoxState.Ready)
            {
                // The Ready state keeps the button visible but not clickable and stops the tween,
                // which may still be running from an earlier Activated state.
                rewardInfo.balloonBorder.enabled = false;
                rewardInfo.rewardIcon.spriteName = template.idleIconName;
                rewardInfo.buttonCollider.enabled = false;
                rewardInfo.activeRewardButton.SetActive(true);
                rewardInfo.tweenPosition.enabled = false;
            }
            // 미수령 상태
            else
            {
                // The Idle state hides the button entirely; the balloon and tween are left as they
                // were.
                rewardInfo.rewardIcon.spriteName = template.idleIconName;
                rewardInfo.buttonCollider.enabled = false;
                rewardInfo.activeRewardButton.SetActive(false);
            }
        }

        /// <summary>
        /// 보상 상자 받기
        /// </summary>
        private void receiveRewardBox()
        {
            // 합동 보상 요청
            reqGetGuildTotalWarCoopReward();
        }

        /// <summary>
        /// 보상 갱신까지 남은 시간 체크
        /// </summary>
        /// <returns></returns>
        private IEnumerator checkRemainTime()
        {
            long remainTime;

            while (true)
            {
                // The difference is in 100-nanosecond ticks, so one hour left is 36,000,000,000.
                remainTime = _refreshTime.Ticks - TimeManager.serverTime.Ticks;

                if (remainTime <= 0)
                {
                    // At zero the lobby is refreshed without a count and the loop ends, so the
                    // label keeps its last text until open starts a new countdown.
                    _dialogGuildTotalWarLobby.refreshCoopInfo();
                    yield break;
                }

                _remainTimeLabel.text = GUITime.tickToTimeStringForShop(remainTime);

                // Polling every half second keeps the shown seconds current without updating every
                // frame.
                yield return new WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// 보상 받기 요청
        /// </summary>
        private void reqGetGuildTotalWarCoopReward()
        {
            // Asks for the reward after the last received one, using the same plus-one offset as
            // receive-all.
            SessionManager.instance.getGuildTotalWarCoopReward(
                _account.id, 
                _receivedIndex + 1, 
                (RequestResultCode requestResultCode, GuildTotalWarCoopReward value, Action retryCallback) =>
                {
                    if (SessionManager.isOK(requestResultCode))
                    {
                        _guildTotalWarReward.open(value.rewards);
                        // The lobby receives the server's new reward count; any redraw of this
                        // panel happens through that dialog.
                        _dialogGuildTotalWarLobby.refreshCoopInfo(value.rewardCount);
                        return;
                    }

                    // A failure is handed to the shared error handler together with the retry
                    // callback supplied by the request.
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            );
        }

        /// <summary>
        /// 전체 보상 받기 요청
        /// </summary>
        private void reqGetGuildTotalWarCoopRewardAll()
        {
            int receiveIndex, lastIndex;

            // Example: received index 5 with maximum 4 shows the no-reward message and sends
            // nothing. When they are equal, the request still goes out for a single index.
            if (_receivedIndex > _maximumIndex)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_guildtotalwar_no_reward"));
                return;
            }

            // Both ends get the plus-one offset, so received index 1 and maximum 3 request indices
            // 2 through 4.
            receiveIndex = _receivedIndex + 1;
            lastIndex = _maximumIndex + 1;

            SessionManager.instance.getGuildTotalWarCoopRewardAll(
               _account.id,
               receiveIndex,
               lastIndex,
                (RequestResultCode requestResultCode, GuildTotalWarCoopReward value, Action retryCallback) =>
                {
                    if (SessionManager.isOK(requestResultCode))
                    {
                        _guildTotalWarReward.open(value.rewards);
                        _dialogGuildTotalWarLobby.refreshCoopInfo(value.rewardCount);
                        return;
                    }

                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            );
        }

        /// <summary>
        /// 상세 > 순위
        /// </summary>
        public void gevShowRanking()
        {
            // Opens the detail panel on the cooperation ranking view.
            _guildTotalWarRankInfo.open(GuildTotalWarRankState.CoopRanking);
        }

        /// <summary>
        /// 상세 > 보상
        /// </summary>
        public void gevShowRewards()
        {
            // Opens the detail panel on the cooperation reward list.
            _guildTotalWarRewardInfo.open(GuildTotalWarRewardMenuState.CooperationReward);
        }

        /// <summary>
        /// 보상 전체 수령
        /// </summary>
        public void gevReceiveAll()
        {
            // 보상 전체 받기 요청
            reqGetGuildTotalWarCoopRewardAll();
        }
    }
}
