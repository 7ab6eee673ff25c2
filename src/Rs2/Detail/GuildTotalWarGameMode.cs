/*
 * Runs a timed guild boss fight in which the local player and five supporter slots attack a boss
 * while the damage dealt to it is summed. setUserInfo fills one deck per slot from three team
 * lists, and spawnLocalEntities then spawns each deck's current supporter. When a supporter dies,
 * the HUD counts down before its deck tags in the next supporter or empties the slot. timeElapsed
 * advances rounds by cumulative time and makes the boss retreat at 3600. The player's death or the
 * retreat leads to playFinished, which after two seconds reports a loss together with the summed
 * damage.
 */
namespace Rs2.Detail
{
    using Protocol;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class GuildTotalWarGameMode : GameMode
    {
        /// <summary>
        /// Per-round durations, so rounds end at cumulative 60, 120, 240 and 420. Time from 420 on
        /// belongs to a fifth and final round, which is why maxRoundCount is the length plus one.
        /// </summary>
        private static readonly float[] roundLimitTimes = { 60.0f, 60.0f, 120.0f, 180.0f };

        /// <summary>
        /// Exposes the ulong damage sum cast to long.
        /// </summary>
        public long totalDamage { get { return (long)_totalDamage; } }
        private int maxRoundCount { get { return (roundLimitTimes.Length) + 1; } }

        // A deck per party slot (GuildTotalWarUserInfo numbers a team's five slots 0 to 4).
        private GuildTotalWarDeck[] _decks = new GuildTotalWarDeck[5];
        /// <summary>
        /// Current round, 0 to 4. startNextRound raises it one step per tick, so a jump in elapsed
        /// time is caught up over several ticks.
        /// </summary>
        private int _roundIndex;
        private ulong _totalDamage;
        /// <summary>
        /// Set once the boss retreats. After that, damage is no longer counted and retreatBoss will
        /// not run again.
        /// </summary>
        private bool _isRetreatBoss;
        /// <summary>
        /// Makes the finishing sequence start only once, whether player death or the retreat
        /// triggers it.
        /// </summary>
        private bool _isPlayFinished;

        public override StageType.Value getType()
        {
            return StageType.Value.GuildTotalWar;
        }

        public override void spawnLocalEntities(TeamType teamType)
        {
            // setUserInfo must run before this, because spawnSupporters reads every entry of
            // _decks and they stay null until then.
            base.spawnLocalEntities(teamType);

            MonoSingleton<PlayManager>.instance.StartCoroutine(spawnSupporters());
        }

        public override PlayResult decidePlayResult()
        {
            // Every run ends as a loss; what is reported is the damage total passed to
            // clearGuildTotalWar.
            return PlayResult.lose;
        }

        public override void bossSpawned(Npc npc)
        {
            HudGuildTotalWarController.instance.bossPortrait.setTarget(npc, null);
            npc.startInvincibility(1.0f);
        }

        public override void characterDamaged(BaseCharacter character, int hp)
        {
            // Only hits on the boss count toward the total, and only before it retreats.
            if ( character.isNpc == false )
            {
                return;
            }

            Npc npc = character as Npc;
            if ( npc.isBoss == false )
            {
                return;
            }

            if ( _isRetreatBoss == true )
            {
                return;
            }
            else
            {
                _totalDamage += (uint)hp;
            }

            HudGuildTotalWarController.instance.updateBossDamage(_totalDamage);
        }

        public override bool characterDied(BaseCharacter character)
        {
            // Player death ends the run: supporters are killed first, then the finishing sequence
            // starts.
            if ( character.isPlayer == true )
            {
                killAllSupporters();
                playFinished();

                return false;
            }
            else if ( character.isSupporter == true )
            {
                // No tag countdown starts once the player is dead.
                if ( MonoSingleton<PlayManager>.instance.localPlayer.isDead() == false )
                {
                    GuildTotalWarDeck deck = getDeckOf(character);
                    if ( deck != null )
                    {
                        // The next supporter is read before the countdown so the HUD can show it;
                        // null means the deck has no one left.
                        Protocol.TeamSupporterInfo nextSupporterInfo = deck.getNextSupporterInfo();

                        HudGuildTotalWarController.instance.startTagCountdown(deck.slotIndex, nextSupporterInfo, () =>
                        {
                            // The callback runs when the countdown ends, so it rechecks the state.
                            // Nothing happens if play has stopped, an empty deck has its slot
                            // cleared, and a supporter revived in the meantime is kept instead of
                            // replaced.
                            if ( MonoSingleton<PlayManager>.instance.isPlaying == true )
                            {
                                if ( nextSupporterInfo == null )
                                {
                                    despawnSupporter(deck);
                                }
                                else if ( deck.currentSupporter.isDead() == true )
                                {
                                    tagSupporter(deck);
                                }
                            }
                        });
                    }
                }

                // characterDied returns false in every branch.
                return false;
            }

            return false;
        }

        public override void characterRevived(BaseCharacter character)
        {
            if ( character.isSupporter == false )
            {
                return;
            }

            // A revived supporter cancels its pending tag countdown.
            HudGuildTotalWarController.instance.stopTagCountdown(character);
        }

        public override void timeElapsed(float time)
        {
            // From 3600 on, rounds stop advancing and the boss retreats. retreatBoss returns true
            // only on its first successful call, so playFinished is reached from here at most
            // once.
            if ( time >= 3600.0f )
            {
                if ( retreatBoss() == true )
                {
                    playFinished();
                }

                return;
            }
            else
            {
                int roundIndex = getRoundIndexFrom(time);
                // Example: at time 130, getRoundIndexFrom gives 2. If _roundIndex is 0, this tick
                // raises it to 1 and the next tick raises it to 2.
                if ( _roundIndex < roundIndex )
                {
                    startNextRound();
                }
                else if ( isNextRoundRemained() == true )
                {
                    // Within 2.3 of the current round's end, the HUD is told on every tick to
                    // prepare the boss phase; for round 0 that window runs from 57.7 to 60. The
                    // final round is skipped because no round follows it.
                    if ( time >= (getRoundLimitTime(_roundIndex) - 2.3f) )
                    {
                        HudGuildTotalWarController.instance.prepareBossPhase();
                    }
                }
            }
        }

        public override bool isNextRoundRemained()
        {
            // True for rounds 0 to 3; round 4 is the last.
            return _roundIndex < (maxRoundCount - 1);
        }

        public override bool shouldApplyClearRankColor()
        {
            return false;
        }

        public override bool canRevive()
        {
            return false;
        }

        public void setUserInfo(GuildTotalWarUserInfo userInfo)
        {
            // Missing decks are created with their slot index and existing ones are kept, so
            // repeated calls add to the same decks.
            for ( int slot = 0, count = _decks.Length; slot < count; ++slot )
            {
                if ( _decks[slot] == null )
                {
                    _decks[slot] = new GuildTotalWarDeck(slot);
                }
            }

            // Each supporter goes to the deck at its slot field, which must be 0 to 4 or the array
            // index throws.
            setDeck(userInfo.teamMembers1);
            setDeck(userInfo.teamMembers2);
            setDeck(userInfo.teamMembers3);
        }

        private void setDeck(List<TeamSupporterInfo> supporters)
        {
            for ( int i = 0, count = supporters.Count; i < count; ++i )
            {
                Protocol.TeamSupporterInfo supporterInfo = supporters[i];
                int slotIndex = supporterInfo.slot;

                _decks[slotIndex].addSupporterInfo(supporterInfo);
            }
        }

        private IEnumerator spawnSupporters()
        {
            var playManager = MonoSingleton<PlayManager>.instance;

            for ( int i = 0, count = _decks.Length; i < count; ++i )
            {
                GuildTotalWarDeck deck = _decks[i];

                Protocol.TeamSupporterInfo supporterInfo = deck.getCurrentSupporterInfo();
                if ( supporterInfo != null )
                {
                    // Waits for each spawn plus one extra frame before moving to the next deck;
                    // decks with no current supporter are skipped.
                    yield return playManager.StartCoroutine(spawnSupporter(supporterInfo, TeamType.blue, deck));
                    yield return null;
                }
            }
        }

        private void tagSupporter(GuildTotalWarDeck deck)
        {
            // The current supporter is removed before deck.tag() supplies the next one.
            despawnSupporter(deck);
            var supporterInfo = deck.tag();
            MonoSingleton<PlayManager>.instance.StartCoroutine(spawnSupporter(supporterInfo, TeamType.blue, deck));
        }

        private void despawnSupporter(GuildTotalWarDeck deck)
        {
            MonoSingleton<PlayManager>.instance.despawn(deck.currentSupporter);
            deck.supporterDespawned();
        }

        private IEnumerator spawnSupporter(Protocol.TeamSupporterInfo supporterInfo, TeamType teamType, GuildTotalWarDeck toDeck)
        {
            var playManager = MonoSingleton<PlayManager>.instance;
            SpawnPoint spawnPoint = playManager.getSpawnPoint(teamType, supporterInfo.slot);
            Supporter supporter = new Supporter(supporterInfo);
            Npc npc = playManager.spawnSupporter(supporter, spawnPoint.getSpawnPosition(), spawnPoint.getSpawnRotation(), playManager.localPlayer);
            // Blue-team supporters get base layer 9; any other team gets 10.
            int baseLayer = teamType == TeamType.blue ? 9 : 10;
            npc.setBaseLayer(baseLayer);

            // Waits one frame before HUD registration and passive-skill linking.
            yield return null;

            supporterSpawned(npc, supporterInfo.slot, toDeck);
        }

        private void startNextRound()
        {
            _roundIndex++;

            if ( _roundIndex >= maxRoundCount )
            {
                return;
            }

            // Shows an alert, moves the HUD to the new phase, then force-completes the running
            // wave.
            AlertMessage.showTopMessage(L10n.getText("txt_msg_guild_totalwar_boss_rage"), string.Empty, null);
            HudGuildTotalWarController.instance.phaseTransited(_roundIndex);

            MonoSingleton<WaveManager>.instance.currentWave.forceComplete(false);
        }

        private void supporterSpawned(Npc npc, int slotIndex, GuildTotalWarDeck toDeck)
        {
            MonoSingleton<HudController>.instance.supporterSpawned(npc, slotIndex);

            int count = _decks.Length;

            // The new npc and each deck's current supporter activate their passive skills on each
            // other. toDeck receives the npc only after this loop.
            for ( int i = 0; i < count; ++i )
            {
                GuildTotalWarDeck deck = _decks[i];

                if ( deck.currentSupporter == null )
                {
                    continue;
                }

                npc.cachedCharacterSkill.activatePassiveSkillsTo(deck.currentSupporter);
                deck.currentSupporter.cachedCharacterSkill.activatePassiveSkillsTo(npc);
            }

            // A supporter that arrived by tagging gets the labelled buff, if the buff table has
            // it.
            if ( toDeck.isTaggedSupporter() == true )
            {
                string buffLabel = "buff_tantil_unbeatable";
                var buff = BaseDataTable<BuffTable, BuffTemplate, DataCode.Value>.instance.getTemplateByLabel(buffLabel);
                if ( buff != null )
                {
                    npc.cachedCharacterSkill.buffController.applyExtraBuff(buff);
                }
            }

            toDeck.supporterSpawned(npc);
        }

        private void killAllSupporters()
        {
            MonoSingleton<PlayManager>.instance.localPlayer.killSupporters();
        }

        private bool retreatBoss()
        {
            // A second call returns false, so the caller does not finish again.
            if ( _isRetreatBoss == true )
            {
                return false;
            }

            Npc boss = MonoSingleton<PlayManager>.instance.currentBoss;
            // With no living boss to retreat, a message box offers a reset on OK, and false is
            // returned so play does not finish here.
            if ( boss == null || boss.isDead() == true )
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_error_restart"), ( actionType ) =>
                {
                    if ( actionType == MessageBoxAction.Ok )
                    {
                        GameManager.resetApplication();
                    }
                });

                return false;
            }

