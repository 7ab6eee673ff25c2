/*
 * Runs the post-battle experience result panel. setSupporterResult stores the clear result and a
 * completion callback, picks the normal or raid result panel by stage type, and hooks countExp to
 * the show clip's animation event. When that event fires, startExpCounting starts six label
 * counters one at a time and then passes the total experience to whichever panel is active.
 * gevSkipCountExp stops every counting coroutine and writes the final values at once. Both paths
 * end in doExpCountingOverAndOffBtn, which runs the stored callback at most once, so
 * setSupporterResult must be called before the animation event fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// Expects a GuiAnimationEventHandler on the same GameObject; setSupporterResult fetches it
    /// with GetComponent.
    /// </summary>
    public class ExpGainWindow : MonoBehaviour
    {
        [SerializeField]
        private RankIcon rankIcon;
        [SerializeField]
        private GUIExp guiExp;

        [SerializeField]
        private BattleResultMenu normalBattle;
        [SerializeField]
        private BattleResultMenu raidBattle;

        [SerializeField]
        private UILabel supporter1;
        [SerializeField]
        private UILabel supporter2;

        [SerializeField]
        private GameObject countSkipBtn;

        /// <summary>
        /// Assigned only in setSupporterResult, so hide must not be called before that.
        /// </summary>
        private GuiAnimationEventHandler _animationEventHandler;
        private Protocol.BaseClearResult _clearResult;

        /// <summary>
        /// Seconds per counter: both how long each label takes to count up and the pause before the
        /// next counter starts.
        /// </summary>
        private float _numberingTime = 1.0f;
        /// <summary>
        /// Minimum frame time, in seconds, that must add up before the counting tick sound is
        /// replayed.
        /// </summary>
        private float _numberingSoundDelay = 0.05f;

        /// <summary>
        /// Completion callback from setSupporterResult; it is cleared after its first call, so the
        /// natural finish and the skip cannot both fire it.
        /// </summary>
        private Action doExpCountingOver;

        /// <summary>
        /// Handles kept so gevSkipCountExp can stop whatever counting is still in progress.
        /// </summary>
        private Coroutine _startExpCountingCoroutine;
        private Coroutine _updateExpCoroutine;
        private Coroutine _baseScoreCountingCoroutine;
        private Coroutine _overkillBonusCountingCoroutine;
        private Coroutine _comboBonusCountingCoroutine;
        private Coroutine _etcBonusCountingCoroutine;
        private Coroutine _totalCountingCoroutine;
        private Coroutine _goldCountingCoroutine;

        /// <summary>
        /// Pairs an amount with the label it is counted into; numberCounting receives a copy of it.
        /// </summary>
        private struct ResultEXP
        {
            public ulong _amount;
            public UILabel _label;

            public ResultEXP(ulong amount, UILabel label)
            {
                _label = label;
                _amount = amount;
            }
        }

        private void Awake()
        {
            // Both supporter captions use one localized key and differ only by the appended index.
            supporter1.text = L10n.getText("txt_ui_supporter") + " 1";
            supporter2.text = L10n.getText("txt_ui_supporter") + " 2";
        }

        public void hide()
        {
            _animationEventHandler.playClip("ExpWindowHide_N");
        }

        public void setRank(StageDifficulty difficulty, ClearRank clearRank, int time)
        {
            rankIcon.setRank(difficulty, clearRank, time);
        }


        public void setSupporterResult(Protocol.BaseClearResult clearResult, StageType.Value stageType, Action doSomethingExpCountingOver)
        {
            _clearResult = clearResult;
            doExpCountingOver = doSomethingExpCountingOver;

            _animationEventHandler = GetComponent<GuiAnimationEventHandler>();
            _animationEventHandler.setSkippableClipName("ExpWindowShow_N");
            // countExp runs when the show clip raises its animation event, so counting starts in
            // step with the window animation.
            _animationEventHandler.animationEvent = countExp;

            // Raid, expedition battle and event dungeon stages share the raid panel; tutorial
            // shows the player with no supporters; every other stage type uses the normal panel.
            if (stageType == StageType.Value.Raid
                || stageType == StageType.Value.ExpeditionBattle
                || stageType == StageType.Value.EventDungeon)
            {
                setRaidSupporterResult();
            }
            else if (stageType == StageType.Value.Tutorial)
            {
                setTutorialSupporterResult();
            }
            else
            {
                setNormalSupporterResult();
            }
        }

        private void countExp()
        {
            _startExpCountingCoroutine = StartCoroutine(startExpCounting());
            countSkipBtn.SetActive(true);
        }

        private void setNormalSupporterResult()
        {
            normalBattle.gameObject.SetActive(true);
            raidBattle.gameObject.SetActive(false);

            var player = Singleton<Account>.instance.activeAvatar;
            normalBattle.setPlayerInfo(player);

            // Only non-null supporters are added, so the list holds zero, one or two entries, main
            // supporter first.
            var supporters = new List<Supporter>();

            if (Singleton<Account>.instance.mainSupporter != null)
            {
                supporters.Add(Singleton<Account>.instance.mainSupporter);
            }
            if (Singleton<Account>.instance.subSupporter != null)
            {
                supporters.Add(Singleton<Account>.instance.subSupporter);
            }

            normalBattle.setSupportersInfo(supporters);
        }

        private void setRaidSupporterResult()
        {
            var player = Singleton<Account>.instance.activeAvatar;
            var supporterManager = Singleton<SupporterManager>.instance;
            var supporters = new List<Supporter>();

            PartyType partyType = supporterManager.selectedRaidPartyType;
            RaidParty party = supporterManager.getRaidParty(partyType);
            // Null slots are skipped, so only filled members reach the panel, in slot order.
            Supporter[] supporter = party.getMembers();

            for (int i = 0, count = supporter.Length; i < count; i++)
            {
                if (supporter[i] != null)
                {
                    supporters.Add(supporter[i]);
                }
            }

            normalBattle.gameObject.SetActive(false);
            raidBattle.gameObject.SetActive(true);

            raidBattle.setPlayerInfo(player);
            raidBattle.setSupportersInfo(supporters);
        }

        // 튜토리얼 및 예외 상황
        private void setTutorialSupporterResult()
        {
            normalBattle.gameObject.SetActive(true);
            raidBattle.gameObject.SetActive(false);

            normalBattle.setPlayerInfo(Singleton<Account>.instance.activeAvatar);
            // Passes null for the supporter info rather than an empty list.
            normalBattle.setSupportersInfo(null);
        }

        /// <summary>
        /// Writes every final value straight into its label; the skip path uses this in place of
        /// the count-up.
        /// </summary>
        private void setExpImmediate()
        {
            guiExp.baseScore.text = L10n.toIntString(_clearResult.stage_exp);
            guiExp.overkillBonus.text = L10n.toIntString(_clearResult.overkill_exp);
            guiExp.comboBonus.text = L10n.toIntString(_clearResult.combo_exp);
            guiExp.etcBonus.text = L10n.toIntString(_clearResult.etc_exp);
            guiExp.total.text = L10n.toIntString(_clearResult.add_exp);
            guiExp.gold.text = L10n.toIntString(_clearResult.gold);
        }

        private void showGainExpImmediate()
        {
            var exp = _clearResult.add_exp;

            // Only the panel enabled by the stage-type branch is active in the hierarchy, so only
            // that one receives the gain.
            if (normalBattle.gameObject.activeInHierarchy)
            {
                normalBattle.gainExpImmediate(exp);
            }
            if (raidBattle.gameObject.activeInHierarchy)
            {
                raidBattle.gainExpImmediate(exp);
            }
        }


        private void doExpCountingOverAndOffBtn()
        {
            // The null check together with the reset below makes a second call do nothing.
            if (doExpCountingOver != null)
            {
                doExpCountingOver();
                doExpCountingOver = null;
            }
        }

        private IEnumerator startExpCounting()
        {
            // One WaitForSeconds instance is reused for every pause.
            var wait = new WaitForSeconds(_numberingTime);
            var resultExps = new ResultEXP[6];

            resultExps[0] = new ResultEXP(_clearResult.stage_exp, guiExp.baseScore);
            resultExps[1] = new ResultEXP(_clearResult.overkill_exp, guiExp.overkillBonus);
            resultExps[2] = new ResultEXP(_clearResult.combo_exp, guiExp.comboBonus);
            resultExps[3] = new ResultEXP(_clearResult.etc_exp, guiExp.etcBonus);
            resultExps[4] = new ResultEXP(_clearResult.add_exp, guiExp.total);
            resultExps[5] = new ResultEXP(_clearResult.gold, guiExp.gold);


            // Runs seven steps. Steps 0 to 5 each start one counter and then wait _numberingTime,
            // so with the default 1 second the counters start at 0, 1, 2, 3, 4 and 5 seconds and
            // updateExp starts at about 6 seconds. The counters run alongside this loop; the loop
            // does not wait for them to finish.
            for(uint i = 0; i <= 6; i += 1)
            {
                switch (i)
                {
                    case 0:
                        _baseScoreCountingCoroutine = StartCoroutine(numberCounting(resultExps[0]));
                        yield return wait;
                        break;
                    case 1:
                        _overkillBonusCountingCoroutine = StartCoroutine(numberCounting(resultExps[1]));
                        yield return wait;
                        break;
                    case 2:
                        _comboBonusCountingCoroutine = StartCoroutine(numberCounting(resultExps[2]));
                        yield return wait;
                        break;
                    case 3:
                        _etcBonusCountingCoroutine = StartCoroutine(numberCounting(resultExps[3]));
                        yield return wait;
                        break;
                    case 4:
                        _totalCountingCoroutine = StartCoroutine(numberCounting(resultExps[4]));
                        yield return wait;
                        break;
                    case 5:
                        _goldCountingCoroutine = StartCoroutine(numberCounting(resultExps[5]));
                        yield return wait;
                        break;
                    case 6:
                        _updateExpCoroutine = StartCoroutine(updateExp());
                        break;
                }
            }
        }

        /// <summary>
        /// Gives add_exp to the active panel, with doExpCountingOverAndOffBtn as the callback for
        /// when its gain finishes.
        /// </summary>
        private IEnumerator updateExp()
        {
            // Without a stored result there is nothing to apply.
            if (_clearResult == null)
            {
                yield break;
            }

            var exp = _clearResult.add_exp;

            if (normalBattle.gameObject.activeInHierarchy)
            {
                normalBattle.gainExp(exp, doExpCountingOverAndOffBtn);
            }

            if (raidBattle.gameObject.activeInHierarchy)
            {
                raidBattle.gainExp(exp, doExpCountingOverAndOffBtn);
            }
        }

        private IEnumerator numberCounting(ResultEXP resultExp)
        {
            ulong totalResultExp = resultExp._amount;
            ulong currentResultExp = 0;
            float currentGainExp = 0.0f;
            // The per-frame step is fixed from the frame time when the counter starts. With 0.02 s
            // frames and a 1 s numbering time, each frame adds 0.02, which takes about 50 frames.
            float gainExp = Time.deltaTime / _numberingTime;
            float lastSoundSec = 0.0f;

            while (true)
            {
                currentGainExp += gainExp;
                // Example: with a total of 1000, ten steps of 0.02 give 0.2, so 200 is shown.
                // Because of float rounding and truncation, the product can stay just below the
                // total.
                currentResultExp = (ulong)((float)totalResultExp * currentGainExp);

                lastSoundSec += Time.deltaTime;
                // With 0.02 s frames the sum reaches 0.06 on every third frame, so the tick is
                // stopped and replayed then.
                if (lastSoundSec >= _numberingSoundDelay)
                {
                    lastSoundSec = 0.0f;
                    MonoSingleton<AudioManager>.instance.stopEffectSound("UI_Get_001");
                    MonoSingleton<AudioManager>.instance.playEffectSound("UI_Get_001");
                }

                // Either test ends the loop. An amount of zero passes the first test on the first
                // frame, so the label jumps straight to the final value.
                if (currentResultExp >= totalResultExp || currentGainExp >= 1.0f)
                {
                    break;
                }

                resultExp._label.text = L10n.toIntString(currentResultExp);
                yield return null;
            }

            // The exact total is written after the loop, replacing the truncated value from the
            // last frame.
            resultExp._label.text = L10n.toIntString(totalResultExp);
        }

        /// <summary>
        /// Stops every counter, the sequencer and the experience update, then applies the final
        /// gain, hides the skip button, fills the labels and fires the completion callback.
        /// </summary>
        public void gevSkipCountExp()
        {
            if (_totalCountingCoroutine != null)
            {
                StopCoroutine(_totalCountingCoroutine);
            }
            if (_baseScoreCountingCoroutine != null)
            {
                StopCoroutine(_baseScoreCountingCoroutine);
            }
            if(_goldCountingCoroutine != null)
            {
                StopCoroutine(_goldCountingCoroutine);
            }
            if(_overkillBonusCountingCoroutine != null)
            {
                StopCoroutine(_overkillBonusCountingCoroutine);
            }
            if(_comboBonusCountingCoroutine != null)
            {
                StopCoroutine(_comboBonusCountingCoroutine);
            }
            if(_etcBonusCountingCoroutine != null)
            {
                StopCoroutine(_etcBonusCountingCoroutine);
            }

            _totalCountingCoroutine = null;
            _baseScoreCountingCoroutine = null;
            _goldCountingCoroutine = null;
            _overkillBonusCountingCoroutine = null;
            _comboBonusCountingCoroutine = null;
            _etcBonusCountingCoroutine = null;


            if (_updateExpCoroutine != null)
            {
                StopCoroutine(_updateExpCoroutine);
                _updateExpCoroutine = null;
            }

            // Stopping the sequencer keeps it from starting later counters or updateExp after the
            // skip.
            if (_startExpCountingCoroutine != null)
            {
                StopCoroutine(_startExpCountingCoroutine);

                _startExpCountingCoroutine = null;
            }

            // Final values are applied only after all coroutines are stopped, so no running
            // counter can overwrite the labels afterwards.
            showGainExpImmediate();

            countSkipBtn.SetActive(false);
            setExpImmediate();

            // Fires the callback only if the natural path has not already done so.
            doExpCountingOverAndOffBtn();
        }
    }
}
