/*
 * Drives one expedition entry in the expedition list: it shows the assigned avatar or supporter,
 * the time left, a progress bar and a row of event icons, and it sends the player's cancel,
 * instant-complete, claim and event actions to the server. set builds the expedition model and
 * redraws through updateContents, which lays out each event slot through updateEvents. A
 * half-second timeLoop coroutine keeps the countdown and progress current, marks completion and
 * asks the server to resolve events whose time has passed. Per-slot coroutines reveal each event's
 * alarm icon halfway to the event and the event icon itself at the event time. Server results go
 * back to the owner through the three events.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Rs2;
using Rs2.Protocol;
using UnityEngine;
using UnityEngine.UI;

namespace Rs2
{
    /// <summary>
    /// Component for one list row; guiLinker must be assigned before Awake, because the coroutine
    /// arrays are sized from its event slots.
    /// </summary>
    public class ExpeditionItem : MonoBehaviour
    {
        /// <summary>
        /// Raised after a successful cancel or instant completion so the owner can refresh the
        /// list; starts as an empty lambda so raising it with no subscribers does not throw.
        /// </summary>
        public event Action eventUpdateExpedition = () => { };
        /// <summary>
        /// Carries the server reward after a single found event has been cleared through
        /// doNoramlEvent.
        /// </summary>
        public event Action<ExpeditionEventClearInfo> eventEventReward = info => { };
        /// <summary>
        /// Carries the server result after the whole expedition has been claimed through
        /// completeExpedition.
        /// </summary>
        public event Action<ExpeditionClearInfo> eventCompleteReward = info => { };

        public GUIExpeditionItem guiLinker;
        
        /// <summary>
        /// Null until set is called; timeLoop, updateContents and hasActivatedEvent all treat null
        /// as "nothing to show".
        /// </summary>
        private Expedition itemData;
        /// <summary>
        /// Full duration in ticks (endTime minus startTime), used as the progress-bar denominator;
        /// zero means no running timer, so timeLoop skips the countdown.
        /// </summary>
        private long _totalTimeTick;

        /// <summary>
        /// Gates gevCancel, gevRightNow and gevComplete; init sets it to false and nothing in this
        /// class sets it true, so the owner must enable it.
        /// </summary>
        public bool enableGUI { get; set; }

        /// <summary>
        /// Set by checkComplete once the time has run out and cleared again by init and
        /// updateContents.
        /// </summary>
        public bool isComplete { get; private set; }

        /// <summary>
        /// Last slot index passed to doBattleEvent, kept so the battle-info dialog is opened for
        /// that slot.
        /// </summary>
        private int battleEventIndex { get; set; }
        
        private AvatarCard _avatarCard;
        private GameObject _avatarCardObject;
        private Coroutine _timeLoopCoroutine;
        /// <summary>
        /// One pending icon-reveal coroutine per event slot, indexed like guiLinker.events.events.
        /// </summary>
        private Coroutine[] _eventCoroutine;
        /// <summary>
        /// One pending alarm-reveal coroutine per event slot; a new schedule for a slot stops the
        /// old one first.
        /// </summary>
        private Coroutine[] _eventAlarmCoroutine;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Awake()
        {
            // Both arrays are indexed by event position, so itemData.events must never be longer
            // than the number of GUI event slots.
            _eventCoroutine = new Coroutine[guiLinker.events.events.Length];
            _eventAlarmCoroutine = new Coroutine[guiLinker.events.events.Length];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnEnable()
        {
            // init zeroes _totalTimeTick, so after a re-enable the countdown stays idle until set
            // is called again.
            init();

            // Stops any running loop first so two timeLoop instances never update the same labels.
            if (_timeLoopCoroutine != null)
            {
                StopCoroutine(_timeLoopCoroutine);
                _timeLoopCoroutine = null;
            }

            _timeLoopCoroutine = StartCoroutine(timeLoop());
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDisable()
        {
            // Stops the countdown and every scheduled icon or alarm reveal, and nulls the handles
            // so later null checks start fresh.
            if (_timeLoopCoroutine != null)
            {
                StopCoroutine(_timeLoopCoroutine);
                _timeLoopCoroutine = null;
            }

            for (var i = 0; i < _eventCoroutine.Length; i++)
            {
                if (_eventCoroutine[i] != null)
                {
                    StopCoroutine(_eventCoroutine[i]);
                    _eventCoroutine[i] = null;
                }
            }

            for (var i = 0; i < _eventAlarmCoroutine.Length; i++)
            {
                if (_eventAlarmCoroutine[i] != null)
                {
                    StopCoroutine(_eventAlarmCoroutine[i]);
                    _eventAlarmCoroutine[i] = null;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator timeLoop()
        {
            TimeSpan remainTime;

            // Waits one frame before the first update.
            yield return null;

            while (true)
            {
                if (itemData != null)
                {
                    if (_totalTimeTick > 0)
                    {
                        remainTime = itemData.endTimeUTC - TimeManager.serverTimeUTC;
                        guiLinker.card.remainTime.text = GUITime.tickToTimeStringForPost(remainTime.Ticks);
                        guiLinker.events.progressbar.value = (float)(_totalTimeTick - remainTime.Ticks) / _totalTimeTick;

                        // Once completion is reached checkComplete sets _totalTimeTick to 0, so
                        // this block stops running on later ticks.
                        checkComplete();
                    }

                    // Events are checked even when no timer is running, so unresolved events can
                    // still be resolved.
                    for (var i = 0; i < itemData.events.Length; ++i)
                    {
                        checkEvent(i, itemData.events[i]);
                    }
                }
                
                yield return new WaitForSeconds(0.5f);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator showEventIcon(float time, GameObject iconObject, GameObject alarmObject)
        {
            yield return new WaitForSeconds(time);
            iconObject.SetActive(true);
            alarmObject.SetActive(false);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator showAlarmIcon(float time, GameObject alarmObject)
        {
            yield return new WaitForSeconds(time);
            alarmObject.SetActive(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void set(ExpeditionInfo data)
        {
            itemData = new Expedition(data);
            _totalTimeTick = itemData.endTime.Ticks - itemData.startTime.Ticks;
            updateContents();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void init()
        {
            _totalTimeTick = 0;
            isComplete = false;

            guiLinker.card.regionName.text = "-";
            guiLinker.card.name.text = "-";
            guiLinker.card.remainTime.text = "-";
            guiLinker.events.progressbar.value = 0;
            guiLinker.events.immeComplete.gameObject.SetActive(true);
            guiLinker.events.cancelButton.gameObject.SetActive(true);
            guiLinker.events.complete.gameObject.SetActive(false);
            guiLinker.events.spriteAnimation.Play();
            for (var i = 0; i < guiLinker.events.events.Length; ++i)
            {
                guiLinker.events.events[i].root.SetActive(false);
            }

            enableGUI = false;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void checkComplete()
        {
            if (guiLinker.events.progressbar.value == 1f || _totalTimeTick <= 0)
            {
                _totalTimeTick = 0;
                guiLinker.card.remainTime.text = L10n.getText("txt_ui_complete");
                guiLinker.events.spriteAnimation.Pause();
                guiLinker.events.complete.gameObject.SetActive(true);
                guiLinker.events.cancelButton.gameObject.SetActive(false);
                guiLinker.events.progressbar.value = 1;
                guiLinker.events.immeComplete.gameObject.SetActive(false);

                // isComplete is only ever set true here; init and updateContents set it back to
                // false.
                isComplete = true;
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void updateContents()
        {
            if (itemData != null)
            {
                guiLinker.card.regionName.text = L10n.getDataCodeName(itemData.expeditionDataCode);

                var name = string.Empty;

                if (itemData.avatarId != 0)
                {
                    var avatar = Singleton<Account>.instance.findAvatarFromID(itemData.avatarId);

                    if (avatar != null)
                    {
                        name = avatar.name;
                        setAvatarCard(avatar);
                    }
                }
                else
                {
                    var supporter = Singleton<Account>.instance.findSupporterOfSameNpcGroup(itemData.npcDataCode);

                    if (supporter != null)
                    {
                        name = supporter.name;
                        setAvatarCard(supporter);
                    }
                }

                guiLinker.card.name.text = name;

                var remainTime = itemData.endTimeUTC - TimeManager.serverTimeUTC;
                // Hours and Minutes are the TimeSpan components, so a remaining 1 day 2 hours 5
                // minutes fills the template with 2 and 5; timeLoop replaces this text within half
                // a second anyway.
                guiLinker.card.remainTime.text = string.Format(L10n.getText("txt_ui_time_type_01"), remainTime.Hours, remainTime.Minutes);

                var expeditionTemplate = BaseDataTable<ExpeditionTable, ExpeditionTemplate, DataCode.Value>.instance.getTemplate(itemData.expeditionDataCode);

                if (expeditionTemplate != null)
                {
                    guiLinker.events.bg.mainTexture = MonoSingleton<ResourceManager>.instance.loadExpeditionTexture(expeditionTemplate.entry.icon);
                }

                // Resets the row to its running state before checkComplete decides again; because
                // the progress was just set to 0, only a non-positive duration can mark it
                // complete here.
                guiLinker.events.immeComplete.gameObject.SetActive(true);
                guiLinker.events.complete.gameObject.SetActive(false);
                guiLinker.events.cancelButton.gameObject.SetActive(true);
                guiLinker.events.spriteAnimation.Play();
                guiLinker.events.progressbar.value = 0;
                isComplete = false;
                
                // Every slot is relaid from the model, which also reschedules its reveal
                // coroutines.
                for (var i = 0; i < itemData.events.Length; ++i)
                {
                    updateEvents(i);
                }
                
                checkComplete();
            }
            else
            {
                init();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setAvatarCard(AvatarBase avatarBase)
        {
            // The card object lives in _avatarCardObject and is passed by ref, so later calls work
            // on the same reference.
            _avatarCard = GUIObject.activate<AvatarCard>(ref _avatarCardObject, "AvatarCardMini", guiLinker.card.avatarCardTransfrom);
            _avatarCard.setAvatarCard(avatarBase, false, PartyType.None, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private float getExpeditionSuccessRate(int avatarLevel, ExpeditionTemplate expeditionTemplate, float extraOffset)
        {
            var successRate = (1.0f - (expeditionTemplate.entry.level - avatarLevel) * 0.03f + extraOffset) * 100.0f;
            
            if (5.0f > successRate)
            {
                successRate = 5.0f;
            }
            else if (100f < successRate)
            {
                successRate = 100f;
            }

            return successRate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ExpeditionEffectStats analyzeExpeditionEffectStats(AvatarBase avatarBase)
        {
            var stats = new ExpeditionEffectStats();
            var passiveSkills = avatarBase.passiveSkills;

            for (var i = 0; i < passiveSkills.Length; i++)
            {
                var skill = passiveSkills[i];

                if (i < 10) continue;

                if (i >= 15) continue;

                if (skill == null)
                    continue;

                var buffTemplate = skill.passiveSkillTemplate.buffTemplate;
                Singleton<EffectScriptManager>.instance.analyzeBuffEffects(stats, buffTemplate, skill.level, true, null, null);
            }

            return stats;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool isValidEvent(ExpeditionEventType type)
        {
            if (type == ExpeditionEventType.Invalid)
            {
                return false;
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool isFindEvent(ExpeditionEventType type)
        {
            if ((byte)type > 0 && (byte)type < 15)
            {
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool isCompleteEvent(ExpeditionEventType type)
        {
            if ((byte)type >= 16 && (byte)type <= 28)
            {
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getEventNameByType(ExpeditionEventType type)
        {
            switch (type)
            {
                case ExpeditionEventType.Battle1:
                case ExpeditionEventType.Battle2:
                case ExpeditionEventType.Battle3:
                    return L10n.getText("txt_ui_expedition_event_battle");
                case ExpeditionEventType.Prefix:
                    return L10n.getText("txt_ui_expedition_get_prefix");
                case ExpeditionEventType.Supporter:
                    return L10n.getText("txt_ui_expedition_pick_supporter");
                case ExpeditionEventType.Goldbox1:
                    return L10n.getText("txt_ui_expedition_level1_gold");
                case ExpeditionEventType.Goldbox2:
                    return L10n.getText("txt_ui_expedition_level2_gold");
                case ExpeditionEventType.Goldbox3:
                    return L10n.getText("txt_ui_expedition_level3_gold");
                case ExpeditionEventType.Temple1:
                    return L10n.getText("txt_ui_expedition_level1_exp");
                case ExpeditionEventType.Temple2:
                    return L10n.getText("txt_ui_expedition_level2_exp");
                case ExpeditionEventType.Essence:
                    return L10n.getText("txt_ui_expedition_esesnce");
                case ExpeditionEventType.Material:
                    return L10n.getText("txt_ui_expedition_gem");
            }

            return string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getEventSpriteNameByType(ExpeditionEventType type)
        {
            switch (type)
            {
                case ExpeditionEventType.Battle1:
                case ExpeditionEventType.Battle2:
                case ExpeditionEventType.Battle3:
                case ExpeditionEventType.Battle1End:
                case ExpeditionEventType.Battle2End:
                case ExpeditionEventType.Battle3End:
                    return "EX_Boss";
                case ExpeditionEventType.Prefix:
                case ExpeditionEventType.PrefixEnd:
                    return "EX_Prefix";
                case ExpeditionEventType.Supporter:
                case ExpeditionEventType.SupporterEnd:
                    return "EX_Supporter";
                case ExpeditionEventType.Goldbox1:
                case ExpeditionEventType.Goldbox1End:
                    return "EX_Wbox";
                case ExpeditionEventType.Goldbox2:
                case ExpeditionEventType.Goldbox2End:
                    return "EX_Tbox";
                case ExpeditionEventType.Goldbox3:
                case ExpeditionEventType.Goldbox3End:
                    return "EX_Gbox";
                case ExpeditionEventType.Material:
                case ExpeditionEventType.MaterialEnd:
                    return "EX_Jewel";
                case ExpeditionEventType.Essence:
                case ExpeditionEventType.EssenceEnd:
                    return "EX_Essence";
                case ExpeditionEventType.Temple1:
                case ExpeditionEventType.Temple1End:
                    return "EX_RuinedTemple";
                case ExpeditionEventType.Temple2:
                case ExpeditionEventType.Temple2End:
                    return "EX_Temple";
            }

            return "empty";
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getAlarmSpritNameByType(ExpeditionEventType type)
        {
            switch (type)
            {
                case ExpeditionEventType.Battle1:
                case ExpeditionEventType.Battle2:
                case ExpeditionEventType.Battle3:
                case ExpeditionEventType.Prefix:
                case ExpeditionEventType.Supporter:
                case ExpeditionEventType.Temple1:
                case ExpeditionEventType.Temple2:
                    return "EX_Event1";
                case ExpeditionEventType.Goldbox1:
                case ExpeditionEventType.Goldbox2:
                case ExpeditionEventType.Goldbox3:
                case ExpeditionEventType.Essence:
                case ExpeditionEventType.Material:
                    return "EX_Event2";
            }

            return string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void updateEvents(int index)
        {
            var expeditionEvent = itemData.events[index];
            var type = expeditionEvent.type;

            var eventItem = guiLinker.events.events[index];

            if (isValidEvent(type) == false)
            {
                eventItem.root.SetActive(false);
                return;
            }

            eventItem.icon.spriteName = getEventSpriteNameByType(type);
            eventItem.eventAlarm.spriteName = getAlarmSpritNameByType(type);
            eventItem.name.text = string.Empty;
            eventItem.fx.enabled = false;

            if (isFindEvent(type))
            {
                eventItem.fx.enabled = true;
                eventItem.name.text = getEventNameByType(type);
                eventItem.button.isEnabled = true;

                // Both handlers are removed before one is added, so repeated redraws never stack
                // subscriptions on the same slot.
                eventItem.indexer.eventClicked -= doBattleEvent;
                eventItem.indexer.eventClicked -= doNoramlEvent;

                // Byte values 1 to 3 are routed to the battle handler; the other found types go to
                // the normal handler.
                if ((byte) type <= 3)
                {
                    eventItem.indexer.eventClicked += doBattleEvent;
                }
                else
                {
                    eventItem.indexer.eventClicked += doNoramlEvent;
                }
            }
            else if (isCompleteEvent(type))
            {
                eventItem.button.isEnabled = false;
                eventItem.scaleTweener.enabled = false;
            }

            checkEventIconTime(expeditionEvent, eventItem, index);
            checkEventAlarmIconTime(expeditionEvent, eventItem, index);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void checkEventIconTime(ExpeditionEvent expeditionEvent, GUIExpeditionEventItem eventItem, int index)
        {
            var timeSpan = expeditionEvent.eventTimeUTC.Subtract(TimeManager.serverTimeUTC);
            var sec = timeSpan.TotalSeconds;

            if (sec > 0)
            {
                if (_eventCoroutine[index] != null)
                {
                    StopCoroutine(_eventCoroutine[index]);
                    _eventCoroutine[index] = null;
                }
                
                _eventCoroutine[index] = StartCoroutine(showEventIcon((float) sec, eventItem.root, eventItem.eventAlarm.gameObject));
            }

            eventItem.root.SetActive(expeditionEvent.eventTimeUTC < TimeManager.serverTimeUTC);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void checkEventAlarmIconTime(ExpeditionEvent expeditionEvent, GUIExpeditionEventItem eventItem,
            int index)
        {
            var halfTimeTick = 0L;
            
            if (index == 0)
            {
                var timeSpan = expeditionEvent.eventTimeUTC.Subtract(itemData.startTimeUTC);
                halfTimeTick = timeSpan.Ticks / 2;
            }
            else
            {
                var timeSpan = expeditionEvent.eventTimeUTC.Subtract(itemData.events[index - 1].eventTimeUTC);
                halfTimeTick = timeSpan.Ticks / 2;
            }

            var halfTime = expeditionEvent.eventTimeUTC.Subtract(new TimeSpan(halfTimeTick));
            var timeSpan2 = halfTime.Subtract(TimeManager.serverTimeUTC);
            var sec = timeSpan2.TotalSeconds;

            if (sec > 0)
            {
                if (_eventAlarmCoroutine[index] != null)
                {
                    StopCoroutine(_eventAlarmCoroutine[index]);
                    _eventAlarmCoroutine[index] = null;
                }
                
                _eventAlarmCoroutine[index] = StartCoroutine(showAlarmIcon((float) sec, eventItem.eventAlarm.gameObject));
            }

            // Past the halfway point the alarm shows only while the event icon itself is hidden,
            // so the two are never shown together; this relies on checkEventIconTime having set
            // the icon's state first.
            if (halfTime < TimeManager.serverTimeUTC)
            {
                eventItem.eventAlarm.gameObject.SetActive(!eventItem.root.activeInHierarchy);
            }
            else
            {
                eventItem.eventAlarm.gameObject.SetActive(false);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void checkEvent(int index, ExpeditionEvent expeEvent)
        {
            if (MonoSingleton<GameManager>.instance.isOnline == false)
                return;

            if (isValidEvent(expeEvent.type) == false)
                return;
            
            if (expeEvent.type == ExpeditionEventType.Unknown && expeEvent.eventTimeUTC < TimeManager.serverTimeUTC)
            {
                if (itemData.events[index].isRequest == false)
                {
                    itemData.events[index].isRequest = true;

                    MonoSingleton<SessionManager>.instance.getExpeditionEvent(Singleton<Account>.instance.id, itemData.expeditionKey,
                        (sbyte) (index + 1),
                        (requestResultCode, value, retryCallback) =>
                        {
                            if (SessionManager.isOK(requestResultCode))
                            {
                                // A resolved type and time are copied into the model, and the
                                // whole row is redrawn so the new slot appears.
                                if (value.type != ExpeditionEventType.Unknown)
                                {
                                    itemData.events[index].type = value.type;
                                    itemData.events[index].eventTimeUTC = value.eventTimeUTC;

                                    updateContents();
                                }
                                else
                                {
                                    // Still unresolved: the guard is cleared and the event time is
                                    // moved to addTime + 1 seconds from now, so timeLoop asks
                                    // again only after that.
                                    itemData.events[index].isRequest = false;
                                    itemData.events[index].eventTimeUTC = TimeManager.serverTimeUTC.AddSeconds(value.addTime + 1);
                                }
                            }
                            else
                            {
                                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                            }
                        });
                }
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void doNoramlEvent(int index)
        {
            var expeEvent = itemData.events[index - 1];
            var type = expeEvent.type;

            if (type == ExpeditionEventType.Prefix)
            {
                // A prefix reward with a full prefix inventory is not requested. The player is
                // offered a shortcut to the prefix tab instead and must retry afterwards.
                if (Singleton<Account>.instance.isFullPrefix())
                {
                    var commonMessageBox = MonoSingleton<CommonMessageBox>.instance;
                    var message = L10n.getText("txt_msg_not_enough_prefix_inventory");
                    var title = L10n.getText("txt_ui_shorcut_to_inventory");
                    var buttonText = string.Empty;
                    commonMessageBox.showYesNo(message, title, buttonText,
                        actionType =>
                        {
                            if (actionType == MessageBoxAction.Yes)
                            {
                                MonoSingleton<DialogMenuManager>.instance.openInventory(Singleton<Account>.instance.activeAvatar.dataCode,
                                    Singleton<SupporterManager>.instance.selectedNormalPartyType,
                                    InfoTabType.PrefixTab);
                            }
                        });

                    return;
                }
            }

            MonoSingleton<SessionManager>.instance.clearExpeditionEvent(Singleton<Account>.instance.id, itemData.expeditionKey, (sbyte) index,
                (requestResultCode, value, retryCallback) =>
                {
                    if (SessionManager.isOK(requestResultCode))
                    {
                        eventEventReward(value);
                    }
                    else
                    {
                        MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                    }
                });
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void doBattleEvent(int index)
        {
            battleEventIndex = index;

            var expeTemplate = BaseDataTable<ExpeditionTable, ExpeditionTemplate, DataCode.Value>.instance.getTemplate((DataCode.Value)itemData.expeditionCode);

            DataCode.Value stageCode;
            var type = itemData.events[battleEventIndex - 1].type;

            switch (type)
            {
                case ExpeditionEventType.Battle2:
                    stageCode  = (DataCode.Value)expeTemplate.entry.stage_2;
                    break;
                case ExpeditionEventType.Battle3:
                    stageCode  = (DataCode.Value)expeTemplate.entry.stage_3;
                    break;
                default:
                    stageCode  = (DataCode.Value)expeTemplate.entry.stage_1;
                    break;
            }

            if (DataCode.isValid(stageCode) == false)
                return;
            
            MonoSingleton<DialogMenuManager>.instance.openExpeditionBattleInfo(itemData, (sbyte) battleEventIndex);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void completeExpedition()
        {
            if (itemData.avatarId != 0)
            {
                MonoSingleton<SessionManager>.instance.clearExpedition(Singleton<Account>.instance.id, itemData.expeditionKey,
                    (requestResultCode, value, retryCallback) =>
                    {
                        if (SessionManager.isOK(requestResultCode))
                        {
                            eventCompleteReward(value);
                        }
                        else
                        {
                            MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                        }
                    });
            }
            else
            {
                MonoSingleton<SessionManager>.instance.clearExpedition(Singleton<Account>.instance.id, itemData.expeditionKey,
                    (requestResultCode, value, retryCallback) =>
                    {
                        if (SessionManager.isOK(requestResultCode))
                        {
                            eventCompleteReward(value);
                            MonoSingleton<NotificationService>.instance.cancelLocalNotification(itemData.expeditionKey.ToString());
                        }
                        else
                        {
                            MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                        }
                    });
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool hasActivatedEvent()
        {
            var serverTime = TimeManager.serverTimeUTC;

            if (itemData != null)
            {
                if (itemData.events != null)
                {
                    for (var i = 0; i < itemData.events.Length; ++i)
                    {
                        var expeEvent = itemData.events[i];

                        if (expeEvent != null && isFindEvent(expeEvent.type))
                        {
                            if (serverTime > expeEvent.eventTimeUTC)
                            {
                                return true;
                            }
                        }
                    }

                    return false;
                }
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void isInvenFull(Action callback)
        {
            if (Singleton<Account>.instance.isFullEquip())
            {
                var commonMessageBox = MonoSingleton<CommonMessageBox>.instance;
                var message = L10n.getText("txt_msg_not_enough_inventory");
                var title = L10n.getText("txt_ui_shorcut_to_inventory");
                var buttonText = string.Empty;
                commonMessageBox.showYesNo(message, title, buttonText,
                    actionType =>
                    {
                        if (actionType == MessageBoxAction.Yes)
                        {
                            MonoSingleton<DialogMenuManager>.instance.openInventory(Singleton<Account>.instance.activeAvatar.dataCode,
                                Singleton<SupporterManager>.instance.selectedNormalPartyType,
                                InfoTabType.BagTab);
                        }
                    });
            }
            else
            {
                if (callback != null)
                {
                    callback();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevCancel()
        {
            if (enableGUI == false)
                return;

            string message;

            if (hasActivatedEvent())
            {
                message = L10n.getText("txt_ui_msg_cancel_expedition_has_event");
            }
            else
            {
                message = L10n.getText("txt_msg_ask_cancel");
            }
            
            MonoSingleton<CommonMessageBox>.instance.showYesNo(message, messageAction =>
            {
                if (messageAction == MessageBoxAction.Yes)
                {
                    MonoSingleton<SessionManager>.instance.retireExpedition(Singleton<Account>.instance.id, itemData.expeditionKey, (requestResultCode, value, retryCallback) =>
                    {
                        if (SessionManager.isOK(requestResultCode))
                        {
                            if (itemData.avatarId != 0)
                            {
                                var avatar = Singleton<Account>.instance.findAvatarFromID(itemData.avatarId);

                                if (avatar != null)
                                {
                                    avatar.setState(Avatar.State.Normal);
                                }
                            }
                            else
                            {
                                var supporter = Singleton<Account>.instance.findSupporterOfSameNpcGroup((DataCode.Value)itemData.npcCode);

                                if (supporter != null)
                                {
                                    supporter.setState(AvatarBase.State.Normal);
                                }
                            }
                            
                            eventUpdateExpedition();
                            MonoSingleton<NotificationService>.instance.cancelLocalNotification(itemData.expeditionKey.ToString());
                            MonoSingleton<AudioManager>.instance.playEffectSound("UI_Take Off_001");
                        }
                        else
                        {
                            MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                        }
                    });
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevRightNow()
        {
            if (enableGUI == false)
                return;

            var expeditionTemplate =
                BaseDataTable<ExpeditionTable, ExpeditionTemplate, DataCode.Value>.instance.getTemplate(itemData.expeditionDataCode);

            float successRate;

            if (itemData.avatarId != 0)
            {
                var avatar = Singleton<Account>.instance.findAvatarFromID(itemData.avatarId);

                if (avatar != null)
                {
                    successRate = getExpeditionSuccessRate(avatar.currentLevel, expeditionTemplate,
                        analyzeExpeditionEffectStats(avatar).successRate);
                }
                else
                {
                    successRate = 0;
                }
            }
            else
            {
                var supporter = Singleton<Account>.instance.findSupporterOfSameNpcGroup(itemData.npcDataCode);

                if (supporter != null)
                {
                    successRate = getExpeditionSuccessRate(supporter.currentLevel, expeditionTemplate,
                        analyzeExpeditionEffectStats(supporter).successRate);
                }
                else
                {
                    successRate = 0;
                }
            }

            // getExpeditionSuccessRate already caps at 100, so this only repeats the upper bound;
            // values for a missing character stay 0.
            if (100.0f < successRate)
            {
                successRate = 100.0f;
            }
            
            MonoSingleton<CommonPayBox>.instance.purchaseTextOnly(PaymentMethod.Cash, expeditionTemplate.expetidionClearCost,
                L10n.getText("txt_ui_purchase_expedition_complete"), string.Format(L10n.getText("txt_msg_immediately_complete"), successRate),
                clickedType =>
                {
                    if (clickedType == PaymentMessageBoxAction.PurchaseOk)
                    {
                        MonoSingleton<SessionManager>.instance.expeditionImmediateCommit(Singleton<Account>.instance.id,
                            itemData.expeditionKey,
                            (requestResultCode, value, retryCallback) =>
                            {
                                if (SessionManager.isOK(requestResultCode))
                                {
                                    eventUpdateExpedition();

                                    MonoSingleton<AudioManager>.instance.playEffectSound("UI_Get_001");
                                    // Records the cash spent, using the same template cost that
                                    // was shown in the purchase box.
                                    MonoSingleton<ContentManager>.instance.pushGameConfigToUse(
                                        ConsumableItemType.Value.Cash,
                                        expeditionTemplate.expetidionClearCost);
                                }
                                else
                                {
                                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode,
                                        retryCallback);
                                }
                            });
                    }
                });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevComplete()
        {
            if (enableGUI == false)
                return;

            var remainEventCount = 0;

            var count = itemData.events.Length;
            for (var i = 0; i < count; ++i)
            {
                var type = itemData.events[i].type;

                if (isValidEvent(type) == false)
                    continue;

                if (isCompleteEvent(type))
                    continue;

                remainEventCount++;
            }

            if (remainEventCount == 0)
            {
                isInvenFull(completeExpedition);
            }
            else
            {
                MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_complete_expedition"), messageAction =>
                {
                    if (messageAction == MessageBoxAction.Yes)
                    {
                        isInvenFull(completeExpedition);
                    }
                });
            }
        }
    }
}