            // The retreat flag is set before suicide, so any damage callback the suicide triggers
            // is not added to the total.
            boss.setImmortal(false);
            _isRetreatBoss = true;

            boss.suicide(false);

            AlertMessage.showTopMessage(L10n.getText("txt_msg_guild_totalwar_boss_retreat"), string.Empty, null);

            return true;
        }

        private void playFinished()
        {
            if ( _isPlayFinished == true )
            {
                return;
            }

            _isPlayFinished = true;
            // Countdowns stop first, so no supporter is tagged in during the wait.
            HudGuildTotalWarController.instance.stopAllTagCountdown();
            MonoSingleton<PlayManager>.instance.StartCoroutine(doWaitAndFinishPlay());
        }

        private IEnumerator doWaitAndFinishPlay()
        {
            yield return new WaitForSeconds(2.0f);

            MonoSingleton<PlayManager>.instance.playFinished(PlayResult.lose);
            MonoSingleton<PlayManager>.instance.clearGuildTotalWar((long)_totalDamage);
        }

        private GuildTotalWarDeck getDeckOf(BaseCharacter character)
        {
            for ( int i = 0, count = _decks.Length; i < count; ++i )
            {
                GuildTotalWarDeck deck = _decks[i];

                // Matches by reference against each deck's current supporter; returns null when
                // the character belongs to no deck.
                if ( deck.currentSupporter == character )
                {
                    return deck;
                }
            }

            return null;
        }

        private int getRoundIndexFrom(float elapsedTime)
        {
            float roundLimitTime = 0.0f;
            int roundIndex = 0;
            int roundCount = roundLimitTimes.Length;
            // Example: at 200 the running sum goes 60, 120, then 240, and 200 < 240 returns 2. At
            // 500 every sum is passed, so the result is 4.
            for ( int i = 0; i < roundCount; ++i, ++roundIndex )
            {
                roundLimitTime += roundLimitTimes[i];

                if ( elapsedTime < roundLimitTime )
                {
                    return roundIndex;
                }
            }

            return (maxRoundCount - 1);
        }

        private float getRoundLimitTime(int roundIndex)
        {
            float roundLimitTime = 0.0f;

            // Sums durations up to the given round, so index 1 gives 60 + 60 = 120. The index must
            // be 0 to 3.
            for ( int i = 0; i <= roundIndex; ++i )
            {
                roundLimitTime += roundLimitTimes[i];
            }

            return roundLimitTime;
        }
    }
}
