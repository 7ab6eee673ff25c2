/*
 * Shows the result of a finished expedition and lets the player send the same avatar or supporter
 * out again. show stores the server's clear info, looks up the reward item in the inventory, and
 * works out the displayed exp, adding any bonus from the hero's passive skills. It then builds the
 * avatar card and exp bar, fills the title, exp and gold labels, and plays the opening tween and
 * sound. The _expeditionInfo saved by show is read later by the tooltip, reentry and close
 * handlers, so show must run before any of them. Reentry goes gevReentryExpedition, then the
 * popup's click, then reqReentryExpedition, which calls the server, schedules a local notification
 * and closes the dialog through gevConfirm.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Rs2
{
    public class DialogExpeditionReward : MonoBehaviour
    {
        /// <summary>
        /// Holds the values the dialog displays. exp, gold and count are kept as already formatted
        /// strings rather than numbers.
        /// </summary>
        public struct RewardInfo
        {
            public DataCode.Value itemCode;
            public bool isEventReward;
            public bool isSupporter;
            public int level;
            public string title;
            public string itemGrade;
            public string itemIcon;
            public string count;
            public string exp;
            public string gold;
            public byte rarity;
        }

        /// <summary>
        /// Gives access to the dialog's widgets: labels, item button, item info and the scale and
        /// bright effects.
        /// </summary>
        public GUIExpeditionReward guiLinker;
        public GUIExpeditionAvatarInfo avatarInfo;
        /// <summary>
        /// Optional; when it is assigned, Awake makes its click start the reentry request.
        /// </summary>
        [SerializeField] private ExpeditionReentryPopup reentryPopup;

        /// <summary>
        /// Reset by init and refilled on each show; updateContents and gevClose read it.
        /// </summary>
        private RewardInfo _info;
        /// <summary>
        /// Inventory instance of the reward. It is looked up only for rewards that are not
        /// supporters (Npc code type), and a null value disables the tooltip.
        /// </summary>
        private InventoryItem _rewardItem = null;
        private ItemTooltip _rewardItemTooltip = null;
        /// <summary>
        /// Holds the tooltip's GameObject between calls; it is passed by ref to GUIObject.activate.
        /// </summary>
        private GameObject _tooltipObj = null;
        private AvatarCard _avatarCard;
        private GameObject _avatarCardObject;
        /// <summary>
        /// The last clear info passed to show; both reentry paths read its avatarId, npcDataCode
        /// and expeditionDataCode.
        /// </summary>
        private Protocol.ExpeditionClearInfo _expeditionInfo;

        /// <summary>
        /// Starts with an empty handler, so raising it with no subscribers does not throw.
        /// </summary>
        public event Action eventUpdateExpedition = delegate { };

        private void Awake()
        {
            // Replaces the depth object's close callback with a no-op, so that close path runs
            // nothing for this dialog.
            gameObject.GetComponent<GUIDepthObject>().closeEvent = delegate { };
            if (reentryPopup != null)
                reentryPopup.eventClicked = reqReentryExpedition;
        }

        private void OnDisable()
        {
            // Turns off the bright effect every time the dialog is disabled.
            guiLinker.brightFx.gameObject.SetActive(false);
        }

        public void show(Protocol.ExpeditionClearInfo info)
        {
            _expeditionInfo = info;

            // A supporter reward has no inventory item, so its item button is hidden. Any other
            // code type is looked up by itemId for the tooltip.
            if (DataCode.getCodeType(info.item.itemDataCode) != CodeType.Value.Npc)
            {
                _rewardItem = Singleton<Account>.instance.inventory.getItemByItemId(info.item.itemId);
                guiLinker.itemButton.SetActive(true);
            }
            else
            {
                guiLinker.itemButton.SetActive(false);
            }

            base.gameObject.SetActive(true);
            // init runs after activation and clears _info.title, so the title must be set after
            // it.
            init();
            _info.title = L10n.getText("txt_ui_expedition_success_reward");

            var expeditionTemplate = BaseDataTable<ExpeditionTable, ExpeditionTemplate, DataCode.Value>.instance.getTemplate(info.expeditionDataCode);
            Schemas.expedition_t expeditionSchema = expeditionTemplate.entry;
            // Starts from the table's base clear exp. For example, clear_exp 1000 with
            // completeExpRate 0.2 adds Stats.toInteger(200.0) and shows about 1200. The bonus
            // changes only the displayed number; the hero receives info.exp.
            long getExp = expeditionSchema.clear_exp;

            // An avatarId of 0 means a supporter ran the expedition, identified by npcDataCode. If
            // that hero is not found, the card, exp bar and name are left as they were.
            if(info.avatarId == 0)
            {
                Supporter supporterFromNPC = Singleton<Account>.instance.getSupporter(info.npcDataCode);
                if (supporterFromNPC != null)
                {
                    ExpeditionEffectStats expeditionEffectStats = analyzeExpeditionEffectStats(supporterFromNPC);

                    if (expeditionEffectStats.completeExpRate > 0f)
                        getExp += Stats.toInteger(getExp * expeditionEffectStats.completeExpRate);

                    // Applies the server's exp before the bar is set up. The coroutine's callback
                    // redraws the card once the gain animation ends.
                    supporterFromNPC.setExp(info.exp);
                    setAvatarCard(supporterFromNPC);
                    avatarInfo.avatarExpProgressBar.initialize(supporterFromNPC, true);
                    StartCoroutine(avatarInfo.avatarExpProgressBar.gainExpProgressBar(supporterFromNPC, delegate{
                        _avatarCard.setAvatarCard(supporterFromNPC, false, PartyType.None, true);
                    }));
                    avatarInfo.avatarName.text = supporterFromNPC.name;
                }
            }
            else
            {
                Avatar avatarFromID = Singleton<Account>.instance.findAvatarFromID(info.avatarId);
                if (avatarFromID != null)
                {
                    ExpeditionEffectStats expeditionEffectStats = analyzeExpeditionEffectStats(avatarFromID);
                    if (expeditionEffectStats.completeExpRate > 0f)
                        getExp += Stats.toInteger(getExp * expeditionEffectStats.completeExpRate);

                    avatarFromID.setExp(info.exp);
                    setAvatarCard(avatarFromID);
                    avatarInfo.avatarExpProgressBar.initialize(avatarFromID, true);
                    StartCoroutine(avatarInfo.avatarExpProgressBar.gainExpProgressBar(avatarFromID, delegate {
                        _avatarCard.setAvatarCard(avatarFromID, false, PartyType.None, true);
                    }));
                    avatarInfo.avatarName.text = avatarFromID.name ;
                }
            }

            _info.gold = L10n.toIntString(info.gold);
            _info.exp = L10n.toIntString(getExp);

            // Gold is pushed only when a ContentManager instance exists.
            if (MonoSingleton<ContentManager>.hasInstance())
                MonoSingleton<ContentManager>.instance.pushGameConfig(ConsumableItemType.Value.Gold, info.gold);

            _info.itemCode = info.itemDataCode;
            _info.count = info.item.itemCount.ToString();
            _info.level = info.item.level;
            _info.rarity = info.item.getRarity();
            // setItem relies on _info.itemCode and on _rewardItem from the lookup above, so it
            // must follow them.
            setItem();
            updateContents();
            openEffect();
        }

        /// <summary>
        /// 10~14번 패시브 스킬의 버프 효과를 분석한다.
        /// </summary>
        /// <returns>분석한 결과</returns>
        private ExpeditionEffectStats analyzeExpeditionEffectStats(AvatarBase avatarBase)
        {
            // Only passive slots 10 to 14 are analyzed. Null slots are skipped, and an array of 10
            // or fewer skills returns the empty stats unchanged.
            ExpeditionEffectStats expeditionEffectStats = new ExpeditionEffectStats();
            Skill[] passiveSkills = avatarBase.passiveSkills;

            for (int i = 0; i < passiveSkills.Length; i++)
            {
                if (i < 10 || i >= 15)
                    continue;

                Skill skill = passiveSkills[i];
                if (skill == null)
                    continue;

                bool isUse = true;
                BuffTemplate buffTemplate = skill.passiveSkillTemplate.buffTemplate;
                // Each slot's buff template and skill level are added into the shared stats
                // object, so effects from several slots accumulate.
                Singleton<EffectScriptManager>.instance.analyzeBuffEffects(expeditionEffectStats, buffTemplate, skill.level, isUse, null);
            }

            return expeditionEffectStats;
        }

        private void openEffect()
        {
            ((Behaviour)guiLinker.scaleFx).enabled = true;
            // Resets and replays the scale tween, so every show opens with the full animation.
            guiLinker.scaleFx.ResetToBeginning();
            guiLinker.scaleFx.PlayForward();
            MonoSingleton<AudioManager>.instance.stopEffectSound("UI_Benefit_001");
            MonoSingleton<AudioManager>.instance.playEffectSound("UI_Benefit_001");
        }

        private void setAvatarCard(AvatarBase avatarBase)
        {
            // Places an AvatarCardMini under avatarCardTransform and keeps its GameObject in
            // _avatarCardObject for later calls.
            _avatarCard = GUIObject.activate<AvatarCard>(ref _avatarCardObject, "AvatarCardMini", avatarInfo.avatarCardTransform);
            _avatarCard.setAvatarCard(avatarBase, false, PartyType.None, true);
        }

        private void setItem()
        {
            // Returns early for an invalid code, leaving isSupporter unchanged.
            if (!DataCode.isValid(_info.itemCode))
                return;

            CodeType.Value codeType = DataCode.getCodeType(_info.itemCode);
            // Npc and PrefixItem rewards are drawn from the data code alone. Equipment and
            // consumables are drawn from the inventory instance, and other types set no item info.
            if (codeType == CodeType.Value.Npc || codeType == CodeType.Value.PrefixItem)
            {
                guiLinker.setItemInfo(_info.itemCode);
            }
            else if (codeType == CodeType.Value.Equipment || codeType == CodeType.Value.ConsumableItem)
            {
                guiLinker.setItemInfo(_rewardItem);
            }
            _info.isSupporter = (codeType == CodeType.Value.Npc) ? true : false;
        }

        private void init()
        {
            _info.title = string.Empty;
            _info.count = string.Empty;
            _info.itemCode = DataCode.Value.Invalid;
            _info.itemGrade = "empty";
            _info.itemIcon = "empty";
            _info.isEventReward = false;
            _info.gold = string.Empty;
            _info.exp = string.Empty;
        }

        private void updateContents()
        {
            // Turns the title label off and back on right after setting its text, so its disable
            // and enable callbacks run again.
            guiLinker.title.text = _info.title;
            ((Behaviour)guiLinker.title).enabled = false;
            ((Behaviour)guiLinker.title).enabled = true;
            guiLinker.exp.text = L10n.toIntString(_info.exp);
            guiLinker.gold.text = L10n.toIntString(_info.gold);
        }

        private void hideRewardItemWhenCloseTooltip()
        {
            // After the tooltip closes, the item button stays visible only while the inventory
            // still holds the reward's itemId.
            if (_rewardItem == null)
                guiLinker.itemButton.SetActive(false);
            else
                guiLinker.itemButton.SetActive(Singleton<Account>.instance.inventory.hasItem(_rewardItem.itemId));
        }

        private void setNotification(Protocol.ExpeditionStartInfo value, AvatarBase avatarBase)
        {
            // Marks the hero as on an expedition before the notification is scheduled. The
            // template comes from the finished expedition, which is the same code just restarted.
            avatarBase.setState(AvatarBase.State.Expedition);

            var expeditionTemplate = BaseDataTable<ExpeditionTable, ExpeditionTemplate, DataCode.Value>.instance.getTemplate(_expeditionInfo.expeditionDataCode);

            MonoSingleton<NotificationService>.instance.setExpeditionTemplate(expeditionTemplate);
            MonoSingleton<NotificationService>.instance.setAvatarBase(avatarBase);
            // The notification key comes from the new expedition returned by the server, not from
            // the cleared one.
            MonoSingleton<NotificationService>.instance.scheduleLocalNotification(NotificationType.Expansion, value.expedition.expeditionKey.ToString());
        }

        /// <summary>
        /// Runs from the reentry popup's click. On success it schedules the notification and closes
        /// the dialog; on failure it hands the result code and retry callback to the session
        /// manager.
        /// </summary>
        private void reqReentryExpedition()
        {            
            Account account = Singleton<Account>.instance;

            if(_expeditionInfo.avatarId == 0)
            {
                // Unlike gevReentryExpedition, this path has no null check before
                // supporter.dataCode is read.
                Supporter supporter = account.getSupporter(_expeditionInfo.npcDataCode);
                MonoSingleton<SessionManager>.instance.startExpeditionSupporter(account.id,
                                                                        _expeditionInfo.expeditionDataCode,
                                                                         supporter.dataCode,
                                                                         string.Empty, (requestResultCode, value, retryCallback) =>
                {
                    if (SessionManager.isOK(requestResultCode))
                    {
                        setNotification(value, supporter);
                        gevConfirm();
                    }
                    else
                    {
                        MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                    }
                });
            }
            else
            {
                Avatar avatar = account.findAvatarFromID(_expeditionInfo.avatarId);

                MonoSingleton<SessionManager>.instance.startExpeditionAvatar(account.id,
                                                                          _expeditionInfo.expeditionDataCode,
                                                                          avatar.id,
                                                                          string.Empty, (requestResultCode, value, retryCallback) =>
                  {
                      if (SessionManager.isOK(requestResultCode))
                      {
                          setNotification(value, avatar);
                          gevConfirm();
                      }
                      else
                      {
                          MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                      }
                  });
            }
        }

        public void gevConfirm()
        {
            // Hides the dialog first, then tells listeners to refresh their expedition state.
            base.gameObject.SetActive(false);

            eventUpdateExpedition();
        }

        /// <summary>
        /// Finds the hero from the saved clear info and passes it with the expedition code to the
        /// popup. It does nothing if the supporter or avatar is gone.
        /// </summary>
        public void gevReentryExpedition()
        {
            Account account = Singleton<Account>.instance;

            if(_expeditionInfo.avatarId == 0)
            {
                Supporter supporter = account.getSupporter(_expeditionInfo.npcDataCode);
                if (supporter == null)
                    return;

                reentryPopup.setInfo(supporter, _expeditionInfo.expeditionDataCode);
                return;
            }
            else
            {
                Avatar avatar = account.findAvatarFromID(_expeditionInfo.avatarId);
                if (avatar == null)
                    return;

                reentryPopup.setInfo(avatar, _expeditionInfo.expeditionDataCode);
                return;
            }
        }

        public void gevShowTooltip()
        {
            avatarInfo.levelUpEffect.SetActive(false);
            if (_rewardItem != null)
            {
                // The tooltip is parented to the dialog's parent, because this dialog is
                // deactivated while the tooltip is open.
                _rewardItemTooltip = GUIObject.activate<ItemTooltip>(ref _tooltipObj, "ItemToolTip", base.transform.parent);
                Transform tempTransform = _tooltipObj.transform;
                // Centers the tooltip horizontally and keeps its vertical position.
                tempTransform.localPosition = new Vector3(0, _tooltipObj.transform.localPosition.y, 0);
                _rewardItemTooltip.display(_rewardItem, MonoSingleton<GameManager>.instance.getLocalPlayer(), MonoSingleton<GameManager>.instance.getLocalPlayer().avatar, TooltipSource.ClearResult);
                // On close, reactivates the dialog and shows or hides the item button depending on
                // whether the item is still owned.
                _rewardItemTooltip.doSomethingWhenTooltipClose(delegate {
                    this.gameObject.SetActive(true);
                    hideRewardItemWhenCloseTooltip();
                });
                _rewardItemTooltip.setResultMenuDim();
                this.gameObject.SetActive(false);
            }
        }

        public void gevClose()
        {
            ConsumableItemType.Value type;
            // Listeners are notified before the reward is pushed and the dialog is hidden.
            eventUpdateExpedition();
            switch (DataCode.getCodeType(_info.itemCode))
            {
                case CodeType.Value.ConsumableItem:
                    type = ConsumableItemCode.getType(_info.itemCode);
                    // Only consumable rewards are pushed here, with the count parsed back from its
                    // string. For example, "3" becomes 3u.
                    MonoSingleton<ContentManager>.instance.pushGameConfig(type, uint.Parse(_info.count));
                    break;
            }
            gameObject.SetActive(false);
        }
    }
}
