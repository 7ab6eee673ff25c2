/*
 * Shows the account's active buffs as a row of icons in the lobby and, during mission or raid
 * stages, as a separate scenario strip. Buff data comes from the Account singleton: reqBuffList
 * fetches account buffs, then game events, and then initBuffList redraws and starts
 * updateReqBuffList. That coroutine calls reqBuffList again after a wait, so polling keeps itself
 * going once started. When a lobby icon reports that its buff has ended, the code is queued in
 * _endedBuffList and one delayed re-fetch runs. refreshBuffList then redraws, shows an end message
 * for each queued code and empties the queue. Scenario icons that end are only hidden, with no
 * request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rs2;
using Rs2.Protocol;
using Value = Rs2.DataCode.Value;

namespace Rs2
{
    public class BuffIconListInLobby : MonoSingleton<BuffIconListInLobby>
    {//--------------------------------------
        /// <summary>
        /// Root of the lobby row; its BoxCollider is sized to the visible icons in updateList and
        /// its UIWidget takes the alpha from setBuffListAlpha.
        /// </summary>
        [SerializeField]
        private GameObject iconstand;
        [SerializeField]
        private GameObject moreBuffArrow;

        /// <summary>
        /// Fixed pool of lobby icon slots; its length caps how many buffs the row can show.
        /// </summary>
        [SerializeField]
        private BuffIconInLobby[] buffIcons;

        [SerializeField]
        private GameObject iconstandInScenario;
        [SerializeField]
        private BuffIconInLobby[] buffIconsInScenario;

        [SerializeField]
        private DialogBuffInfoList dialogBuffInfoList;
        /// <summary>
        /// Cached in Init; updateList fetches it again if it is still null.
        /// </summary>
        BoxCollider _iconCollider;

        //---------------------------------------
        private List<BuffInfo> _buffInfoList = new List<BuffInfo>();
        /// <summary>
        /// Buff codes whose lobby icons have ended, kept without duplicates until refreshBuffList
        /// shows their end messages.
        /// </summary>
        private List<Value> _endedBuffList = new List<Value>();

        /// <summary>
        /// Non-null while a delayed re-fetch is pending, so icons ending close together share one
        /// request.
        /// </summary>
        Coroutine _waitAndReqBuffListCoroutune;
        /// <summary>
        /// Polling coroutine; it is stopped before each restart so that only one runs at a time.
        /// </summary>
        Coroutine _updateReqBuffListCoroutine;
        //---------------------------------------
        // Nothing set it: the list was asked again as soon as it arrived. A minute apart, as the
        // half-hour check below counts in minutes.
        float                  _requestBuffInterval = 60f;

        public override void Init()
        {
            base.Init();
            _iconCollider = iconstand.GetComponent<BoxCollider>();
        }
        //---------------------------------------
        public void hideList()
        {
            iconstand.SetActive(false);
            iconstandInScenario.SetActive(false);
        }
        /// <summary>
        /// Redraws the lobby row and places it: Lobby at the origin, WorldMap at (-96, -60), and
        /// AlignLeft or any other value at (-96, 0). It also hides the scenario strip.
        /// </summary>
        public void showList(BuffIconListPosition position = BuffIconListPosition.Lobby)
        {
            updateList();

            switch (position)
            {
                case BuffIconListPosition.Lobby:
                    iconstand.transform.localPosition = Vector3.zero;
                    break;
                case BuffIconListPosition.AlignLeft:
                default:
                    iconstand.transform.localPosition = new Vector3(-96f, 0f, 0f);
                    break;
                case BuffIconListPosition.WorldMap:
                    iconstand.transform.localPosition = new Vector3(-96f, -60f, 0f);
                    break;
            }

            iconstandInScenario.SetActive(false);
        }
        public GameObject getParentObject()
        {
            return transform.parent.gameObject;
        }

        public void setBuffListAlpha(float alpha)
        {
            UIWidget widget = iconstand.GetComponent<UIWidget>();
            widget.alpha = alpha;
        }

        //---------------------------------------
        public void reqBuffList()
        {
            // For a destroyed component, Unity's overloaded == makes this compare equal to null,
            // so a callback arriving after the component is destroyed does nothing.
            if (this == null || gameObject == null) return;

            Account account = Singleton<Account>.instance;
            // Game events are requested only after the account buffs have returned, so both lists
            // are current when initBuffList reads them.
            account.reqGetAccountBuffs(this, () =>
            {
                account.reqGetGameEvents(this, () =>
                {
                    initBuffList();
                });
            });
        }
        public void initBuffList()
        {
            if (gameObject == null) return;
            gameObject.SetActive(true);
            // Both rows start hidden; each is shown again only when the current scene or menu
            // calls for it.
            hideList();

            SceneSubType subType = MonoSingleton<DialogMenuManager>.instance.currnetMenu;
            // The lobby row is drawn only on the square with no menu open, or in the battle or
            // world map menu.
            if (MonoSingleton<SceneManager>.instance.isSquare && subType == SceneSubType.None)
            {
                updateList();
            }
            else if (subType == SceneSubType.BattleMenu || subType == SceneSubType.WorldMapMenu)
            {
                updateList();
            }

            if (MonoSingleton<SceneManager>.instance.currentSceneType == SceneType.ScenarioStage)
            {
                StageType.Value stageType = MonoSingleton<SceneManager>.instance.currentSceneTemplate.stageType;
                if (stageType == StageType.Value.Mission || stageType == StageType.Value.Raid)
                    updateListInScenario();
            }

            if (DialogLobby.instance != null)
                DialogLobby.instance.checkRaidEventEffect();

            if (_updateReqBuffListCoroutine != null)
                StopCoroutine(_updateReqBuffListCoroutine);
            _updateReqBuffListCoroutine = null;
            // Restarting the timer here keeps the polling loop alive, because each finished
            // request ends up back in this method.
            _updateReqBuffListCoroutine = StartCoroutine(updateReqBuffList());
        }
        private void updateListInScenario()
        {
            int i, listCount;
            List<BuffInfo> buffInfos;

            i = 0;
            listCount = buffIconsInScenario.Length;

            while(i < listCount)
            {
                buffIconsInScenario[i].gameObject.SetActive(false);
                i++;
            }

            iconstandInScenario.SetActive(false);
            buffInfos = Singleton<Account>.instance.buffList;
            iconstandInScenario.SetActive(true);

            i = 0;
            int buffInfoCount = buffInfos.Count;
            while (i < buffInfoCount)
            {
                // Skips buffs that belong to a different avatar; a zero asAvatarId counts as
                // account-wide.
                if (buffInfos[i].asAvatarId != 0 && buffInfos[i].asAvatarId != Singleton<Account>.instance.activeAvatar.id)
                {
                    i++;
                    continue;
                }

                // Slot i matches buff index i, so buffs past the number of slots are not shown.
                if (i >= buffIconsInScenario.Length)
                {
                    i++;
                    continue;
                }

                buffIconsInScenario[i].gameObject.SetActive(true);
                // Scenario icons report their end to onScenarioBuffEnded, which only hides the
                // icon.
                buffIconsInScenario[i].initializeBuffIcon((Value)buffInfos[i].buffCode, buffInfos[i].startTime, buffInfos[i].endTime, onScenarioBuffEnded);
                i++;
            }
        }
        private void updateList()
        {
            int i, listCount;
            List<BuffInfo> buffInfos;
            int buffInfoCount;
            int buffInfosActiveCount;
            float colliderHeight;

            listCount = buffIcons.Length;
            i = 0;
            while (i < listCount)
            {
                buffIcons[i].gameObject.SetActive(false);
                i++;
            }

            moreBuffArrow.SetActive(false);
            iconstand.SetActive(false);

            _buffInfoList.Clear();

            buffInfos = Singleton<Account>.instance.buffList;
            buffInfoCount = buffInfos.Count;
            i = 0;

            while (i < buffInfoCount)
            {
                // Same avatar filter as the scenario strip: a buff is kept if it is account-wide
                // (0) or belongs to the active avatar.
                if (buffInfos[i].asAvatarId == 0 || buffInfos[i].asAvatarId == Singleton<Account>.instance.activeAvatar.id)
                    _buffInfoList.Add(buffInfos[i]);
                i++;
            }

            List<GameEvent> gameEventInfoList;
            int gameEventInfoListCount;
            GameEvent gameEventInfo;

            gameEventInfoList = Singleton<Account>.instance.gameEventInfoList;
            gameEventInfoListCount = gameEventInfoList.Count;
            i = 0;
            while (i < gameEventInfoListCount)
            {
                gameEventInfo = gameEventInfoList[i];
                // Enabled buff-type game events are turned into BuffInfo entries, so the row shows
                // them next to the account buffs.
                if (gameEventInfo.getType == GameEventType.Buff
                    && true == gameEventInfo.isEnabled())
                {
                    BuffInfo buffInfo = new BuffInfo();
                    buffInfo.buffCode = (int)gameEventInfo.buffDataCode;
                    buffInfo.startTime = gameEventInfo.getStartTime;
                    buffInfo.endTime = gameEventInfo.getEndTime;

                    _buffInfoList.Add(buffInfo);
                }

                i++;
            }

            // With no buffs the row and arrow stay hidden.
            if (_buffInfoList.Count <= 0)
                return;

            if (null == _iconCollider)
            {
                _iconCollider = iconstand.GetComponent<BoxCollider>();
            }
            _iconCollider.enabled = _buffInfoList.Count > 0;

            if (_buffInfoList.Count > buffIcons.Length)
                listCount = buffIcons.Length;
            else
                listCount = _buffInfoList.Count;

            // Each visible icon adds 54 units of width; for example, 3 icons give a size of 162 by
            // 60, centred at 162 * 0.5 - 25 = 56.
            colliderHeight = 54f * listCount;
            _iconCollider.size = new Vector3(colliderHeight, 60f, 0f);
            _iconCollider.center = new Vector3(colliderHeight * 0.5f - 25f, 0f, 0f);

            iconstand.SetActive(true);

            buffInfosActiveCount = _buffInfoList.Count;
            i = 0;
            while (i < buffInfosActiveCount)
            {
                // The first buff with no free slot turns on the arrow and stops the loop.
                if (i >= buffIcons.Length)
                {
                    moreBuffArrow.SetActive(true);
                    break;
                }

                buffIcons[i].gameObject.SetActive(true);
                // Lobby icons report their end to onBuffEnded, which queues a re-fetch.
                buffIcons[i].initializeBuffIcon((Value)_buffInfoList[i].buffCode, _buffInfoList[i].startTime, _buffInfoList[i].endTime, onBuffEnded);
                i++;
            }
        }

        private IEnumerator updateReqBuffList()
        {
            yield return new WaitForSeconds(_requestBuffInterval);

            // When the wait ends on a minute divisible by 30, such as hh:00 or hh:30, the request
            // is put off by another 60 seconds.
            int minute = DateTime.UtcNow.Minute % 30;
            if (minute == 0)
                yield return new WaitForSeconds(60f);

            // The request goes out when no SessionManager exists or when its session has not timed
            // out.
            if (!MonoSingleton<SessionManager>.hasInstance() || MonoSingleton<SessionManager>.instance.isSessionTimeOut() == false)
            {
                reqBuffList();
            }
        }


        private void disableBuffIcon(Value buffCode)
        {
            int i = 0;
            int listCount = buffIconsInScenario.Length;
            // Hides only the first scenario icon with the matching code; the index advances only
            // when the code does not match.
            while (i < listCount)
            {
                if (buffIconsInScenario[i].buffCode != buffCode)
                {
                    i++;
                    continue;
                }

                buffIconsInScenario[i].gameObject.SetActive(false);
                break;
            }
        }

        //-----------------------------------------------
        public void refreshBuffList()
        {
            SceneSubType subType = MonoSingleton<DialogMenuManager>.instance.currnetMenu;
            if (MonoSingleton<SceneManager>.instance.isSquare && subType == SceneSubType.None)
            {
                updateList();
            }
            else if (subType == SceneSubType.BattleMenu || subType == SceneSubType.WorldMapMenu)
            {
                updateList();
            }

            if (_updateReqBuffListCoroutine != null)
                StopCoroutine(_updateReqBuffListCoroutine);
            _updateReqBuffListCoroutine = null;
            _updateReqBuffListCoroutine = StartCoroutine(updateReqBuffList());

            int i = 0;
            int endedBuffCount = _endedBuffList.Count;

            // Shows one end message for each code collected since the last refresh.
            while (i < endedBuffCount)
            {
                AlertMessage.showBuffEndMessage(_endedBuffList[i]);
                i++;
            }
            _endedBuffList.Clear();

            if (_waitAndReqBuffListCoroutune != null)
                StopCoroutine(_waitAndReqBuffListCoroutune);
            // Clearing the handle lets the next ended buff start a new delayed re-fetch.
            _waitAndReqBuffListCoroutune = null;

            // An open buff info dialog is refreshed with the same data.
            if (dialogBuffInfoList.gameObject.activeInHierarchy)
                dialogBuffInfoList.updateBuffList();

            if (DialogLobby.instance != null)
                DialogLobby.instance.checkRaidEventEffect();
        }
        private void reqBuffListByCode(Value buffCode)
        {
            if (!_endedBuffList.Contains(buffCode))
                _endedBuffList.Add(buffCode);

            if(_waitAndReqBuffListCoroutune == null)
                _waitAndReqBuffListCoroutune = StartCoroutine(waitAndReqBuffList());
        }

        //-----------------------------------------------
        private IEnumerator waitAndReqBuffList()
        {
            // The half-second wait collects further ended buffs into _endedBuffList before the
            // single fetch that leads to refreshBuffList.
            WaitForSeconds intervalWait = null;
            Account account;

            intervalWait = new WaitForSeconds(0.5f);
            yield return intervalWait;

            account = Singleton<Account>.instance;
            account.reqGetAccountBuffs(this, () => {
                account.reqGetGameEvents(this, () => {
                    refreshBuffList();
                });
            });
        }

        public void gevOpenBuffInfoList()
        {
            dialogBuffInfoList.gameObject.SetActive(true);
        }

        void onScenarioBuffEnded(Value value)
        {
            // Scenario buffs that end are hidden at once, with no re-fetch from the server.
            disableBuffIcon(value);
        }

        void onBuffEnded(Value value)
        {
            reqBuffListByCode(value);
        }
    }
}
