namespace Rs2
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Short notices over every screen: a top box with a title and a line of contents, and a line
    /// of coloured text at the bottom. Notices of each kind wait in their own queue and show one
    /// after another, each for its duration.
    /// </summary>
    public class AlertMessage : MonoSingleton<AlertMessage>
    {
        /// <summary>
        /// Every top notice stays up this many seconds. Bottom notices carry their own duration
        /// instead.
        /// </summary>
        private const float topMessageDuration = 2.5f;

        private class TopMessage
        {
            public string title;
            public string contents;
            public Color titleColor;
            public Action onFinished;
        }

        private class BottomMessage
        {
            public string text;
            public Color color;
            public float duration;
        }

        private GameObject _topRoot;
        private UILabel _topTitleLabel;
        private UILabel _topContentsLabel;
        private GameObject _bottomRoot;
        private UILabel _bottomLabel;

        private Queue<TopMessage> _topMessages = new Queue<TopMessage>();
        private Queue<BottomMessage> _bottomMessages = new Queue<BottomMessage>();
        /// <summary>
        /// True while a coroutine is draining that queue. Enqueueing starts a new coroutine only
        /// when this is false, so each queue has at most one runner and its notices never overlap.
        /// </summary>
        private bool _isShowingTop = false;
        private bool _isShowingBottom = false;

        public override void Init()
        {
            loadResource();
        }

        #region static

        public static void showBottomMessage(string text, Color color, float duration = 1f)
        {
            instance.enqueueBottom(text, color, duration);
        }

        public static void showTopMessage(string title, string contents, Action onFinished)
        {
            instance.enqueueTop(title, contents, Color.white, onFinished);
        }

        /// <summary>
        /// Shows the change of combat power, e.g. +300 for 1500 against 1200 before. No change shows
        /// nothing.
        /// </summary>
        public static void showCombatPower(int diff)
        {
            if (diff == 0)
            {
                return;
            }

            // A negative diff prints its own minus sign, so only a positive one needs "+". For
            // example, 1500 after 1200 shows "+300" in green, and 1000 after 1200 shows "-200" in
            // red.
            string sign = (diff > 0) ? "+" : string.Empty;
            Color color = (diff > 0) ? Color.green : Color.red;

            showBottomMessage(string.Format("{0} {1}{2}", L10n.getText("txt_ui_battlepower"), sign, diff), color, 1f);
        }

        public static void showCompleteAchievementMessage(DataCode.Value achievementCode)
        {
            showTopMessage(L10n.getText("txt_alert_complete_achievement"), L10n.getDataCodeName(achievementCode), null);
        }

        public static void showCompleteRelationshipMessage(DataCode.Value relationshipCode)
        {
            showTopMessage(L10n.getText("txt_msg_relationship_activated"), L10n.getDataCodeName(relationshipCode), null);
        }

        public static void showEstablishedGuild(string guildName)
        {
            showTopMessage(L10n.getText("txt_alert_established_guild"), guildName, null);
        }

        /// <summary>
        /// One notice for each content whose level limit is exactly the level just reached.
        /// </summary>
        public static void showOpenedContentsByLevel(int level)
        {
            // When several contents open at the same level, their notices queue in this array's
            // order.
            SceneSubType[] contents = { SceneSubType.FiveTowerMenu, SceneSubType.PvPMenu, SceneSubType.RaidMenu, SceneSubType.DailyWorldMapMenu };

            for (int i = 0; i < contents.Length; i++)
            {
                if (ContentHelper.Etc.getLevelLimit(contents[i]) != level)
                {
                    continue;
                }

                string key = null;
                switch (contents[i])
                {
                    case SceneSubType.FiveTowerMenu: key = "txt_alert_open_fivetower"; break;
                    case SceneSubType.PvPMenu: key = "txt_alert_open_pvp"; break;
                    case SceneSubType.RaidMenu: key = "txt_alert_open_raid"; break;
                    case SceneSubType.DailyWorldMapMenu: key = "txt_alert_open_daily_dungeon"; break;
                }

                showTopMessage(L10n.getText("txt_alert_open_contents"), L10n.getText(key), null);
            }
        }

        public static void showOpenedExpedition(DataCode.Value playedSceneCode)
        {
            showTopMessage(L10n.getText("txt_alert_open_contents"), L10n.getText("txt_ui_title_expedition"), null);
        }

        public static void showJobChangeQuestClear(QuestType questType)
        {
            string key = "txt_alert_jobchange_quest_clear_1";
            if (questType == QuestType.JobQuest2)
            {
                key = "txt_alert_jobchange_quest_clear_2";
            }
            else if (questType == QuestType.JobQuest3)
            {
                key = "txt_alert_jobchange_quest_clear_3";
            }

            showTopMessage(L10n.getText(key), string.Empty, null);
        }

        public static void showQuestComplete(string questName)
        {
            showTopMessage(L10n.getText("txt_alert_quest_complete"), questName, null);
        }

        public static void showBuffEndMessage(DataCode.Value buffCode)
        {
            showBottomMessage(string.Format(L10n.getText("txt_alert_buff_end"), L10n.getDataCodeName(buffCode)), Color.white, 1f);
        }

        public static void showSupporterDeathMessage(Npc supporter)
        {
            showBottomMessage(string.Format(L10n.getText("txt_alert_supporter_death"), L10n.getDataCodeName(supporter.npcTemplate.npcCode)), Colors.alertSupporterDeathColor, 1f);
        }

        /// <summary>
        /// The campfire title, then one line for each buff received. An invalid code gives no line.
        /// </summary>
        public static void showCampfireEffect(DataCode.Value buffCode1, DataCode.Value buffCode2)
        {
            // This calls enqueueTop directly to give the title its own colour, since
            // showTopMessage always uses white. The buff lines go to the bottom queue, so they
            // show alongside this title rather than after it.
            instance.enqueueTop(L10n.getText("txt_alert_campfire_effect"), string.Empty, Colors.alertCampfireTitleColor, null);
            showBuffEffect(buffCode1);
            showBuffEffect(buffCode2);
        }

        public static void showGuildCampfireEfgfect(DataCode.Value buffCode)
        {
            instance.enqueueTop(L10n.getText("txt_alert_guild_campfire_effect"), string.Empty, Colors.alertCampfireTitleColor, null);
            showBuffEffect(buffCode);
        }

        public static void showExpPotionUseInfo(int prevLevel, int currLevel, int battlePowerDiff)
        {
            showTopMessage(L10n.getText("txt_ui_exp_potion"), string.Format(L10n.getText("txt_alert_exp_potion_level_up"), prevLevel, currLevel), null);
            showCombatPower(battlePowerDiff);
        }

        public static void showPvPWinBonus()
        {
            showBottomMessage(L10n.getText("txt_alert_pvp_win_bonus"), Colors.alertCampfireEffectColor, 1f);
        }

        public static void showMultiPlayRaidAudoModeTransition()
        {
            showBottomMessage(L10n.getText("txt_alert_multiplay_raid_auto_mode"), Color.white, 1f);
        }

        private static void showBuffEffect(DataCode.Value buffCode)
        {
            if (buffCode == DataCode.Value.Invalid)
            {
                return;
            }

            showBottomMessage(L10n.getDataCodeName(buffCode), Colors.alertCampfireEffectColor, 1f);
        }

        #endregion

        private void loadResource()
        {
            // Once the top box has been found, a later call does not load the prefab a second
            // time.
            if (_topRoot != null)
            {
                return;
            }

            GameObject gameObject = MonoSingleton<ResourceManager>.instance.loadGui("AlertMessage");
            if (gameObject == null)
            {
                // When the prefab is missing, every root and label stays null. Each show step
                // checks for null, so notices still queue and time out, just unseen.
                return;
            }

            gameObject.transform.parent = this.gameObject.transform;

            Transform top = gameObject.transform.Find("Top");
            if (top != null)
            {
                _topRoot = top.gameObject;
                _topTitleLabel = findLabel(top, "Title");
                _topContentsLabel = findLabel(top, "Contents");
                // Both boxes stay hidden until their first notice arrives.
                _topRoot.SetActive(false);
            }

            Transform bottom = gameObject.transform.Find("Bottom");
            if (bottom != null)
            {
                _bottomRoot = bottom.gameObject;
                _bottomLabel = findLabel(bottom, "Text");
                _bottomRoot.SetActive(false);
            }
        }

        private static UILabel findLabel(Transform parent, string name)
        {
            Transform child = parent.Find(name);
            return (child != null) ? child.GetComponent<UILabel>() : null;
        }

        private void enqueueTop(string title, string contents, Color titleColor, Action onFinished)
        {
            TopMessage message = new TopMessage();
            message.title = title;
            message.contents = contents;
            message.titleColor = titleColor;
            message.onFinished = onFinished;
            _topMessages.Enqueue(message);

            // If a runner is already active, the new message simply waits in the queue for it.
            if (!_isShowingTop)
            {
                StartCoroutine(showTopMessages());
            }
        }

        private void enqueueBottom(string text, Color color, float duration)
        {
            BottomMessage message = new BottomMessage();
            message.text = text;
            message.color = color;
            message.duration = duration;
            _bottomMessages.Enqueue(message);

            if (!_isShowingBottom)
            {
                StartCoroutine(showBottomMessages());
            }
        }

        private IEnumerator showTopMessages()
        {
            // This is set before the first yield, so notices enqueued in the same frame join this
            // loop instead of starting a second one.
            _isShowingTop = true;

            while (_topMessages.Count > 0)
            {
                // The message is taken off before its wait begins. Anything enqueued during the
                // wait lands behind it and is shown by this same loop.
                TopMessage message = _topMessages.Dequeue();

                if (_topTitleLabel != null)
                {
                    _topTitleLabel.text = message.title;
                    _topTitleLabel.color = message.titleColor;
                }
                if (_topContentsLabel != null)
                {
                    _topContentsLabel.text = message.contents;
                }
                if (_topRoot != null)
                {
                    _topRoot.SetActive(true);
                }

                yield return new WaitForSeconds(topMessageDuration);

                if (_topRoot != null)
                {
                    _topRoot.SetActive(false);
                }

                // This runs after the box is hidden and before the next notice appears. A callback
                // that enqueues another top notice has it shown by this loop.
                if (message.onFinished != null)
                {
                    message.onFinished();
                }
            }

            // This is cleared only once the queue is empty. A later notice starts a fresh
            // coroutine.
            _isShowingTop = false;
        }

        private IEnumerator showBottomMessages()
        {
            _isShowingBottom = true;

            while (_bottomMessages.Count > 0)
            {
                BottomMessage message = _bottomMessages.Dequeue();

                if (_bottomLabel != null)
                {
                    _bottomLabel.text = message.text;
                    _bottomLabel.color = message.color;
                }
                if (_bottomRoot != null)
                {
                    _bottomRoot.SetActive(true);
                }

                // Each message uses its own duration, which is 1 second unless the caller passes
                // another.
                yield return new WaitForSeconds(message.duration);

                if (_bottomRoot != null)
                {
                    _bottomRoot.SetActive(false);
                }
            }

            _isShowingBottom = false;
        }
    }
}
